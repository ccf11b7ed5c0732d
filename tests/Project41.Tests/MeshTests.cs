/*
 * Checks how .obj and .mtl text become meshes and materials, both for the opened model
 * (MeshManager.Instance) and for added items (AdditionalItems). It covers polygon cutting, Kd
 * colours, textures, faces without usemtl, line endings and number format, traced from inline
 * model text to the vertex lists, the index lists and the show output.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Vector3 = UnityEngine.Vector3;

public class MeshTests : Scene
{
    /// <summary>
    /// Sums the triangle areas from the z component of each cross product, so it measures only
    /// faces lying flat in the x-y plane. For example, (0,0), (2,0), (2,2) gives |2·2 − 0·2| / 2 =
    /// 2.
    /// </summary>
    static float Area(List<Vector3> v, List<int> indices)
    {
        float area = 0;
        for (int i = 0; i < indices.Count; i += 3)
        {
            Vector3 a = v[indices[i + 1]] - v[indices[i]], b = v[indices[i + 2]] - v[indices[i]];
            area += System.Math.Abs(a.x * b.y - a.y * b.x) / 2;
        }
        return area;
    }

    [Fact]
    public void PolygonsAreCutIntoTrianglesThatCoverThem()
    {
        // The square is 2 × 2, area 4, in two triangles. The pentagon adds a roof with apex (1, 3)
        // over the top edge, base 2 and height 1, so its area is 5 in three triangles.
        Open(Model("poly", "v 0 0 0\nv 2 0 0\nv 2 2 0\nv 0 2 0\nv 1 3 0\n" +
            "usemtl Quad\nf 1 2 3 4\nusemtl Pentagon\nf 1 2 3 5 4\n", "newmtl Quad\nKd 1 1 1\nnewmtl Pentagon\nKd 1 1 1\n"));

        List<int> quad = MeshManager.Instance.subMap[0].indices, pentagon = MeshManager.Instance.subMap[1].indices;
        Assert.Equal(6, quad.Count);
        Assert.Equal(9, pentagon.Count);
        Assert.Equal(4, Area(MeshManager.Instance.vertMap, quad), 4);
        Assert.Equal(5, Area(MeshManager.Instance.vertMap, pentagon), 4);
        // Indices 4 to 8 show that the pentagon's corners are stored as new vertices after the
        // quad's 0 to 3, not shared with it.
        Assert.Equal(new[] { 4, 5, 6, 7, 8 }, pentagon.Distinct().OrderBy(i => i));
    }

    [Fact]
    public async Task StraightCornersAreCutWithoutACrashOrAHangInTheModelAndItsItems()
    {
        // 一辺に2点のある長方形と、どの角も179度以上の400角形
        string disc = string.Concat(Enumerable.Range(0, 400).Select(i => $"v {100 * System.Math.Cos(i * System.Math.PI / 200):0.####} {100 * System.Math.Sin(i * System.Math.PI / 200):0.####} 0\n"));
        // The rectangle is 3 × 2 with (1, 0) and (2, 0) as straight corners on its bottom edge, so
        // its area is 6. The 400 points make a full turn at radius 100, so the disc's area is ½ ·
        // 400 · 100² · sin(2π/400) ≈ 31414.6.
        string obj = Model("straight", "v 2 0 0\nv 3 0 0\nv 3 2 0\nv 0 2 0\nv 0 0 0\nv 1 0 0\n" + disc + "usemtl Edge\nf 1 2 3 4 5 6\nusemtl Disc\nf " +
            string.Join(" ", Enumerable.Range(7, 400)) + "\n", "newmtl Edge\nKd 1 1 1\nnewmtl Disc\nKd 1 1 1\n");
        // Runs on a pool thread so a hang is caught: after 10 s WhenAny returns the delay and the
        // Same check fails. Awaiting cut rethrows any exception from the cutting.
        Task cut = Task.Run(() => { Open(obj); AddItem(obj); });
        Assert.Same(cut, await Task.WhenAny(cut, Task.Delay(10000)));
        await cut;

        AdditionalItems item = Get<AdditionalItems>("AddItems").items[0];
        Assert.Equal(6, Area(MeshManager.Instance.vertMap, MeshManager.Instance.subMap[0].indices), 4);
        Assert.Equal(6, Area(item.vertMap, item.subMap[0].indices), 4);
        Assert.Equal(31414.6, Area(MeshManager.Instance.vertMap, MeshManager.Instance.subMap[1].indices), 0);
        Assert.Equal(31414.6, Area(item.vertMap, item.subMap[1].indices), 0);
    }

    [Fact]
    public void KdColoursAreGammaCorrectedAndMapKdTexturesReadFromTheTexturesFolder()
    {
        // Only the file name of the Windows path is expected to count, so pic.png is written into
        // a textures folder beside the .obj.
        string obj = Model("tex", "v 0 0 0\nv 1 0 0\nv 1 1 0\nusemtl Colour\nf 1 2 3\nusemtl Picture\nf 1 2 3\n",
            "newmtl Colour\nKd 0.5 0.25 1\nnewmtl Picture\nmap_Kd C:\\art\\pic.png\n");
        Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(obj), "textures"));
        using (Bitmap bitmap = new Bitmap(3, 2))
        {
            // Bitmap row 1 is the lower of the two rows, which is where Texture2D's first pixel
            // lies, so this colour is the one expected as the first pixel.
            bitmap.SetPixel(0, 1, System.Drawing.Color.FromArgb(255, 10, 20, 30));
            bitmap.Save(Path.Combine(Path.GetDirectoryName(obj), "textures", "pic.png"));
        }
        Open(obj);

        string mesh = Run("show MeshObject");
        // Gamma 1/2.2 turns 0.5 into 0.5^0.4545 × 255 ≈ 186 and 0.25 into 0.25^0.4545 × 255 ≈ 136,
        // while 1 stays 255.
        Assert.Contains("material 0: shader Universal Render Pipeline/Unlit, texture 2x2 first pixel (186, 136, 255, 255)", mesh);
        Assert.Contains("material 1: shader Universal Render Pipeline/Unlit, texture 3x2 first pixel (10, 20, 30, 255)", mesh);
        Assert.False(MessageShown);
    }

    [Fact]
    public void AMaterialOnTheMtlsLastLineComesOutGreyInTheModelAndItsItems()
    {
        string obj = Model("last", "v 0 0 0\nv 1 0 0\nv 1 1 0\nusemtl Red\nf 1 2 3\nusemtl Empty\nf 1 2 3\n", "newmtl Red\nKd 1 0 0\nnewmtl Empty");
        Open(obj);
        AddItem(obj);

        const string grey = "material 1: shader Universal Render Pipeline/Unlit, texture 2x2 first pixel (128, 128, 128, 255)";
        Assert.Contains(grey, Run("show MeshObject"));
        Assert.Contains(grey, Run("show Item0"));
    }

    [Fact]
    public void NumbersWithADecimalPointAreReadAsSuchWhereTheSystemWritesADecimalComma()
    {
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // de-DE writes 1.5 as 1,5, so the MaxY checks show the dots were read as decimal points.
        // The finally block puts the culture back so later code on this thread keeps its own
        // format.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            string obj = Model("decimal", "v -0.5 0 0\nv 0.5 0 0\nv 0.5 1.5 0\nusemtl Grey\nf 1 2 3\n", "newmtl Grey\nKd 0.5 0.5 0.5\n");
            Open(obj);
            AddItem(obj);
        }
        finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }

        Assert.Equal(1.5f, MeshManager.Instance.MaxY);
        Assert.Equal(1.5f, Get<AdditionalItems>("AddItems").items[0].MaxY);
        Assert.Contains("texture 2x2 first pixel (186, 186, 186, 255)", Run("show MeshObject"));
        Assert.Contains("texture 2x2 first pixel (186, 186, 186, 255)", Run("show Item0"));
    }

    [Fact]
    public void AMissingTextureGivesAMessageAndGrey()
    {
        Open(Model("lost", "v 0 0 0\nv 1 0 0\nv 1 1 0\nusemtl Picture\nf 1 2 3\n", "newmtl Picture\nmap_Kd lost.png\n"));

        Assert.EndsWith("lost.png\r\nがありません", MessageText);
        Assert.Contains("texture 2x2 first pixel (128, 128, 128, 255)", Run("show MeshObject"));
    }

    [Fact]
    public void FacesBeforeAnyUsemtlGetASubmeshOfTheirOwn()
    {
        const string grey = "material 0: shader Universal Render Pipeline/Simple Lit, texture 2x2 first pixel (128, 128, 128, 255)";
        // With no usemtl, the single quad gives 4 vertices and 6 indices in submesh 0, which gets
        // a grey Simple Lit material rather than Unlit.
        Open(Model("plain", "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nf 1 2 3 4\n", "newmtl Red\nKd 1 0 0\n"));
        string mesh = Run("show MeshObject");
        Assert.Contains("MeshFilter: 4 vertices\n    submesh 0: 6 indices Triangles", mesh);
        Assert.Contains(grey, mesh);

        AddItem(Model("mixed", "v 0 0 0\nv 1 0 0\nv 1 1 0\nf 1 2 3\nusemtl Red\nf 1 2 3\n", "newmtl Red\nKd 1 0 0\n"));
        string item = Run("show Item0");
        Assert.Contains("submesh 0: 3 indices Triangles\n    submesh 1: 3 indices Triangles", item);
        Assert.Contains(grey, item);
        Run("key LeftShift W", "set ItemGanma isOn false", "call AddItemConfig ItemGanmaToggle", "call Message YesButton");
        Assert.False(MessageShown);

        // 面もusemtlもない.obj
        string points = Model("points", "v 0 0 0\nv 1 0 0\n", "newmtl Red\nKd 1 0 0\n");
        Player.LoadScene();
        Open(points);
        AddItem(points);
        // Vertices without faces leave an empty mesh: the two v lines give 0 vertices and one
        // empty Triangles submesh.
        Assert.Contains("MeshFilter: 0 vertices\n    submesh 0: 0 indices Triangles", Run("show MeshObject"));
        Assert.Contains("MeshFilter: 0 vertices\n    submesh 0: 0 indices Triangles", Run("show Item0"));
    }

    [Fact]
    public void AnMtlWithWindowsLineEndsStillFindsItsTexture()
    {
        // Every line ends in \r\n, so the texture check passes only if the map_Kd name is matched
        // to pic.png without its line end.
        string obj = Model("crlf", "v 0 0 0\r\nv 1 0 0\r\nv 1 1 0\r\nusemtl Picture\r\nf 1 2 3\r\n", "newmtl Picture\r\nmap_Kd pic.png\r\n");
        Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(obj), "textures"));
        using (Bitmap bitmap = new Bitmap(3, 2)) { bitmap.Save(Path.Combine(Path.GetDirectoryName(obj), "textures", "pic.png")); }
        Open(obj);

        Assert.False(MessageShown);
        Assert.Contains("texture 3x2", Run("show MeshObject"));
    }
}
