// Stand-in for Unity's textures (UnityEngine.Texture, Texture2D, RenderTexture, Sprite, Graphics.CopyTexture): pixels
// kept in memory with Unity's bottom-left origin; PNG/JPG decoding by StbImageSharp, PNG encoding by StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {
    public enum TextureFormat {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object {
        // row by row from the bottom row up, as Unity's GetPixels
        internal Color32[] pixels = new Color32[0];
        internal int texWidth;
        internal int texHeight;

        protected Texture() {
        }

        // a blank texture of the given size
        internal Texture(int _w, int _h) {
            Allocate(_w, _h);
        }

        public virtual int width { get { return texWidth; } }
        public virtual int height { get { return texHeight; } }

        internal void Allocate(int _w, int _h) {
            texWidth = Math.Max(_w, 0);
            texHeight = Math.Max(_h, 0);
            pixels = new Color32[texWidth * texHeight];
        }

        internal bool InBounds(int _x, int _y, int _w, int _h) {
            return _x >= 0 && _y >= 0 && _w >= 0 && _h >= 0 && _x + _w <= texWidth && _y + _h <= texHeight;
        }

        // Unity's error for a bad rectangle is logged and the call skipped
        internal static void TextureError(string _message) {
            Console.Error.WriteLine(_message);
        }
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height) : base(width, height) {
        }

        /// <summary>
        /// The format and mip-chain arguments are ignored: pixels are always kept as Color32 with a
        /// single level, while Unity allocates the requested format and mip levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) {
        }

        // coordinates outside the texture repeat (the default wrap mode of a texture made in code)
        private int Index(int _x, int _y) {
            int x = _x % texWidth;
            if (x < 0) x += texWidth;
            int y = _y % texHeight;
            if (y < 0) y += texHeight;
            return y * texWidth + x;
        }

        public Color GetPixel(int x, int y) {
            if (texWidth == 0 || texHeight == 0) return new Color(0f, 0f, 0f, 0f);
            return pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color) {
            if (texWidth == 0 || texHeight == 0) return;
            pixels[Index(x, y)] = color;
        }

        public Color[] GetPixels() {
            Color[] result = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
            return result;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
            Color[] result = new Color[Math.Max(blockWidth, 0) * Math.Max(blockHeight, 0)];
            if (!InBounds(x, y, blockWidth, blockHeight)) {
                TextureError("Texture rectangle is out of bounds");
                return result;
            }
            for (int j = 0; j < blockHeight; j++) {
                for (int i = 0; i < blockWidth; i++) {
                    result[j * blockWidth + i] = pixels[(y + j) * texWidth + x + i];
                }
            }
            return result;
        }

        public Color32[] GetPixels32() {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels(Color[] colors) {
            SetPixels(0, 0, texWidth, texHeight, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
            if (colors == null) throw new ArgumentNullException("colors");
            if (blockWidth == 0 || blockHeight == 0) return;
            if (!InBounds(x, y, blockWidth, blockHeight)) {
                TextureError("Texture rectangle is out of bounds");
                return;
            }
            if (colors.Length < blockWidth * blockHeight) {
                throw new ArgumentException("Array size must be at least width*height", "colors");
            }
            for (int j = 0; j < blockHeight; j++) {
                for (int i = 0; i < blockWidth; i++) {
                    pixels[(y + j) * texWidth + x + i] = colors[j * blockWidth + i];
                }
            }
        }

        // uploads to the graphics card in Unity; the pixels here are already what is shown
        public void Apply() {
        }

        // PNG or JPG; the texture takes the image's size. Rows are flipped: the file's top row is y = height - 1
        public bool LoadImage(byte[] data) {
            if (data == null || data.Length == 0) return false;
            ImageResult image;
            try {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            } catch (Exception) {
                return false;
            }
            if (image == null || image.Data == null) return false;
            Allocate(image.Width, image.Height);
            for (int row = 0; row < texHeight; row++) {
                int src = (texHeight - 1 - row) * texWidth * 4;
                for (int i = 0; i < texWidth; i++) {
                    int s = src + i * 4;
                    pixels[row * texWidth + i] = new Color32(image.Data[s], image.Data[s + 1], image.Data[s + 2], image.Data[s + 3]);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG() {
            byte[] data = new byte[texWidth * texHeight * 4];
            for (int row = 0; row < texHeight; row++) {
                int dst = (texHeight - 1 - row) * texWidth * 4;
                for (int i = 0; i < texWidth; i++) {
                    Color32 c = pixels[row * texWidth + i];
                    int d = dst + i * 4;
                    data[d] = c.r;
                    data[d + 1] = c.g;
                    data[d + 2] = c.b;
                    data[d + 3] = c.a;
                }
            }
            using (MemoryStream stream = new MemoryStream()) {
                ImageWriter writer = new ImageWriter();
                writer.WritePng(data, texWidth, texHeight, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        // copies the source rectangle of the active render texture to (destX, destY); nothing to read without one
        public void ReadPixels(Rect source, int destX, int destY) {
            RenderTexture src = RenderTexture.active;
            if (src == null) return;
            int sx = (int)source.x;
            int sy = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int j = 0; j < h; j++) {
                for (int i = 0; i < w; i++) {
                    int x0 = sx + i, y0 = sy + j, x1 = destX + i, y1 = destY + j;
                    // Pixels that fall outside either texture are skipped without a message. Unity
                    // logs an error when the source rectangle falls outside the render target.
                    if (x0 < 0 || y0 < 0 || x0 >= src.texWidth || y0 >= src.texHeight) continue;
                    if (x1 < 0 || y1 < 0 || x1 >= texWidth || y1 >= texHeight) continue;
                    pixels[y1 * texWidth + x1] = src.pixels[y0 * src.texWidth + x0];
                }
            }
        }

        // a copy with its own pixels, for Object.Instantiate of a texture
        internal Texture2D Duplicate() {
            Texture2D copy = new Texture2D(texWidth, texHeight);
            copy.pixels = (Color32[])pixels.Clone();
            copy.name = name;
            return copy;
        }
    }

    // The renderer is not rebuilt: a render texture only keeps its size and pixels (blank unless something draws)
    public class RenderTexture : Texture {
        /// <summary>
        /// The depth argument is ignored and no depth buffer exists, while Unity creates one for a
        /// non-zero depth.
        /// </summary>
        public RenderTexture(int width, int height, int depth) : base(width, height) {
        }

        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object {
        private Texture2D spriteTexture;
        private Rect spriteRect;
        private Vector2 spritePivot;
        private float spritePixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
            Sprite sprite = new Sprite();
            sprite.name = "";
            sprite.spriteTexture = texture;
            sprite.spriteRect = rect;
            sprite.spritePivot = pivot;
            sprite.spritePixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        public Texture2D texture { get { return spriteTexture; } }
        public Rect rect { get { return spriteRect; } }
        public Rect textureRect { get { return spriteRect; } }
        public float pixelsPerUnit { get { return spritePixelsPerUnit; } }

        // in pixels from the rect's bottom-left corner, as Unity
        public Vector2 pivot { get { return new Vector2(spritePivot.x * spriteRect.width, spritePivot.y * spriteRect.height); } }

        // in world units around the pivot; 0.2 deep as Unity's sprite meshes
        public Bounds bounds {
            get {
                float w = spriteRect.width / spritePixelsPerUnit;
                float h = spriteRect.height / spritePixelsPerUnit;
                Vector3 center = new Vector3((0.5f - spritePivot.x) * w, (0.5f - spritePivot.y) * h, 0f);
                return new Bounds(center, new Vector3(w, h, 0.2f));
            }
        }
    }

    public static class Graphics {
        // region copy; Unity also copies the CPU pixels when both textures are readable
        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight,
                                        Texture dst, int dstElement, int dstMip, int dstX, int dstY) {
            if (!src.InBounds(srcX, srcY, srcWidth, srcHeight)) {
                Texture.TextureError("Graphics.CopyTexture called with region not fitting in source element");
                return;
            }
            if (!dst.InBounds(dstX, dstY, srcWidth, srcHeight)) {
                Texture.TextureError("Graphics.CopyTexture called with region not fitting in destination element");
                return;
            }
            // The element and mip arguments are ignored because each texture here has one element
            // and one level. Unity copies the named slice and mip level.
            for (int j = 0; j < srcHeight; j++) {
                Array.Copy(src.pixels, (srcY + j) * src.texWidth + srcX, dst.pixels, (dstY + j) * dst.texWidth + dstX, srcWidth);
            }
        }
    }
}
