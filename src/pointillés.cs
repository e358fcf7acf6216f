/*
 * Draws dashed, optionally bowed lines between pairs of RectTransforms as a UI mesh. LateUpdate
 * marks the vertices dirty each frame, so OnPopulateMesh rebuilds every road from the endpoints'
 * current positions. fillLine turns the endpoints into fractions of this rect, trims the line and
 * slices it into quads. appuv then maps those fractions into the drawing rectangle and maps the
 * quad corners into the sprite's UVs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class pointillés : MaskableGraphic {
	public int lockAt;
	[System.Serializable]
	public class Road
	{
		public RectTransform from;
		public Vector2 curve;
		public RectTransform to;
	}
	public List<Road> roads;
	public Sprite sprite;
	public Vector2 global_dec;
	public bool fixed_nb_traits = true;
	public int nb_traits_fixed = 6;
	public float max_w_traits = 0.1f;
	public float size_between = 0.1f;
	[Range(0f, 1f)]
	public float refrom;
	[Range(0f, 1f)]
	public float reto;
	[Range(0f, 1f)]
	public float percentCoupure = .2f;
	[Range(-1f,1f)]
	public float decalage;
	/// <summary>
	/// The white texture when there is no sprite, which the mesh code allows.
	/// </summary>
	public override Texture mainTexture
	{
		get
		{
			return sprite == null ? s_WhiteTexture : sprite.texture;
		}
	}
	public RectTransform me
	{
		get { return GetComponent<RectTransform>(); }
	}
	/// <summary>
	/// Example: with fixed_nb_traits off, a length of 2 and the default widths 0.1 + 0.1 give 10
	/// dashes; the result may be fractional.
	/// </summary>
	float nb_traits(float w)
	{
		if (fixed_nb_traits)
			return nb_traits_fixed;
		else
			return w / (max_w_traits + size_between);
	}
	/// <summary>
	/// Local space is centred on the pivot, while appuv treats 0..1 as edge to edge. With a centred
	/// pivot, a global_dec of (0.5,0.5) puts a point at the pivot in the middle of the rect.
	/// </summary>
	Vector2 tolocal(Vector2 size, RectTransform r)
	{
		Vector3 p = me.InverseTransformPoint(r.position);
		p.x = p.x / size.x;
		p.y = p.y / size.y;
		return global_dec + new Vector2(p.x, p.y);
	}
	protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, RectTransform from, RectTransform to, VertexHelper toFill, Vector2 curve) {
		return fillLine(size, n, v, uv, tolocal(size, from), tolocal(size, to), toFill, curve);
	}
	float penche_factor(int i, float w)
	{
		// a runs from 0 to 1 along the line, so a*(1-a) is 0 at both ends and peaks at 0.25
		// midway, bowing the dashes by a quarter of curve.
		float a = (float)i/nb_traits(w);
		return a * (1f - a);
	}
	Vector2 quatrevingtdix(Vector2 v, Vector2 size)
	{
		// Rotates by 90 degrees in pixel space: scaling x by the aspect ratio before rotating and
		// back afterwards keeps the result perpendicular on screen.
		v = new Vector2(v.x * (size.x / size.y), v.y);
		v = new Vector2(-v.y, v.x);
		v = new Vector2(v.x * (size.y / size.x), v.y);
		return v;
	}
	float magnitude(Vector2 v, Vector2 size)
	{
		return new Vector2(v.x * size.x, v.y * size.y).magnitude;
	}
	Vector2 normalized(Vector2 v, Vector2 size)
	{
		v = new Vector2(v.x * (size.x / size.y), v.y);
		v = v.normalized;
		v = new Vector2(v.x * (size.y / size.x), v.y);
		return v;
	}
	protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, Vector2 from, Vector2 to, VertexHelper toFill, Vector2 curve)
	{
		Vector2 vt   = to     - from;
		// to is trimmed first, while from still holds its original value; refrom 0.1 and reto 0.2
		// keep 10% to 80% of the line.
		to   = from + vt * (1.0f - reto);
		from = from + vt * refrom;

		Vector2 diff = to - from;
		float nb = nb_traits(magnitude(diff, size));
		Vector2 p = (to - from) / nb;
		// coupure is the gap's share of each step, since a dash spans i+coupure to i+1; 0.2 leaves
		// 80% drawn, and the non-fixed defaults give 0.5.
		float coupure = fixed_nb_traits ? percentCoupure : size_between / (size_between + max_w_traits);

		float magn = magnitude(diff, size);
		// nb is a float, so a fractional count runs up to its ceiling and the last dash ends past
		// to.
		for (int i=0; i < nb; i++)
		{	
			Vector2 offset2 = from + p * ((float)(i) +coupure+decalage) + curve * penche_factor(i,magn);
			Vector2 offset1 = from + p * ((float)(i+1) +decalage) + curve * penche_factor(i+1, magn);

			Vector2 notNormalizedOffset = quatrevingtdix(offset1 - offset2, size);
			float w = fixed_nb_traits ?
				notNormalizedOffset.magnitude
				:
				max_w_traits / size.y;

			Vector2 offset = normalized(notNormalizedOffset, size) * w/2f;

			toFill.AddVert(appuv(v, offset2 - offset), color, appuv(uv, new Vector2(0, 0)));			
			toFill.AddVert(appuv(v, offset2 + offset), color, appuv(uv, new Vector2(1, 0)));					
			toFill.AddVert(appuv(v, offset1 - offset), color, appuv(uv, new Vector2(0, 1)));			
			toFill.AddVert(appuv(v, offset1 + offset), color, appuv(uv, new Vector2(1, 1)));
			
			// Vertices n and n+1 sit at the dash start and n+2 and n+3 at its end; n carries over
			// across roads.
			toFill.AddTriangle(n, n + 1, n + 2);
			toFill.AddTriangle(n + 1, n + 2, n + 3);
			n += 4;
		}
		return n;
	}
	Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
	{
		return new Vector2(
			(1.0f - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z,
			(1.0f - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w
			);
	}
	void LateUpdate()
	{
		SetVerticesDirty();
	}
	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		toFill.Clear();
		Vector2 size = me.rect.size;
		Vector4 v = GetDrawingDimensions();
		Vector4 uv = (sprite == null) ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetOuterUV(sprite);

		int n = 0;
		// lockAt caps the number of roads drawn; zero or below draws none.
		for (int i = 0; i < (lockAt<roads.Count?lockAt:roads.Count); i++)
			n = fillLine(size, n, v, uv, roads[i].from, roads[i].to, toFill, roads[i].curve);
	}
	/// <summary>
	/// Maps the sprite padding into the pixel-adjusted rect. With a null sprite, the unit size with
	/// no padding gives the whole rect.
	/// </summary>
	Vector4 GetDrawingDimensions()
	{
		var padding = sprite == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetPadding(sprite);
		var size = sprite == null ? Vector2.one : new Vector2(sprite.rect.width, sprite.rect.height);
		var r = GetPixelAdjustedRect();
		int spriteW = Mathf.RoundToInt(size.x);
		int spriteH = Mathf.RoundToInt(size.y);
		var v = new Vector4(
			padding.x / spriteW,
			padding.y / spriteH,
			(spriteW - padding.z) / spriteW,
			(spriteH - padding.w) / spriteH);

		v = new Vector4(
			r.x + r.width * v.x,
			r.y + r.height * v.y,
			r.x + r.width * v.z,
			r.y + r.height * v.w
		);

		return v;
	}
}
