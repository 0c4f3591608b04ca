// Engine stand-in: the UV and padding of a sprite, taken as filling its whole texture with no padding.
namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            return new Vector4(0f, 0f, 1f, 1f);
        }

        // The outer UV less the border, as parts of the sprite's size.
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            Rect r = sprite.rect;
            Vector4 b = sprite.border;
            return new Vector4(b.x / r.width, b.y / r.height, 1f - b.z / r.width, 1f - b.w / r.height);
        }

        public static Vector4 GetPadding(Sprite sprite)
        {
            return Vector4.zero;
        }
    }
}
