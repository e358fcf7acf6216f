/*
 * Draws dashed lines for each index of the parallel from/to lists. Each line has nb_traits equal
 * dashes of fixed width between the two RectTransforms' offsetMin positions, taken as fractions of
 * this rect's size. The sprite s only feeds the UVs and padding, and this class doesn't set the
 * drawn texture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class pointillésBase : MaskableGraphic
{
	public List<RectTransform> from;
	public List<RectTransform> to;
	public Sprite s;
	public int nb_traits = 10;

	public RectTransform me
	{
		get { return GetComponent<RectTransform>(); }
	}
	Vector2 tolocal(Vector2 size, RectTransform r)
	{
		Vector2 p = r.offsetMin;
		p.x = p.x / size.x;
		p.y = p.y / size.y;
		return new Vector2(p.x, p.y);
	}
	protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, RectTransform from, RectTransform to, VertexHelper toFill)
	{
		return fillLine(size, n, v, uv, tolocal(size,from), tolocal(size,to), toFill);
	}
	protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, Vector2 from, Vector2 to, VertexHelper toFill)
	{
		Vector2 diff = to - from;
		float vj = 0.2f;
		int denominateur = nb_traits -1;
		diff = new Vector2(diff.x *size.x, diff.y * size.y);
		diff = new Vector2(-diff.y, diff.x);
		diff = new Vector2(diff.x / size.x, diff.y / size.y);
		// Dashes and gaps fill the line exactly. With 10 dashes the step is 1/11.8 of the line and
		// each gap is 0.2 of a dash, so the last dash ends at 10.8 + 1 = 11.8 steps.
		Vector2 p = (to - from)/((float)nb_traits+(vj*(float)denominateur));
		// The pixel-space perpendicular is converted back to fraction units before normalizing,
		// giving a half-width of 0.015 in those units.
		diff = diff.normalized* 15f/1000f;
		for (int i = 0; i < nb_traits; i++)
		{	
			Vector2 offset1 = from + p*((float)i)*(1f+vj);
			Vector2 offset2 = offset1 + p;

			toFill.AddVert(appuv(v,offset1 - diff), color, appuv(uv, new Vector2(0, 0)));
			toFill.AddVert(appuv(v,offset1 + diff), color, appuv(uv, new Vector2(1, 0)));
			toFill.AddVert(appuv(v,offset2 - diff), color, appuv(uv, new Vector2(0, 1)));
			toFill.AddVert(appuv(v,offset2 + diff), color, appuv(uv, new Vector2(1, 1)));
			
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
	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		toFill.Clear();
		Vector2 size = me.rect.size;
		Vector4 v = GetDrawingDimensions();
		Vector4 uv = (s == null) ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetOuterUV(s);

		int n = 0;
		// to needs at least as many entries as from.
		for (int i = 0; i < from.Count; i++)
			n = fillLine(size, n, v, uv, from[i], to[i], toFill);
	}
	Vector4 GetDrawingDimensions()
	{
		var padding = s == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetPadding(s);
		var size = s == null ? Vector2.one : new Vector2(s.rect.width, s.rect.height);
		var r = GetPixelAdjustedRect();
		int spriteW = Mathf.RoundToInt(size.x);
		int spriteH = Mathf.RoundToInt(size.y);
		// Example: a 100-pixel sprite padded by 10 on the left and right, in a 200-wide rect at x
		// 0, yields 20 and 180 as its left and right edges.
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
