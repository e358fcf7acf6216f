// Stand-in for Unity's UnityEngine.Sprites.DataUtility: sprite UVs from its rect, texture size and border.
namespace UnityEngine.Sprites {
    public sealed class DataUtility {
        /// The sprite's rect in the texture, as UVs (xMin, yMin, xMax, yMax).
        public static Vector4 GetOuterUV(Sprite sprite) {
            Rect r = sprite.textureRect;
            float w = sprite.texture.width, h = sprite.texture.height;
            return new Vector4(r.xMin / w, r.yMin / h, r.xMax / w, r.yMax / h);
        }

        /// The outer UVs inset by the border (left, bottom, right, top).
        public static Vector4 GetInnerUV(Sprite sprite) {
            Rect r = sprite.textureRect;
            Vector4 b = sprite.border;
            float w = sprite.texture.width, h = sprite.texture.height;
            return new Vector4((r.xMin + b.x) / w, (r.yMin + b.y) / h, (r.xMax - b.z) / w, (r.yMax - b.w) / h);
        }

        /// Sprites here are never trimmed: no padding.
        public static Vector4 GetPadding(Sprite sprite) { return Vector4.zero; }
    }
}
