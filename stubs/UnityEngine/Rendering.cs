// Stand-in for UnityEngine's meshes, materials and textures (Mesh, MeshFilter, MeshRenderer, Material, Shader,
// Texture2D, ImageConversion, ScreenCapture): nothing is drawn; the data are kept for the scripts and the player's show.
// PNG and JPEG go in and out through System.Drawing (libgdiplus under Mono).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Holds mesh, material and texture data as plain lists and arrays. Texture2D keeps its rows
    /// bottom first while Bitmap rows run top first, so LoadImage and EncodeToPNG mirror each row:
    /// texture row y of h rows is bitmap row h − 1 − y.
    /// </summary>
    public enum MeshTopology { Triangles, Lines, LineStrip, Points }

    public class Mesh : Object
    {
        internal List<Vector3> vertexList = new List<Vector3>();
        internal List<Vector3> normalList = new List<Vector3>();
        internal List<Vector2> uvList = new List<Vector2>();
        internal List<KeyValuePair<List<int>, MeshTopology>> subMeshes = new List<KeyValuePair<List<int>, MeshTopology>> { Empty() };

        static KeyValuePair<List<int>, MeshTopology> Empty() => new KeyValuePair<List<int>, MeshTopology>(new List<int>(), MeshTopology.Triangles);

        public Vector3[] vertices => vertexList.ToArray();

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                while (subMeshes.Count > value) { subMeshes.RemoveAt(subMeshes.Count - 1); }
                while (subMeshes.Count < value) { subMeshes.Add(Empty()); }
            }
        }

        public Rendering.IndexFormat indexFormat;

        // Unityと同じく、16ビットのインデックス（既定）で65535を超える頂点はエラーにして受け取らない
        public void SetVertices(List<Vector3> inVertices)
        {
            if (indexFormat == Rendering.IndexFormat.UInt16 && inVertices.Count > 65535) { Debug.Log("Mesh.vertices is too large: more than 65535 vertices need IndexFormat.UInt32"); return; }
            vertexList = inVertices.ToList();
        }
        public void SetNormals(List<Vector3> inNormals) => normalList = inNormals.ToList();
        /// <summary>
        /// The channel argument is ignored and every call replaces the one UV list, whereas Unity
        /// keeps a separate list per channel.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) => uvList = uvs.ToList();
        public void SetTriangles(List<int> triangles, int submesh) => SetIndices(triangles, MeshTopology.Triangles, submesh);
        public void SetTriangles(int[] triangles, int submesh) => SetIndices(triangles.ToList(), MeshTopology.Triangles, submesh);
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh) => subMeshes[submesh] = new KeyValuePair<List<int>, MeshTopology>(indices.ToList(), topology);
        public MeshTopology GetTopology(int submesh) => subMeshes[submesh].Value;

        public void Clear()
        {
            vertexList.Clear();
            normalList.Clear();
            uvList.Clear();
            subMeshes = new List<KeyValuePair<List<int>, MeshTopology>> { Empty() };
        }
    }

    public class MeshFilter : Component
    {
        Mesh current;

        // meshとsharedMeshは同じメッシュ
        public Mesh mesh { get => current ?? (current = new Mesh()); set => current = value; }
        public Mesh sharedMesh { get => current; set => current = value; }
    }

    public class MeshRenderer : Behaviour
    {
        Material[] array = new Material[1];

        // 空きの枠には新しいマテリアルが入る。読むたびに同じマテリアルを返す
        public Material[] materials
        {
            // Hands out the renderer's own array, so writing an element changes the renderer;
            // Unity returns a copy.
            get
            {
                for (int i = 0; i < array.Length; i++) { array[i] = array[i] ?? new Material(); }
                return array;
            }
            set => array = value;
        }

        public Material material => materials[0];
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public readonly string name;

        Shader(string name) { this.name = name; }

        /// <summary>
        /// Any name gives a shader here, made on first use, while Unity's Find returns null for a
        /// shader it does not have.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.ContainsKey(name)) { shaders[name] = new Shader(name); }
            return shaders[name];
        }

        public static int PropertyToID(string name)
        {
            if (!ids.ContainsKey(name)) { ids[name] = ids.Count + 1; }
            return ids[name];
        }
    }

    public class Material : Object
    {
        internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Shader shader;

        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public void SetColor(int nameID, Color value) => colors[nameID] = value;

        // URPのメインテクスチャは_BaseMap
        public Texture mainTexture => textures.TryGetValue(Shader.PropertyToID("_BaseMap"), out Texture t) ? t : null;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        // 左下から右へ、下の行から上の行へ
        internal Color32[] pixels;

        public Texture2D(int width, int height) => Resize(width, height);

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
        }

        public void SetPixels32(Color32[] colors) => pixels = colors.ToArray();
        public void SetPixels(Color[] colors) => pixels = colors.Select(c => (Color32)c).ToArray();
        /// <summary>
        /// Coordinates outside the texture are not handled: they throw or read another row, where
        /// Unity clamps or repeats them by wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    block[row * blockWidth + col] = pixels[(y + row) * width + x + col];
                }
            }
            return block;
        }

        /// <summary>
        /// Empty here, while in Unity Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public static class ImageConversion
    {
        // PNGかJPEGを読んで、テクスチャをその画像の大きさにする
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            using (Bitmap bitmap = new Bitmap(new MemoryStream(data)))
            {
                tex.Resize(bitmap.Width, bitmap.Height);
                byte[] bgra = Bits(bitmap, ImageLockMode.ReadOnly, null);
                for (int y = 0; y < tex.height; y++)
                {
                    for (int x = 0; x < tex.width; x++)
                    {
                        int i = ((tex.height - 1 - y) * tex.width + x) * 4;
                        tex.pixels[y * tex.width + x] = new Color32(bgra[i + 2], bgra[i + 1], bgra[i], bgra[i + 3]);
                    }
                }
            }
            // Always true here, because unreadable data throws from the Bitmap constructor;
            // Unity's LoadImage returns false instead.
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            byte[] bgra = new byte[tex.width * tex.height * 4];
            for (int y = 0; y < tex.height; y++)
            {
                for (int x = 0; x < tex.width; x++)
                {
                    Color32 c = tex.pixels[y * tex.width + x];
                    int i = ((tex.height - 1 - y) * tex.width + x) * 4;
                    bgra[i] = c.b; bgra[i + 1] = c.g; bgra[i + 2] = c.r; bgra[i + 3] = c.a;
                }
            }
            using (Bitmap bitmap = new Bitmap(tex.width, tex.height, PixelFormat.Format32bppArgb))
            using (MemoryStream stream = new MemoryStream())
            {
                Bits(bitmap, ImageLockMode.WriteOnly, bgra);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        // 上の行から、1画素BGRAの4バイトで読み書きする
        static byte[] Bits(Bitmap bitmap, ImageLockMode mode, byte[] bgra)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), mode, PixelFormat.Format32bppArgb);
            int rowBytes = bitmap.Width * 4;
            bgra = bgra ?? new byte[rowBytes * bitmap.Height];
            for (int row = 0; row < bitmap.Height; row++)
            {
                IntPtr line = data.Scan0 + row * data.Stride;
                if (mode == ImageLockMode.ReadOnly) { Marshal.Copy(line, bgra, row * rowBytes, rowBytes); }
                else { Marshal.Copy(bgra, row * rowBytes, line, rowBytes); }
            }
            bitmap.UnlockBits(data);
            return bgra;
        }
    }

    // 描画はしないので、画面の大きさの白紙の画像になる
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(filename, CaptureScreenshotAsTexture().EncodeToPNG());

        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}
