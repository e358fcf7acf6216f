/*
 * Holds the look of one bullet kind as an asset and turns it into vertices for a UI mesh.
 * computeapt reduces a sprite to four corner UVs and, for each corner, an angle and a distance
 * from the pivot scaled by half the diagonal. The two decorate overloads pass those corners
 * through Bullets.bangular and Bullets.appuv and append one quad of four vertices and two
 * triangles to a VertexHelper. The DecoData overload moves, rotates or scales its quad along an
 * AnimationCurve over timeAnim. The other spins and fades the asset's deco_Sprite quad using the
 * bullet's own speeds. Both take and return the running vertex index, so successive calls must
 * pass it along.
 */
using UnityEngine;
using UnityEngine.Sprites;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class BulletSprite : ScriptableObject
{
    public int achievment_suicide_limit = 0;
    [achievment]
    public string achievment = null;
    [Header("Paramètres")]
    public Sprite s   ;
    public Color c;
    public float size;
    public float contentSize;
    public float cullingSize;
    /// <summary>
    /// In radians. It is added to every corner angle in both decorate overloads. It is also added
    /// to the bullet's angle when a DecoData offset is rotated.
    /// </summary>
    [FloatAngular(0, 12)]
    public float baseangular = 0; //radian

    [Header("Couleurs d'évolution")]
    public Color[] color;

    [Header("Décorations")]
    public Sprite deco_Sprite;
    public bool deco_devant = true;
    public float deco_alphaSpritePeriode_a = 0;
    public float deco_alphaSpritePeriode_b = 0;
    public float deco_angularSpriteSpeed_a = 0;
    public float deco_angularSpriteSpeed_b = 0;
    public Color deco_c;
    /// <summary>
    /// One animated overlay quad. It is drawn only when decoSprite is set, timeAnim is above zero
    /// and playAnimi equals the playAnimIndex given to decorate, so the default of -1 matches only
    /// a caller passing -1.
    /// </summary>
    [Serializable]
    public class DecoData
    {
        public Sprite decoSprite = null;
        public DecoAnimMode decoAnimMode;

        [Header("Position")]
        public Vector2 fromV2;
        public Vector2 toV2;
        public float deco_vector2SpriteSpeed_a = 0;
        public float deco_vector2SpriteSpeed_b = 0;
        [Header("Rotation/Scale")]
        public float fromF;
        public float toF;
        public float deco_angularSpriteSpeed_a = 0;
        public float deco_angularSpriteSpeed_b = 0;
        public AnimationCurve curve;
        /// <summary>
        /// Length of one animation pass, in the same units as the time given to decorate. At zero
        /// or below, decorate skips the overlay entirely.
        /// </summary>
        public float timeAnim;
        public bool playAnim = true;
        public int playAnimi = -1;
        public DecoMoveMode decoMoveMode = DecoMoveMode.Rotation;
        /// <summary>
        /// Offset from the centre: (0.5, 0.5) gives no shift, while (1, 0.5) shifts by (0.5, 0)
        /// before it is rotated and scaled by the bullet size.
        /// </summary>
        [Positionxy01("s",true)]
        public Vector2 pivot = new Vector2(0.5f,0.5f);

    }
    public List<DecoData> decorations;

    [Header("Trail")]
    public Color colorTrail = new Color(1, 0.9f, 0.5f, 0.2f);
    public int trailLenght = 25;
    public float trailSpace = 0.01f;
    public float trailDec = 0.01f;
    public float trailWidth = 0.05f;

    [Header("Life bar")]
    public float LifeBarPosY = -1;
    [Range(0, 2)]
    public float LifeBarPercentWidth=1.2f;

    public Texture2D texture { get { return s.texture; } }
    public Texture2D alphatexture { get { return s.associatedAlphaSplitTexture; } }

    public Vector4 computeuv(Sprite s)
    {
        return DataUtility.GetOuterUV(s);
    }
    /// <summary>
    /// UV rectangle (xMin, yMin, xMax, yMax) of s within its texture, as returned by
    /// DataUtility.GetOuterUV.
    /// </summary>
    public Vector4 outerUV { get { return computeuv(s); } }

    /// <summary>
    /// Corners come in the order xMax/yMin, xMax/yMax, xMin/yMax, xMin/yMin. decorate emits
    /// vertices 0 to 3 and triangles (0,2,1) and (0,3,2) in this order.
    /// </summary>
    static List<Vector2> Corners(Vector4 outer)
    {
        return new List<Vector2>() { new Vector2(outer.z, outer.y), new Vector2(outer.z, outer.w), new Vector2(outer.x, outer.w), new Vector2(outer.x, outer.y) };
    }
    /// <summary>
    /// Per-corner data from computeapt: four entries each, in Corners order. They hold the UV, the
    /// angle in radians from the pivot, and the distance from the pivot relative to half the
    /// diagonal.
    /// </summary>
    public struct SprRenderInfo
    {
        public Vector2[] uvs;
        public float[] angulars;
        public float[] dists;
        public SprRenderInfo(Vector2[] uvs, float[] angulars, float[] dists)
        {
            this.uvs = uvs;
            this.angulars = angulars;
            this.dists = dists;
        }
    }
    /// <summary>
    /// Works in a space where the texture's longer side is 1. For a 256 by 128 texture, sizeMe is
    /// (1, 0.5), so UV offsets along y are halved before angles and distances are taken. Offsets
    /// are measured from the pivot, so an off-centre pivot gives unequal corner distances.
    /// </summary>
    public static SprRenderInfo computeapt(Sprite s)
    {
        if (!s)
            Debug.LogError("the sprite " + s + " is missing");
        Vector4 inner = DataUtility.GetInnerUV(s);
        Vector4 outer = DataUtility.GetOuterUV(s);
        // The pivot, as a fraction of the sprite rect, is combined with the inner UV rect by
        // Bullets.appuv. The result is the centre that corner offsets are measured from.
        Vector2 center = Bullets.appuv(inner, new Vector2(s.pivot.x / s.rect.width, s.pivot.y / s.rect.height));
        List<Vector2> cornerUVs = Corners(outer);
        float maxxy = Mathf.Max(s.texture.width, s.texture.height);
        Vector2 sizeMe = new Vector2(s.texture.width / maxxy, s.texture.height / maxxy);
        List<Vector2> cornerOffsets = cornerUVs.ConvertAll(p => Vector2.Scale(sizeMe, p - center));
        float width = (inner.z - inner.x) * sizeMe.x;
        float height = (inner.w - inner.y) * sizeMe.y;
        // Half the diagonal of a square whose side is the larger dimension. For example, a side of
        // 1 gives halfDiagonal = 0.7071, so a corner at that distance gets dist 1.
        float halfDiagonal = Mathf.Max(width, height) * Mathf.Sqrt(2) / 2;
        // Angles come from atan2 of each scaled offset: (0.5, 0.5) gives π/4 and (-0.5, 0.5) gives
        // 3π/4.
        float[] angulars = cornerOffsets.ConvertAll(p => Mathf.Atan2(p.y, p.x)).ToArray();
        float[] dists = cornerOffsets.ConvertAll(p => p.magnitude / halfDiagonal).ToArray();
        return new SprRenderInfo(cornerUVs.ToArray(), angulars, dists);
    }
    static float angular(Vector2 d, Sprite s)
    {
        return Mathf.Atan2(d.y * s.texture.height, d.x * s.texture.width);
    }
    public enum DecoAnimMode
    {
        Loop,
        PlayOneTime
    }
    public enum DecoMoveMode
    {
        None,
        Position,
        Rotation,
        Scale
    }
    /// <summary>
    /// Maps time to a progress in [0, 1], evaluates curve there and interpolates from fromF to toF.
    /// With timeAnim 2 and time 5, Loop gives 5 % 2 = 1, so progress is 0.5. PlayOneTime clamps to
    /// 2, so progress is 1 and the value holds at the curve's end. editor forces the looping path.
    /// It divides by timeAnim, and decorate calls it only when timeAnim is above zero.
    /// </summary>
    public static float AddonAngular(float deco_angularSpriteSpeed_a, float deco_angularSpriteSpeed_b,float time,DecoData deco,bool editor=false)
    {
        float timerd = 0;
        if (editor)
        {
            timerd = time % deco.timeAnim;
        }
        else
        {
            switch (deco.decoAnimMode)
            {
                case DecoAnimMode.Loop:
                    timerd = time % deco.timeAnim;
                    break;
                case DecoAnimMode.PlayOneTime:
                    timerd = time;
                    if (timerd >= deco.timeAnim)
                        timerd = deco.timeAnim;
                    break;
            }
        }
        timerd /= deco.timeAnim;
        return deco.fromF + (deco.toF - deco.fromF) * deco.curve.Evaluate(timerd);
    }
    /// <summary>
    /// Linear spin counted in turns: a is turns per unit of time and b is a starting offset in
    /// turns, and the total is converted to radians. With a = 0.5, b = 0 and time 1, the result is
    /// π.
    /// </summary>
    public static float AddonAngular(float deco_angularSpriteSpeed_a, float deco_angularSpriteSpeed_b, float time)
    {
        return (deco_angularSpriteSpeed_b + deco_angularSpriteSpeed_a * time) * Mathf.PI * 2;
    }
    /// <summary>
    /// A sine with a period of 1/a time units, doubled and then clamped. Alpha is 1 where the sine
    /// exceeds 0.5, a third of each period, ramps at the edges and is 0 over the negative half.
    /// With a = 1 and b = 0, time 0.25 gives 1 and time 0.75 gives 0; b is a phase in radians.
    /// </summary>
    public static float DecoAlpha(float deco_alphaSpritePeriode_a, float deco_alphaSpritePeriode_b, float time)
    {
        return Mathf.Clamp01(Mathf.Sin(deco_alphaSpritePeriode_b + time * Mathf.PI * 2 * deco_alphaSpritePeriode_a) * 2);
    }
    /// <summary>
    /// Appends one quad for deco when it is drawable and returns index + 4; otherwise it returns
    /// index unchanged. index must equal the number of vertices already in toFill, because the
    /// triangles address it directly. Only one move mode applies per call. The colour is deco_c
    /// tinted by colorMul, with no DecoAlpha fade.
    /// </summary>
    public int decorate(Vector4 drawingDimensions, Bullets.BulletData b, VertexHelper toFill, int index, float rewidth, DecoData deco, SprRenderInfo cmp, int playAnimIndex, float time, Color colorMul, float z)
    {
        float sq2 = Mathf.Sqrt(2);
        if (deco.decoSprite != null && deco.timeAnim > 0 && deco.playAnimi == playAnimIndex)
        {
            float[] angulars = cmp.angulars;
            float[] dists = cmp.dists;
            Vector2[] uvs = cmp.uvs;
            float addaddangular = 0;
            float deco_size = 1;

            Vector2 move = Vector2.zero;
            float timerd = 0;
            switch (deco.decoMoveMode)
            {
                case DecoMoveMode.None:
                    break;
                case DecoMoveMode.Position:
                    switch (deco.decoAnimMode)
                    {
                        case DecoAnimMode.Loop:
                            timerd = time % deco.timeAnim;
                            break;
                        case DecoAnimMode.PlayOneTime:
                            timerd = time;
                            if (timerd >= deco.timeAnim)
                                timerd = deco.timeAnim;
                            break;
                    }
                    timerd /= deco.timeAnim;
                    move = deco.fromV2 + (deco.toV2 - deco.fromV2) * deco.curve.Evaluate(timerd);
                    break;
                case DecoMoveMode.Rotation:
                    addaddangular += AddonAngular(deco.deco_angularSpriteSpeed_a, deco.deco_angularSpriteSpeed_b, time, deco);
                    break;
                case DecoMoveMode.Scale:
                    switch (deco.decoAnimMode)
                    {
                        case DecoAnimMode.Loop:
                            timerd = time % deco.timeAnim;
                            break;
                        case DecoAnimMode.PlayOneTime:
                            timerd = time;
                            if (timerd >= deco.timeAnim)
                                timerd = deco.timeAnim;
                            break;
                    }
                    timerd /= deco.timeAnim;
                    // Scale multiplies every corner distance. fromF 0 and toF 0.5 grow the quad
                    // from 1 to 1.5 times its size over timeAnim.
                    deco_size = 1 + (deco.fromF + (deco.toF - deco.fromF) * deco.curve.Evaluate(timerd));
                    break;
            }

            Vector2 sizeMe = new Vector2(rewidth, 1);
            // Recentres the pivot so (0.5, 0.5) means no offset. The offset plus move goes through
            // KillerBlade.Rotate with the bullet and sprite angle. It is then scaled by b.size·√2,
            // stretched along x by rewidth and added to every corner.
            Vector2 pivotdeco = deco.pivot - Vector2.one / 2;
            Vector2 moveToCenter = Vector2.Scale(KillerBlade.Rotate(pivotdeco + move, b.angular + baseangular) * b.size * sq2, sizeMe);
            Vector2 a = Bullets.bangular(b, addaddangular + angulars[0] + baseangular, rewidth, dists[0] * deco_size) + moveToCenter;
            Vector2 br = Bullets.bangular(b, addaddangular + angulars[1] + baseangular, rewidth, dists[1] * deco_size) + moveToCenter;
            Vector2 cr = Bullets.bangular(b, addaddangular + angulars[2] + baseangular, rewidth, dists[2] * deco_size) + moveToCenter;
            Vector2 dr = Bullets.bangular(b, addaddangular + angulars[3] + baseangular, rewidth, dists[3] * deco_size) + moveToCenter;
            Color col = new Color(
                deco_c.r * colorMul.r,
                deco_c.g * colorMul.g,
                deco_c.b * colorMul.b,
                deco_c.a * colorMul.a);
            toFill.AddVert(Bullets.appuv(drawingDimensions, a, z), col, uvs[0]);
            toFill.AddVert(Bullets.appuv(drawingDimensions, br, z), col, uvs[1]);
            toFill.AddVert(Bullets.appuv(drawingDimensions, cr, z), col, uvs[2]);
            toFill.AddVert(Bullets.appuv(drawingDimensions, dr, z), col, uvs[3]);

            // Two triangles over the four new vertices split the quad along its 0-2 diagonal.
            toFill.AddTriangle(index, index + 2, index + 1);
            toFill.AddTriangle(index, index + 3, index + 2);

            index += 4;
        }
        return index;
    }

    /// <summary>
    /// Draws the asset-wide deco_Sprite quad around the bullet with no offset. Spin comes from the
    /// bullet's own speed values through the linear AddonAngular, and DecoAlpha scales only the
    /// alpha. Returns index + 4 when deco_Sprite is set, otherwise index. The cmp passed in
    /// supplies the corner geometry and UVs.
    /// </summary>
    public int decorate(Vector4 drawingDimensions, Bullets.BulletData b, VertexHelper toFill, int index, float rewidth, SprRenderInfo cmp, Color colorMul, float time,float z)
    {
        if (deco_Sprite != null)
        {
            float[] angulars = cmp.angulars;
            float[] dists = cmp.dists;
            Vector2[] uvs = cmp.uvs;

            float addaddangular = AddonAngular(b.deco_angularSpriteSpeed_a, b.deco_angularSpriteSpeed_b, time);
            float deco_alpha = DecoAlpha(b.deco_alphaSpritePeriode_a, b.deco_alphaSpritePeriode_b, time);
            Color col = new Color(
                deco_c.r * colorMul.r,
                deco_c.g * colorMul.g,
                deco_c.b * colorMul.b,
                deco_c.a *deco_alpha *  colorMul.a);
            Vector2 a = Bullets.bangular(b, addaddangular + angulars[0] + baseangular, rewidth, dists[0]);
            Vector2 br = Bullets.bangular(b, addaddangular + angulars[1]+ baseangular, rewidth, dists[1]);
            Vector2 cr = Bullets.bangular(b, addaddangular + angulars[2]+ baseangular, rewidth, dists[2]);
            Vector2 dr = Bullets.bangular(b, addaddangular + angulars[3]+ baseangular, rewidth, dists[3]);
            toFill.AddVert(Bullets.appuv(drawingDimensions, a, z), col, uvs[0]);
            toFill.AddVert(Bullets.appuv(drawingDimensions, br, z), col, uvs[1]);
            toFill.AddVert(Bullets.appuv(drawingDimensions, cr, z), col, uvs[2]);
            toFill.AddVert(Bullets.appuv(drawingDimensions, dr, z), col, uvs[3]);

            toFill.AddTriangle(index,index+2,index+1);
            toFill.AddTriangle(index,index+3,index+2);

            index += 4;
        }
        return index;
    }
    /// <summary>
    /// True when any of the three sizes is negative; zero counts as valid.
    /// </summary>
    public bool Error
    {
        get
        {
            return contentSize<0 || size<0 || cullingSize<0;
        }
    }
}
