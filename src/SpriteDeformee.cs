/*
 * Draws a sprite as a UI mesh built from control points, each with a 0..1 position, a 0..1 sprite
 * UV and a vertex color. OnPopulateMesh falls back to the unit square's corners when fewer than
 * three points exist. It triangulates the points once through triangulate and emits one vertex per
 * point in list order, so triangle indices are list indices. Positions map into the padded drawing
 * rect and UVs into the sprite's outer UV rect, and gizmos draw the same triangle edges in world
 * space.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
using System.Collections.Generic;
using System.Linq;

public class SpriteDeformee : MaskableGraphic {
	/// <summary>
	/// A control point: pt places it inside the drawing rect and uv inside the sprite, both 0..1;
	/// the two start equal and the color starts white.
	/// </summary>
	[System.Serializable]
	public class PT {
		public Vector2 uv;
		public Vector2 pt;
		public Color c;
		public PT(Vector2 v) {
			this.uv = v; pt = v;
			c = Color.white;
		}
	}
	/// <summary>
	/// Three point indices forming one triangle, handed to the mesh in this order.
	/// </summary>
	[System.Serializable]
	public class T {
		public int i1, i2, i3;
		public T(int j1, int j2, int j3) { i1 = j1; i2 = j2; i3 = j3; }
	}

	/// <summary>
	/// Two point indices forming an edge that later connections are tested against.
	/// </summary>
	[System.Serializable]
	public class L {
		public int i1, i2;
		public L(int j1, int j2) { i1 = j1; i2 = j2; }
	}

	public Sprite s;
	public List<PT> lt;	// liste des points de controle
	/// <summary>
	/// Computed only while null, so it has to be reset to null before changed points are
	/// triangulated again.
	/// </summary>
	public List<T> triangulation;	// triangulation des points

	/// <summary>
	/// 2D cross product of (p - b) and (a - b): its sign tells which side of the line through a and
	/// b the point p lies on, and it is zero on that line.
	/// </summary>
	public static float sign(Vector2 p, Vector2 a, Vector2 b) {
		return (p.x - b.x) * (a.y - b.y) - (a.x - b.x) * (p.y - b.y);
	}

	// renvoie vrai si le pt est dans le triangle de la base formée par les points
	public static bool triangleContains(List<PT> li, T tr, int pt) {
		Vector2 p = li[pt].pt;
		Vector2 v1 = li[tr.i1].pt, v2 = li[tr.i2].pt, v3 = li[tr.i3].pt;
		// The point is inside when all three side tests agree, whichever the winding; a zero
		// result counts with the non-negative side.
		bool d1 = sign(p, v1, v2) < 0.0f;
		bool d2 = sign(p, v2, v3) < 0.0f;
		bool d3 = sign(p, v3, v1) < 0.0f;
		return ((d1 == d2) && (d2 == d3));
	}

	/// <summary>
	/// Solves li[l.i1] + t*(li[l.i2] - li[l.i1]) = li[i1] + s*(li[i2] - li[i1]); parallel or
	/// collinear segments give det zero and never count as cutting.
	/// </summary>
	public static bool linecut(List<PT> li, L l, int i1, int i2) {
		Vector2 v1 = li[l.i1].pt, v2 = li[l.i2].pt, v3 = li[i1].pt, v4 = li[i2].pt;
		Vector2 v12 = v2 - v1;
		Vector2 v34 = v4 - v3;
		float det = v12.x * v34.y - v12.y * v34.x;
		if (det == 0) return false;
		float s = -(-v12.x * v1.y + v12.x * v3.y + v12.y * v1.x - v12.y * v3.x) / det;
		float t = -(+v1.x * v34.y - v3.x * v34.y - v34.x * v1.y + v34.x * v3.y) / det;
		// Both parameters must lie in (float.Epsilon, 1], so touching at l.i1 or at i1 is not a
		// cut, while reaching l.i2 or i2 is.
		if (s < float.Epsilon || s > 1.0F || t < float.Epsilon || t > 1.0F) return false;
		return true;
	}

	/// <summary>
	/// Builds triangles in point order from the first triangle 0-1-2, so at least three points are
	/// required; liL collects every edge created so far.
	/// </summary>
	public static List<T> triangulate(List<PT> li) {
		List<T> liT = new List<T>();
		List<L> liL = new List<L>();
		liT.Add(new T(0, 1, 2));
		liL.Add(new L(0, 1));
		liL.Add(new L(1, 2));
		liL.Add(new L(2, 0));
		// For the default square (0,0), (0,1), (1,1), (1,0), point 3 is outside triangle 0-1-2;
		// the segment from point 1 to point 3 crosses edge 2-0, which rules out edges 0-1 and 1-2,
		// and edge 2-0 yields triangle (3, 2, 0).
		for (int i = 3; i < li.Count; ++i) {
			T container = liT.Find(t_ => triangleContains(li, t_, i));
			if (container != null) {
				// ce point est dans un triangle, on supprime le triangle contenant et on le coupe
				liT.Remove(container);
				liT.Add(new T(container.i1, container.i2, i));
				liT.Add(new T(container.i2, container.i3, i));
				liT.Add(new T(container.i3, container.i1, i));
				liL.Add(new L(container.i1, i));
				liL.Add(new L(container.i2, i));
				liL.Add(new L(container.i3, i));
			}
			else {
				// An outside point joins each edge whose two connecting segments cross no known
				// edge and whose new triangle holds no earlier point besides the edge's ends;
				// liL.Count is re-read, so edges added here are visited too.
				for (int j = 0; j < liL.Count; ++j) {
					bool crossesALine = liL.Exists((m) => linecut(li, m, liL[j].i1, i) || linecut(li, m, liL[j].i2, i) );
					if (crossesALine == false) {
						T t = new T(i, liL[j].i1, liL[j].i2);
						// on verifie que le triangle généré ne recoupe pas un autre triangle
						bool containsAPoint = false;
						for (int x = 0; x < i; ++x) {
							if (x == liL[j].i1 || x == liL[j].i2) continue;
							if (triangleContains(li, t, x)) { containsAPoint = true; break; }
						}
						if (containsAPoint == false) {
							// on crée le triangle
							liT.Add(t);
							liL.Add(new L(liL[j].i1, i));
							liL.Add(new L(liL[j].i2, i));
						}
					}
				}
			}
		}
		return liT;
	}

	protected override void OnPopulateMesh(VertexHelper toFill) {
		// Fewer than three points cannot be triangulated.
		if (lt == null || lt.Count < 3) {
			lt = new List<PT>();
			lt.Add (new PT(Vector2.zero));
			lt.Add (new PT(new Vector2(0, 1)));
			lt.Add (new PT(new Vector2(1, 1)));
			lt.Add (new PT(new Vector2(1, 0)));
		}
		if(triangulation == null) {
			triangulation = triangulate(lt);
		}
		Debug.Log("OnPopulateMesh...");
		toFill.Clear();
		Vector4 rect = GetDrawingDimensions();
		// Without a sprite the UV rect is all zeros, so every vertex gets UV (0,0).
		Vector4 uv = s != null ? DataUtility.GetOuterUV(s) : Vector4.zero;
		// Vertex k is lt[k], which lets triangle indices be passed to AddTriangle unchanged.
		foreach(PT pt in lt) {
			toFill.AddVert(appuv(rect, pt.pt), pt.c, appuv(uv, pt.uv));
		}
		foreach(T t in triangulation) {
			toFill.AddTriangle(t.i1, t.i2, t.i3);
		}
	}

	/// <summary>
	/// Interpolates a 0..1 point into a rect given as (xMin, yMin, xMax, yMax): (0.5, 0.25) in (0,
	/// 0, 100, 200) gives (50, 50).
	/// </summary>
	Vector2 appuv(Vector4 spriteUV, Vector2 ptUV) {
		// remapping du point dans l'espace UV défini par le sprite
		return new Vector2(
			(1-ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z,
			(1-ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w
		) ;
	}

	public override Texture mainTexture {
		get {
			// The sprite's texture comes first, then the material's main texture, then the shared
			// white texture.
			if ( s == null ) {
				if (material != null && material.mainTexture != null) {
					return material.mainTexture;
				}
				return Graphic.s_WhiteTexture;
			}
			return s.texture;
		}
	}
	/// <summary>
	/// Computes the drawing rectangle of the sprite inside the graphic rect, padding included.
	/// </summary>
	/// <returns>The drawing dimensions.</returns>
	private Vector4 GetDrawingDimensions() {

		var padding = s == null ? Vector4.zero : DataUtility.GetPadding(s);
		var size = s == null ? Vector2.zero : new Vector2(s.rect.width, s.rect.height);

		int spriteW = Mathf.RoundToInt(size.x);
		int spriteH = Mathf.RoundToInt(size.y);

		// A 100 x 50 sprite with padding (10, 0, 10, 0) gives (0.1, 0, 0.9, 1); a missing or
		// zero-sized sprite gives the full (0, 0, 1, 1).
		Vector4 v = (spriteW == 0 || spriteH == 0) ? new Vector4(0, 0, 1, 1) : new Vector4(
				padding.x / spriteW,
				padding.y / spriteH,
				(spriteW - padding.z) / spriteW,
				(spriteH - padding.w) / spriteH);

		Rect r = GetPixelAdjustedRect();
		v = new Vector4(r.x + r.width * v.x,
				r.y + r.height * v.y,
				r.x + r.width * v.z,
				r.y + r.height * v.w);
		return v;
	}


	/// <summary>
	/// Draws each cached triangle's three edges in black, and nothing while the triangulation is
	/// null.
	/// </summary>
	private void OnDrawGizmos() {
		if (triangulation == null) return;
		for (int i = 0; i < triangulation.Count; ++i) {
			Gizmos.color = Color.black;
			Gizmos.DrawLine(pointPosition(triangulation[i].i1), pointPosition(triangulation[i].i2));
			Gizmos.DrawLine(pointPosition(triangulation[i].i1), pointPosition(triangulation[i].i3));
			Gizmos.DrawLine(pointPosition(triangulation[i].i3), pointPosition(triangulation[i].i2));

		}
	}

	Vector3 pointPosition(int i) {
		RectTransform r = transform as RectTransform;
		Vector2 size = r.rect.size ;
		// Centers the 0..1 point on the rect: (0, 0) on a 100 x 100 rect centered at the origin
		// becomes (-50, -50) locally before the world transform.
		return transform.TransformPoint(Vector2.Scale(size, lt[i].pt - (Vector2.one / 2))  + r.rect.center) ;
	}

}
