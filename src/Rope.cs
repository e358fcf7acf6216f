/*
 * Draws one curved ribbon per from[i]/to[i] pair as a custom UI mesh. Endpoints are each
 * RectTransform's offsetMin divided by this rect's size, giving positions from 0 to 1 that appuv
 * maps into the drawing rect. Each ribbon is 10 segments that sag by penche along a parabola, with
 * color on one edge and color2 on the other. LateUpdate dirties the vertices every frame so the
 * mesh follows moving endpoints.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Rope : MaskableGraphic
{
	public List<RectTransform> from;
	public List<RectTransform> to;
    public Sprite s;
	public Vector2 penche;
    public Color color2;
	
	public RectTransform me {
		get
		{
			return GetComponent<RectTransform>();
		}
	}
	
	/// <summary>
	/// E.g. offsetMin (50, 100) in a 200 × 400 rect gives (0.25, 0.25).
	/// </summary>
	Vector2 tolocal(Vector2 size, RectTransform r) {
		Vector2 off = r.offsetMin;
		return new Vector2(off.x/size.x, off.y/size.y);
	}
	
    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, RectTransform from, RectTransform to, VertexHelper toFill)
    {
		return fillLine(size, n, v, uv, tolocal(size, from), tolocal(size, to), toFill);
	}

	float penche_factor(int i, float ntraits) {
		float t = (float)i / ntraits;
		// 4t(1 - t) is 0 at both ends and 1 in the middle: i = 5 of 10 gives 0.5 × 0.5 × 4 = 1.
		return t*(1-t)*4;
	}
	
    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, Vector2 from, Vector2 to, VertexHelper toFill)
    {
		int ntraits = 10; //look better.	
		
		Vector2 seg = (to-from)/(float)ntraits;
		
		// The inclusive bound gives 11 points, 22 vertices and 20 triangles per line; end only
		// supplies the direction at each point.
		for(int i=0;i<=ntraits;++i) {
			Vector2 start = from+seg*(float)i + penche*penche_factor(i, ntraits);
			Vector2 end = from+seg*(float)(i+1) + penche*penche_factor(i+1, ntraits);
			
			var real = end-start;
			
			// Rotating in pixel space keeps the offset perpendicular on screen even when the rect
			// is not square.
			real = new Vector2(real.x*size.x, real.y*size.y);
			real = new Vector2(-real.y, real.x);
			real = new Vector2(real.x/size.x, real.y/size.y);
			
			Vector2 normal = real.normalized*0.015f;
			
			toFill.AddVert(appuv(v, start-normal), color, appuv(uv, new Vector2(0,0))); //0
			toFill.AddVert(appuv(v, start+normal), color2, appuv(uv, new Vector2(1,0))); //1
			
			if (i > 0) {
				// n indexes the current pair, so n - 2 and n - 1 are the previous pair; the
				// returned n carries the indices on to the next line.
				toFill.AddTriangle(n-2, n-1, n);
				toFill.AddTriangle(n-1, n, n+1);
			}
			n+=2;
		}
		return n;
    }

    Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
    }
	
	void LateUpdate() {
		this.SetVerticesDirty();
	}
	
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();
        
        Vector2 size = me.rect.size;
        Vector4 v = GetDrawingDimensions();
        Vector4 uv = s != null ? UnityEngine.Sprites.DataUtility.GetOuterUV(s) : Vector4.zero;

        var n = 0;
		
		// to must hold at least as many entries as from.
		for(int i=0;i<from.Count;i++)
			n = fillLine(size, n, v, uv, from[i], to[i], toFill);
    }

    Vector4 GetDrawingDimensions()
    {
        // With no sprite, a unit size with no padding gives the whole rect.
        Vector4 p = s == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetPadding(s);
        Vector2 size = s == null ? Vector2.one : new Vector2(s.rect.width, s.rect.height);

        var r = GetPixelAdjustedRect();
        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);

        var v = new Vector4(
                p.x / spriteW,
                p.y / spriteH,
                (spriteW - p.z) / spriteW,
                (spriteH - p.w) / spriteH);

        v = new Vector4(r.x + r.width * v.x, r.y + r.height * v.y, r.x + r.width * v.z, r.y + r.height * v.w);
        return v;
    }
}
