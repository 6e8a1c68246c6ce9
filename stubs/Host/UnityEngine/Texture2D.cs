// Stand-in for the Unity engine: a 2D texture that keeps the pixels set on it.

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        static Texture2D white;
        Color[] pixels;

        Texture2D() : this(1, 1, TextureFormat.RGBA32, false)
        {
        }

        /// <summary>
        /// mipChain is ignored here; in Unity, true gives the texture mipmap levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public TextureFormat format { get; }

        public TextureWrapMode wrapMode;

        /// <summary>A small white texture, the same object every time.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (white is null)
                {
                    white = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "UnityWhite" };
                    white.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
                }
                return white;
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < colors.Length && i < pixels.Length; i++)
            {
                pixels[i] = colors[i];
            }
        }

        /// <summary>
        /// Does nothing here; in Unity it uploads the pixels set so far to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }
}
