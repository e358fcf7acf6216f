/*
 * Draws a colour gradient from colorBottom through the pointsMiddle stops to colorTop, either as a
 * UI graphic or as a world mesh. Awake chooses the path: with UI it adds a nested MaskableGraphic
 * that feeds its own rect to PopulateMesh, otherwise it creates a mesh object under the
 * MeshContainer-tagged transform, sized to the main camera's view. Both paths share PopulateMesh,
 * which places vertices and sprite UVs by mapping 0..1 fractions into a rectangle, and vertical
 * swaps the axes so the gradient can run horizontally.
 */
using UnityEngine;
using UnityEngine.Sprites;
using System;
using UnityEngine.UI;

/// <summary>
/// Uses a main point in alpha, and secondary points in mesh, to create more complex degradations.
/// </summary>
public class degradeMesh : MonoBehaviour {

    public Shader UIshader, MeshShader;
    public Color colorTop = Color.white;
    public Color colorBottom = Color.white;
    public bool UI = false;
    public Sprite s;
    public bool vertical = true;
    [Serializable]
    public struct pointDeg
    {
        public float y;
        public Color c;
    }
    public pointDeg[] pointsMiddle;

    private Vector2 V2(float x, float y)
    {
        // Swapping the coordinates turns the gradient from bottom-to-top into left-to-right.
        return vertical? new Vector2(x, y) : new Vector2(y, x);
    }

    protected void PopulateMesh(VertexHelper toFill, Vector4 v)
    {
        // Two columns, x = 0 and x = 1, each holding bottom, the stops in array order, then top:
        // N+2 vertices per column, so vertex k pairs with k+N+2. With N = 1, indices 0–2 are left
        // and 3–5 right.
        toFill.Clear();

        var uv = s != null ? DataUtility.GetOuterUV(s) : Vector4.zero;
        for (int x = 0; x <= 1; x++)
        {
            toFill.AddVert(appuv(v, V2(x, 0)), colorBottom, appuv(uv, V2(x, 0)));

            // p.y is a 0..1 fraction along the gradient; stops are not sorted here.
            foreach (pointDeg p in pointsMiddle) {
                toFill.AddVert(appuv(v, V2(x, p.y)), p.c, appuv(uv, V2(x, p.y)));
            }
            toFill.AddVert(appuv(v, V2(x, 1)), colorTop, appuv(uv, V2(x, 1)));

            
        }
        // N stops make N+1 bands; each band gets two triangles and the same two again in reverse
        // winding, so it shows from both sides. N = 1, j = 0 gives 0,3,1 and 1,3,4.
        for (int j=0; j<=pointsMiddle.Length; j++)
        {
            toFill.AddTriangle(j, j + pointsMiddle.Length + 2, j + 1);
            toFill.AddTriangle(j + 1, j + pointsMiddle.Length + 2, j + pointsMiddle.Length + 3);

            toFill.AddTriangle(j, j + 1, j + pointsMiddle.Length + 2);
            toFill.AddTriangle(j + 1, j + pointsMiddle.Length + 3, j + pointsMiddle.Length + 2);
        }
    }

    private static Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        // Maps a 0..1 point into the rect (x,y)–(z,w): rect (0,0,10,20) with point (0.5,0.25)
        // gives (5,5). Used for positions and UVs alike.
        return new Vector2((1f-ptUV.x)*spriteUV.x + ptUV.x * spriteUV.z, (1f-ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
    }

    public Material material
    {
        get;
        private set;
    }

    void Awake()
    {
        if (UI)
        {
            DegUIRenderer dui = gameObject.AddComponent<DegUIRenderer>();
            dui.raycastTarget = false;
            dui.dm = this;
            // A new material per instance keeps changes made through material off other users of
            // the shader's material.
            Material m = new Material(MaterialSharing.get(UIshader));
            dui.material = m;
            material = m;
        }
        else
        {
            //look for a container for the mesh
            Transform parent = GameObject.FindGameObjectWithTag("MeshContainer").transform;
            GameObject dumb = new GameObject(name);
            dumb.transform.SetParent(parent);
            dumb.layer = parent.gameObject.layer;
            // Depth falls by one per sibling index, e.g. index 3 gives z 97, so siblings do not
            // share a plane.
            dumb.transform.localPosition = new Vector3(0,0,100- transform.GetSiblingIndex());
            dumb.transform.localScale = Vector3.one;

            DegMeshRenderer dmr = dumb.AddComponent<DegMeshRenderer>();
            dmr.init(this);

            material = new Material(MaterialSharing.get(MeshShader));
            if (s != null)
                material.mainTexture = s.texture;
            dmr.mr.material = material;
        }
    }

    class DegMeshRenderer : MonoBehaviour
    {
        private VertexHelper _buffer;
        public MeshRenderer mr;
        public MeshFilter mf;
        private Vector4 _gameWindow;

        public degradeMesh dm;
        public void init (degradeMesh dm)
        {
            this.dm = dm;
            mf = gameObject.AddComponent<MeshFilter>();
            mr = gameObject.AddComponent<MeshRenderer>();
            Mesh msh = new Mesh();
            mf.mesh = msh;
            // The helper writes into msh, which FillMesh then pushes back to the filter.
            _buffer = new VertexHelper(msh);
            ComputeGameWindow();
            OnPopulateMesh();
        }

        public void ComputeGameWindow()
        {
            Camera c = Camera.main;
            // Main camera viewport corners, brought into this object's local space, make the mesh
            // cover the visible game area.
            Vector2 v1 = transform.InverseTransformPoint(c.ViewportToWorldPoint(Vector3.zero));
            Vector2 v2 = transform.InverseTransformPoint(c.ViewportToWorldPoint(Vector3.one));
            _gameWindow = new Vector4(v1.x, v1.y, v2.x, v2.y);
        }

        private void OnPopulateMesh()
        {
            _buffer.Clear();
            dm.PopulateMesh(_buffer, _gameWindow);
            _buffer.FillMesh(mf.mesh);
        }

        /// <summary>
        /// The window is only computed in init, so this recomputes it and rebuilds the mesh.
        /// </summary>
        private void ajustScreenSpace()
        {
            ComputeGameWindow();
            OnPopulateMesh();
        }
    }

    class DegUIRenderer : MaskableGraphic
    {
        public degradeMesh dm;

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            var dim = GetDrawingDimensions();
            dm.PopulateMesh(toFill, dim);
        }

        public override Texture mainTexture
        {
            get
            {
                // With no sprite, the material's texture is used if set, else the default white
                // texture.
                if (dm.s == null)
                {
                    if (material != null && material.mainTexture != null)
                        return material.mainTexture;
                    return s_WhiteTexture;
                }

                return dm.s.texture;
            }
        }

        private Vector4 GetDrawingDimensions()
        {
            // With no sprite, size 1 and zero padding give fractions (0,0,1,1), the whole rect.
            var padding = dm.s == null ? Vector4.zero : DataUtility.GetPadding(dm.s);
            var size = dm.s == null ? Vector2.one : new Vector2(dm.s.rect.width, dm.s.rect.height);

            Rect r = GetPixelAdjustedRect();
            int spriteW = Mathf.RoundToInt(size.x);
            int spriteH = Mathf.RoundToInt(size.y);

            // Sprite padding as fractions of the sprite size; with no sprite, the whole rect.
            Vector4 drawingDims = new Vector4(
                padding.x / spriteW,
                padding.y / spriteH,
                (spriteW - padding.z) / spriteW,
                (spriteH - padding.w) / spriteH);

            // Turns the fractions into coordinates inside the pixel-adjusted rect.
            drawingDims = new Vector4(
                    r.x + r.width * drawingDims.x,
                    r.y + r.height * drawingDims.y,
                    r.x + r.width * drawingDims.z,
                    r.y + r.height * drawingDims.w);

            return drawingDims;
        }

    }
}
