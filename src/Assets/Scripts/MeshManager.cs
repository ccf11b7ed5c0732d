/*
 * Loads a Wavefront OBJ model and its same-named MTL file into one Unity mesh, with one submesh
 * and material slot per usemtl block, then places and redraws it. MeshCreate reads both files as
 * lines and walks the OBJ lines once. v, vn and vt lines fill raw pools; each usemtl line flushes
 * the previous submesh and calls MtlRead for its texture; each f line copies pooled data per
 * corner and passes the polygon to MakeTriangle. LoadMesh rebuilds the mesh from the stored
 * vertMap, normalMap, uvMap and subMap. The display methods reapply stored indices or shaders to
 * this mesh and to the additional items, and Start must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using System.Globalization;

/// <summary>
/// Start stores this component in the static Instance, and the loading and display methods read the
/// mesh, renderer and scene objects through that reference.
/// </summary>
public class MeshManager : MonoBehaviour
{
    /// <summary>
    /// Per-material data. indices holds vertMap positions in groups of three, one group per
    /// triangle. colors is the 4-pixel fill for a 2x2 texture, texByte holds raw image file bytes
    /// when a map_Kd image was read, and tex is the texture given to the matching material slot.
    /// LoadMesh rebuilds tex from colors and texByte.
    /// </summary>
    public class SubMesh
    {
        public List<int> indices;
        public byte[] texByte;
        public Color32[] colors;
        public Texture2D tex;
    }

    static public MeshManager Instance { get; private set; }
    /// <summary>
    /// Holds the arrays returned by FileRead. MeshCreate may replace objLines with a sequence that
    /// has an extra leading "usemtl " line.
    /// </summary>
    private IEnumerable<string> objLines;
    private IEnumerable<string> mtlLines;

    public Mesh mesh;
    /// <summary>
    /// Raw pools in file order, so a 1-based OBJ index minus one selects an entry.
    /// </summary>
    private List<Vector3> objVertex;
    /// <summary>
    /// Filled per face corner rather than per OBJ vertex: a position shared by three faces is
    /// appended three times, and these lists become the mesh's vertex, normal and UV arrays.
    /// </summary>
    public List<Vector3> vertMap;
    private List<Vector3> objNormal;
    public List<Vector3> normalMap;
    private List<Vector2> objUv;
    public List<Vector2> uvMap;

    /// <summary>
    /// Index of the submesh being filled. It is -1 until the first usemtl line and is incremented
    /// before use, so the first submesh is 0.
    /// </summary>
    private int subNumber;
    public SubMesh[] subMap;

    /// <summary>
    /// Set in MeshCreate to the configured directory plus "\textures". MtlRead resolves each map_Kd
    /// entry only by its file name inside this folder.
    /// </summary>
    public string TexFolder { get; private set; }
    /// <summary>
    /// Shader property ids resolved once in Start and used for every SetTexture and SetColor call.
    /// </summary>
    public int TexID { get; private set; }
    public int ColorID { get; private set; }

    public GameObject meshObj;
    public GameObject meshParent;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;

    /// <summary>
    /// Bounding box of the OBJ positions, updated for each v line. The first vertex seeds all six
    /// values, and the box later places meshParent.
    /// </summary>
    public float MaxX, MaxY, MaxZ, MinX, MinY, MinZ;

    private AdditionalItems addItem;

    void Start()
    {
        Instance = this;

        objLines = new List<string>();
        mtlLines = new List<string>();
        mesh = new Mesh();
        mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32; //面の角ごとに頂点を作るので、65535頂点を超えるモデルにも対応
        objVertex = new List<Vector3>();
        vertMap = new List<Vector3>();
        objNormal = new List<Vector3>();
        normalMap = new List<Vector3>();
        objUv = new List<Vector2>();
        uvMap = new List<Vector2>();

        // -1 marks "no submesh yet", so the first usemtl flush in MeshCreate skips SetTriangles.
        subNumber = -1;
        TexID = Shader.PropertyToID("_BaseMap");
        ColorID = Shader.PropertyToID("_BaseColor");

        // These lookups go by object name and run once, so the scene must already contain
        // MeshObject, MeshParent and AddItems.
        meshObj = GameObject.Find("MeshObject");
        meshParent = GameObject.Find("MeshParent");
        meshFilter = meshObj.GetComponent<MeshFilter>();
        meshRenderer = meshObj.GetComponent<MeshRenderer>();
        addItem = GameObject.Find("AddItems").GetComponent<AdditionalItems>();
    }

    /// <summary>
    /// Builds the whole mesh from objpath. The MTL path is the same path with a .mtl extension. If
    /// that file cannot be read, mtlLines keeps its earlier value, which after Start is an empty
    /// list, so every material falls into MtlRead's grey branch.
    /// </summary>
    public void MeshCreate(string objpath)
    {
        //ディレクトリ内の.mtlファイルを含め、全行取得
        string mtlpath = System.IO.Path.ChangeExtension(objpath, ".mtl");
        // Exceptions from reading the OBJ itself are not caught here.
        objLines = FileRead(objpath);

        try
        {
            mtlLines = FileRead(mtlpath);
        }
        catch (Exception e)
        when (e is FileNotFoundException || e is ArgumentException)
        {
            Debug.Log(e.Message);
            GameObject message = GameObject.Find("MessagePanel");
            // The dialog is only opened when no message panel is already showing, so an earlier
            // message is not replaced.
            if (message.GetComponent<Image>().enabled == false)
            {
                string ob_name = System.IO.Path.GetFileNameWithoutExtension(mtlpath);
                string text = ob_name + ".objと同階層に\r\n" + ob_name + ".mtlファイルがありません";
                Message.Instance.ShowDialogMessage(text);
                Message.Instance.OKButtonDisplay();
            }
        }

        //usemtlより前に面がある（usemtlがない）場合、名前のないマテリアルを先頭に置く
        if (objLines.TakeWhile(o => o.IndexOf("usemtl ") < 0).Any(o => o.StartsWith("f ")) || !objLines.Any(o => o.IndexOf("usemtl ") >= 0)) { objLines = objLines.Prepend("usemtl "); }

        //ライン数(objLines)の中でusemtlで始まる行のみ取得→マテリアル数分配列
        IEnumerable<string> usemtl = objLines.Where(o => o.IndexOf("usemtl ") >= 0);
        // Any line containing "usemtl " counts, including the one prepended just above. For
        // example, faces before the first of two usemtl lines give three submeshes, and the first
        // is the unnamed one.
        mesh.subMeshCount = usemtl.Count();
        // One material slot and one SubMesh per usemtl line, addressed by subNumber during the
        // loop.
        meshRenderer.materials = new Material[usemtl.Count()];
        subMap = new SubMesh[usemtl.Count()];

        TexFolder = Config.Instance.directory + @"\textures";

        //1行づつ分解して判定する
        foreach (string o in objLines)
        {
            // " " をもとに分解
            string[] line = o.Split(' ');

            // Fields are taken by position from a split on single spaces, so each value is
            // expected to follow exactly one space.
            if (line[0] == "v")
            {
                //UnityEngineの座標に変換して格納
                double x = Double.Parse(line[1], CultureInfo.InvariantCulture);
                double y = Double.Parse(line[2], CultureInfo.InvariantCulture);
                double z = Double.Parse(line[3], CultureInfo.InvariantCulture);
                // Rounds to 4 decimals, so 0.123456 becomes 0.1235, before narrowing to float.
                float x1 = (float)Math.Round(x, 4, MidpointRounding.AwayFromZero);
                float y1 = (float)Math.Round(y, 4, MidpointRounding.AwayFromZero);
                float z1 = (float)Math.Round(z, 4, MidpointRounding.AwayFromZero);
                objVertex.Add(new Vector3(x1, y1, z1));
                // The objVertex.Count == 1 test makes the first vertex set both max and min,
                // whatever values the fields held before.
                if (MaxX < x1 || objVertex.Count == 1) { MaxX = x1; }
                if (MaxY < y1 || objVertex.Count == 1) { MaxY = y1; }
                if (MaxZ < z1 || objVertex.Count == 1) { MaxZ = z1; }
                if (MinX > x1 || objVertex.Count == 1) { MinX = x1; }
                if (MinY > y1 || objVertex.Count == 1) { MinY = y1; }
                if (MinZ > z1 || objVertex.Count == 1) { MinZ = z1; }
            }
            else if (line[0] == "vn")
            {
                double x = Double.Parse(line[1], CultureInfo.InvariantCulture);
                double y = Double.Parse(line[2], CultureInfo.InvariantCulture);
                double z = Double.Parse(line[3], CultureInfo.InvariantCulture);
                float x1 = (float)Math.Round(x, 4, MidpointRounding.AwayFromZero);
                float y1 = (float)Math.Round(y, 4, MidpointRounding.AwayFromZero);
                float z1 = (float)Math.Round(z, 4, MidpointRounding.AwayFromZero);
                // Normals are stored without affecting the bounding box.
                objNormal.Add(new Vector3(x1, y1, z1));
            }
            else if (line[0] == "vt")
            {
                double x = Double.Parse(line[1], CultureInfo.InvariantCulture);
                double y = Double.Parse(line[2], CultureInfo.InvariantCulture);
                float x1 = (float)Math.Round(x, 4, MidpointRounding.AwayFromZero);
                float y1 = (float)Math.Round(y, 4, MidpointRounding.AwayFromZero);
                // Only u and v are read; a third texture coordinate on the line is ignored.
                objUv.Add(new Vector2(x1, y1));
            }
            else if (line[0] == "usemtl")
            {
                //サブメッシュ作成　OBJからもらった順番と同じ数字　ライト減衰のもとなど　各変数リセット

                if (vertMap.Count > mesh.vertices.Length)
                {
                    // The vertices collected so far are pushed before SetTriangles, because Unity
                    // rejects triangle indices beyond the mesh's current vertex count.
                    mesh.SetVertices(vertMap);
                }

                // The first usemtl line (subNumber -1) and a material block without faces skip the
                // flush.
                if (subNumber >= 0 && subMap[subNumber].indices.Count > 0)
                {
                    mesh.SetTriangles(subMap[subNumber].indices, subNumber);
                }

                // This stays inside subMap, because the array was sized from the same count of
                // usemtl lines.
                subNumber += 1;
                subMap[subNumber] = new SubMesh();
                subMap[subNumber].indices = new List<int>();
                // For the prepended "usemtl " line, splitting gives an empty line[1], which sends
                // MtlRead to its grey default.
                MtlRead(line[1]);
            }
            else if (line[0] == "f" && line.Length >= 4)
            {
                //ポリゴンを分割
                List<int> lineIndices = new List<int>();
                // Each corner token is "v", "v/vt", "v//vn" or "v/vt/vn". Every corner appends a
                // new vertMap entry, so lineIndices holds consecutive vertMap positions.
                for (int i = 1; i < line.Length; i++)
                {
                    //ローカルで使うために当該行の頂点データ参照先を抜き取る
                    string[] s = line[i].Split("/");

                    //vertMapに当該頂点Indexの座標を突っ込む
                    //何コマ目指定か-1を必ず解くことでOBJのindexを合致させる
                    int targetVert = int.Parse(s[0]) - 1;
                    // OBJ indices start at 1: "f 5/2/1" reads objVertex[4].
                    vertMap.Add(objVertex[targetVert]);
                    lineIndices.Add(vertMap.Count() - 1);
                    // A normal is appended only for corners with a third field, so normalMap lines
                    // up with vertMap only when every corner carries a normal.
                    if (s.Length > 2)
                    {
                        int targetNormal = int.Parse(s[2]) - 1;
                        normalMap.Add(objNormal[targetNormal]);
                    }
                    // "5//2" splits to ["5", "", "2"] and gets UV (0,0), as does a bare "5". This
                    // keeps uvMap at one entry per corner.
                    if (s.Length > 1)
                    {
                        if (s[1] != string.Empty)
                        {
                            int targetUv = int.Parse(s[1]) - 1;
                            uvMap.Add(objUv[targetUv]);
                        }
                        else if (s[1] == string.Empty)
                        {
                            uvMap.Add(new Vector2(0, 0));
                        }
                    }
                    else if (s.Length == 1)
                    {
                        uvMap.Add(new Vector2(0, 0));
                    }
                }
                // Turns the polygon into triangles added to the current submesh.
                MakeTriangle(lineIndices);
            }
        }

        //メッシュレンダラ適用
        mesh.SetVertices(vertMap);
        // Normals are set only when at least one corner had one.
        if (normalMap != null && normalMap.Count > 0)
        {
            mesh.SetNormals(normalMap);
        }
        mesh.SetUVs(0, uvMap);
        // The last submesh is flushed here, since no later usemtl line triggers its flush.
        mesh.SetTriangles(subMap[subNumber].indices, subNumber);
        // Each slot gets the texture MtlRead built. A white _BaseColor leaves the texture colours
        // unchanged.
        for (int i = 0; i < subMap.Count(); i++)
        {
            meshRenderer.materials[i].SetTexture(TexID, subMap[i].tex);
            meshRenderer.materials[i].SetColor(ColorID, new Color(1, 1, 1, 1));
        }
        meshFilter.sharedMesh = mesh;

        //老フレンドリーなので一応中央に持ってくる
        Instance.meshParent.transform.position = new Vector3((MaxX + MinX) / 2, MinY, (MaxZ + MinZ) / 2);
        // meshParent is first moved to the bottom centre of the bounding box, and then meshObj is
        // attached to it. With MinX -2 and MaxX 4, for example, the parent sits at x 1.
        Instance.meshObj.transform.parent = Instance.meshParent.transform;

        //Left→Right系なので反転させる
        Instance.meshParent.transform.localScale = new Vector3(-1, 1, 1);

        //メッセージウィンドウ表示中はメッシュすら表示しない
        if (GameObject.Find("MessagePanel").GetComponent<Image>().enabled)
        {
            // While a message is showing, the loaded mesh stays hidden.
            meshRenderer.enabled = false;
        }
    }
    /// <summary>
    /// Reads the whole file and splits it on CRLF or LF. StringSplitOptions.None keeps blank lines,
    /// so a trailing newline yields a final empty string.
    /// </summary>
    public IEnumerable<string> FileRead(string path)
    {
        //ファイルパスからデータを読み出し 最後に動かなくなるからクローズ
        StreamReader sr = new StreamReader(path);
        string[] lineSplit = sr.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None); //Windowsの改行(CRLF)の\rを行に残さない
        sr.Close();
        return lineSplit;
    }

    /// <summary>
    /// Fills the texture for the current submesh from the material named param. There are three
    /// outcomes: a grey 2x2 texture, a 2x2 texture of the Kd colour, or the decoded map_Kd image.
    /// The block is found by an exact match with "newmtl " plus param. If no line matches, the new
    /// 2x2 texture is left without pixels set.
    /// </summary>
    private void MtlRead(string param)
    {
        string[] line = mtlLines.ToArray();
        string newmtl = "newmtl ";
        string Kd = "Kd";
        string map = "map_Kd";

        // A 2x2 texture needs exactly the 4 colours written below.
        subMap[subNumber].tex = new Texture2D(2, 2);

        //.mtlファイルにnewmtl以降の記述がなかった場合（usemtlのない面も）グレー(128,128,128)で出す
        if (line.Length == 0 || line[0] == string.Empty || param == string.Empty)
        {
            // With no MTL data or an unnamed material, the slot uses Simple Lit; a matched
            // material switches it to Unlit.
            meshRenderer.materials[subNumber].shader = Shader.Find("Universal Render Pipeline/Simple Lit");
            subMap[subNumber].colors = new Color32[4];
            for (int i = 0; i < 4; i++)
            {
                subMap[subNumber].colors[i] = new Color32(128, 128, 128, 255);
            }
            subMap[subNumber].tex.SetPixels32(subMap[subNumber].colors);
            subMap[subNumber].tex.Apply();
        }
        else
        {
            foreach (string col in line)
            {
                // The match is on the whole line, so trailing spaces after the name prevent a
                // match.
                if (col == newmtl + param)
                {
                    //選ばれたマテリアルのライトシェーダーをunlitに戻しておく
                    meshRenderer.materials[subNumber].shader = Shader.Find("Universal Render Pipeline/Unlit");
                    // IndexOf returns the first line equal to col, which is where the material's
                    // block starts.
                    int colID = Array.IndexOf(line, col);
                    colID += 1;

                    // Scans the material's lines until the next newmtl line or the end of the
                    // file.
                    while (colID < line.Length && !line[colID].StartsWith(newmtl)) //newmtlがファイルの最終行なら中身なし
                    {
                        string[] s = line[colID].Split(' ');

                        if (s[0] == Kd)
                        {
                            subMap[subNumber].colors = new Color32[4];
                            double r = double.Parse(s[1], CultureInfo.InvariantCulture);
                            double g = double.Parse(s[2], CultureInfo.InvariantCulture);
                            double b = double.Parse(s[3], CultureInfo.InvariantCulture);
                            // A gamma of 1/2.2 is applied to each Kd channel. For example, 0.5
                            // becomes about 0.73, which is stored as 186 in the Color32 below.
                            float r1 = (float)Math.Pow(r, 1 / 2.2);
                            float g1 = (float)Math.Pow(g, 1 / 2.2);
                            float b1 = (float)Math.Pow(b, 1 / 2.2);

                            for (int i = 0; i < 4; i++)
                            {
                                // The Color is converted implicitly to Color32 for SetPixels32.
                                subMap[subNumber].colors[i] = new Color(r1, g1, b1, 1);
                            }
                            subMap[subNumber].tex.SetPixels32(subMap[subNumber].colors);
                            subMap[subNumber].tex.Apply();
                        }
                        else if (s[0] == map)
                        {
                            //.mtlファイルからファイル名のみ取り出してディレクトリを繋げる
                            string[] file = s[s.Length - 1].Split(new char[2] { '\\', '/' });
                            // Only the last space-separated token is used, split on both slash
                            // kinds to keep the file name. "map_Kd tex\wood.png" resolves to
                            // TexFolder\wood.png.
                            string fileName = file[file.Length - 1];
                            string texPath = TexFolder + @"\" + fileName;

                            try
                            {
                                // If this read fails, the handler below keeps any Kd colour
                                // already set and otherwise fills the texture grey.
                                subMap[subNumber].texByte = TexBinaryRead(texPath);
                            }
                            catch (Exception e)
                            when (e is DirectoryNotFoundException || e is FileNotFoundException || e is ArgumentException)
                            {
                                Debug.Log(e.Message);
                                GameObject message = GameObject.Find("MessagePanel");
                                if (message.GetComponent<Image>().enabled == false)
                                {
                                    string text = texPath + "\r\nがありません";
                                    Message.Instance.ShowDialogMessage(text);
                                    Message.Instance.OKButtonDisplay();
                                }
                                // A Kd line earlier in the block already filled the texture, so
                                // that colour is kept.
                                if (subMap[subNumber].colors != null && subMap[subNumber].colors.Length == 4) { return; }
                                subMap[subNumber].colors = new Color32[4];
                                for (int i = 0; i < 4; i++)
                                {
                                    subMap[subNumber].colors[i] = new Color32(128, 128, 128, 255);
                                }
                                subMap[subNumber].tex.SetPixels32(subMap[subNumber].colors);
                                subMap[subNumber].tex.Apply();
                                return;
                            }
                            // LoadImage replaces the 2x2 texture with the decoded image and its
                            // size. The return means lines after map_Kd in this block, including a
                            // later Kd, are not read.
                            ImageConversion.LoadImage(subMap[subNumber].tex, subMap[subNumber].texByte);
                            return;
                        }

                        colID += 1;
                        if (colID >= line.Length) { return; }
                    }

                    // Reached when the block had neither Kd nor map_Kd. A still 2x2 texture with
                    // no colours gets the grey default.
                    if (subMap[subNumber].tex.width == 2 && subMap[subNumber].tex.height == 2 && subMap[subNumber].colors == null)
                    {
                        subMap[subNumber].colors = new Color32[4];
                        for (int i = 0; i < 4; i++)
                        {
                            subMap[subNumber].colors[i] = new Color32(128, 128, 128, 255);
                        }
                        subMap[subNumber].tex.SetPixels32(subMap[subNumber].colors);
                        subMap[subNumber].tex.Apply();
                    }

                    return;
                }
            }
        }
    }


    /// <summary>
    /// Splits one face into triangles for the current submesh. lineIndices holds the face's vertMap
    /// positions in winding order and shrinks as corners are cut off. A triangle skips the loop and
    /// is emitted as [2],[0],[1], a rotation that keeps its winding.
    /// </summary>
    private void MakeTriangle(List<int> lineIndices)
    {
        //サブアルゴリズム
        //残り3頂点になったので終了　3つのnの分だけ大元の頂点参照リストから参照値を三角ポリゴンのメッシュに入れる
        int o = lineIndices.Count - 1;
        // Example square [0,1,2,3]: at n=3, A..E are corners 1,2,3,0,1, and all three angles are
        // 90. Triangle (1,2,3) is emitted and preN 2 is removed, leaving [0,1,3], which the last
        // lines emit as (3,0,1).
        if (lineIndices.Count >= 4)
        {
            while (o >= 3)
            {
                //ポリゴンが4頂点以上の時のループ 先頭から調べられていない頂点に向かって内角が180度未満の角で平面を形成している3頂点を押し込み
                //押し込まれた分のスペースは角度が180度未満になるか、3頂点になるまで繰り返す
                for (int n = lineIndices.Count - 1; n >= 0; n--)
                {
                    int preN = n - 1;
                    int prepreN = n - 2;
                    int postN = n + 1;
                    int postpostN = n + 2;
                    //ここから角度計算するための各変数宣言 該当テーブルを入れ替えるためピックアップ
                    if (n == lineIndices.Count - 1)
                    {
                        postN = 0;
                        postpostN = 1;
                    }
                    else if (n == lineIndices.Count - 2)
                    {
                        postpostN = 0;
                    }
                    else if (n == 1)
                    {
                        prepreN = lineIndices.Count - 1;
                    }
                    else if (n == 0)
                    {
                        preN = lineIndices.Count - 1;
                        prepreN = lineIndices.Count - 2;
                    }
                    Vector3 A = vertMap[lineIndices[prepreN]];
                    Vector3 B = vertMap[lineIndices[preN]];
                    Vector3 C = vertMap[lineIndices[n]];
                    Vector3 D = vertMap[lineIndices[postN]];
                    Vector3 E = vertMap[lineIndices[postpostN]];
                    Vector3 AB = A - B;
                    Vector3 CB = C - B;
                    Vector3 CD = C - D;
                    Vector3 ED = E - D;
                    // Vector3.Angle is unsigned, from 0 to 180. The 179 threshold picks out nearly
                    // straight corners, at B, C and D respectively.
                    float kaku1 = Vector3.Angle(AB, CB);
                    float kaku2 = Vector3.Angle(CB, CD);
                    float kaku3 = Vector3.Angle(CD, ED);
                    //角度計算ここまで

                    if (kaku1 < 179 || n == 0) //どの角も179度以上（頂点の多い円など）なら最後の角で切る
                    {
                        subMap[subNumber].indices.Add(lineIndices[prepreN]);
                        subMap[subNumber].indices.Add(lineIndices[preN]);
                        subMap[subNumber].indices.Add(lineIndices[n]);

                        //D点が押し込まれない方
                        if (kaku2 < 179)
                        {
                            //内角が直線になったら落とす
                            if (kaku3 < 179)
                            {
                                // C and D both bend, so B, now enclosed by triangle A-B-C, is
                                // dropped.
                                lineIndices.RemoveAt(preN);
                                o = lineIndices.Count - 1;
                                break;
                            }
                            else
                            {
                                // The corner at D is nearly straight, so C is dropped and B is
                                // kept.
                                lineIndices.RemoveAt(n);
                                o = lineIndices.Count - 1;
                                break;
                            }
                        }
                    else
                        {
                            // At n == 0, B is the last entry, and removing C at index 0 first
                            // shifts it. Removing by value still works because each vertMap
                            // position appears only once in a face.
                            int b = lineIndices[preN]; //B点は番号がずれるので値で消す
                            if (lineIndices.Count > 4 && kaku3 > 179 && Vector3.Angle(A - C, ED) < 179) //4頂点なら2つ消すと三角形が残らない
                            {
                                subMap[subNumber].indices.Add(lineIndices[prepreN]);
                                subMap[subNumber].indices.Add(lineIndices[n]);
                                subMap[subNumber].indices.Add(lineIndices[postN]);
                                lineIndices.RemoveAt(n);
                            }
                            lineIndices.Remove(b);
                        }
                        o = lineIndices.Count - 1;
                        break;
                    }
                }
            }
        }
        // The three remaining corners form the last triangle.
        subMap[subNumber].indices.Add(lineIndices[2]);
        subMap[subNumber].indices.Add(lineIndices[0]);
        subMap[subNumber].indices.Add(lineIndices[1]);
    }

    /// <summary>
    /// Reads the whole file into a buffer of fs.Length bytes, at most 1024 bytes per Read call,
    /// advancing posdata by the bytes actually returned. Missing files throw from the FileStream
    /// constructor, and MtlRead catches that.
    /// </summary>
    public byte[] TexBinaryRead(string texPath)
    {
        //byte[]読み込み
        FileStream fs = new FileStream(texPath, FileMode.Open, FileAccess.Read);
        int len1 = (int)fs.Length;
        byte[] data = new byte[len1];
        int rb;
        int wasread = len1;
        int posdata = 0;

        while (wasread > 0)
        {
            rb = fs.Read(data, posdata, Math.Min(1024, wasread));
            posdata += rb;
            wasread -= rb;
        }
        fs.Dispose();
        return data;
    }

    /// <summary>
    /// Rebuilds the mesh from the current vertMap, normalMap, uvMap, subMap and bounding box
    /// without reading any file. Every slot is set to Unlit.
    /// </summary>
    public void LoadMesh()
    {
        // The submesh count and vertices are set before any SetTriangles call, so each submesh's
        // indices are within range.
        Instance.mesh.subMeshCount = Instance.subMap.Length;
        Instance.meshRenderer.materials = new Material[Instance.subMap.Length];
        Instance.mesh.SetVertices(Instance.vertMap);

        if (Instance.normalMap != null && Instance.normalMap.Count > 0)
        {
            Instance.mesh.SetNormals(Instance.normalMap);
        }
        mesh.SetUVs(0, uvMap);

        for (int i = 0; i < subMap.Length; i++)
        {
            mesh.SetTriangles(subMap[i].indices, i);
            meshRenderer.materials[i].shader = Shader.Find("Universal Render Pipeline/Unlit");

            // A fresh texture per submesh. The solid colours go in first, and image bytes loaded
            // after them replace them, so an image wins when both exist.
            subMap[i].tex = new Texture2D(2, 2);

            if (subMap[i].colors != null && subMap[i].colors.Length > 0)
            {
                subMap[i].tex.SetPixels32(subMap[i].colors);
                subMap[i].tex.Apply();
            }
            if (subMap[i].texByte != null && subMap[i].texByte.Length > 0)
            {
                ImageConversion.LoadImage(subMap[i].tex, subMap[i].texByte);
            }
            meshRenderer.materials[i].SetTexture(TexID, subMap[i].tex);
            meshRenderer.materials[i].SetColor(ColorID, new Color(1, 1, 1, 1));
        }
        meshFilter.mesh = mesh;
        // Same placement and mirroring as at the end of MeshCreate.
        Instance.meshParent.transform.position = new Vector3((Instance.MaxX + Instance.MinX) / 2, Instance.MinY, (Instance.MaxZ + Instance.MinZ) / 2);
        Instance.meshObj.transform.parent = Instance.meshParent.transform;
        Instance.meshParent.transform.localScale = new Vector3(-1, 1, 1);
    }

    /// <summary>
    /// Redraws the stored indices as lines. This is refused while the item config panel sits at its
    /// display position. MeshTopology.Lines pairs consecutive indices, so triangles (a,b,c)(d,e,f)
    /// draw a-b, c-d and e-f.
    /// </summary>
    public void WireFrame()
    {
        if (AddItemConfig.Instance.itemConfig.transform.localPosition == AddItemConfig.Instance.display)
        {
            string text = "編集中のためポリゴン表示モード\r\nから変更することは出来ません";
            Message.Instance.ShowDialogMessage(text);
            Message.Instance.OKButtonDisplay();
            return;
        }

        // Face is the only display method that sets this flag back to true.
        AddItemConfig.Instance.triangleFlag = false;
        for (int i = 0; i < subMap.Length; i++)
        {
            Instance.meshFilter.mesh.SetIndices(Instance.subMap[i].indices, MeshTopology.Lines, i);
        }

        // Items that are null or have no vertices are skipped. The others get the same topology
        // for each of their submeshes.
        if (GameObject.FindGameObjectWithTag("AddItem") != null)
        {
            for (int a = 0; a < addItem.items.Count; a++)
            {
                if (addItem.items[a] != null && addItem.items[a].vertMap.Count > 0)
                {
                    for (int i = 0; i < addItem.items[a].subMap.Length; i++)
                    {
                        addItem.items[a].meshFilter.mesh.SetIndices(addItem.items[a].subMap[i].indices, MeshTopology.Lines, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same guard and item loop as WireFrame, but each index becomes a point, so a position shared
    /// by several corners is drawn once per corner.
    /// </summary>
    public void Vertex()
    {
        if (AddItemConfig.Instance.itemConfig.transform.localPosition == AddItemConfig.Instance.display)
        {
            string text = "編集中のためポリゴン表示モード\r\nから変更することは出来ません";
            Message.Instance.ShowDialogMessage(text);
            Message.Instance.OKButtonDisplay();
            return;
        }

        AddItemConfig.Instance.triangleFlag = false;
        for (int i = 0; i < subMap.Length; i++)
        {
            Instance.meshFilter.mesh.SetIndices(Instance.subMap[i].indices, MeshTopology.Points, i);
        }

        if (GameObject.FindGameObjectWithTag("AddItem") != null)
        {
            for (int a = 0; a < addItem.items.Count; a++)
            {
                if (addItem.items[a] != null && addItem.items[a].vertMap.Count > 0)
                {
                    for (int i = 0; i < addItem.items[a].subMap.Length; i++)
                    {
                        addItem.items[a].meshFilter.mesh.SetIndices(addItem.items[a].subMap[i].indices, MeshTopology.Points, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores triangle drawing from the same stored index lists and marks triangle mode in
    /// AddItemConfig.
    /// </summary>
    public void Face()
    {
        if (AddItemConfig.Instance.itemConfig.transform.localPosition == AddItemConfig.Instance.display)
        {
            string text = "編集中のためポリゴン表示モード\r\nから変更することは出来ません";
            Message.Instance.ShowDialogMessage(text);
            Message.Instance.OKButtonDisplay();
            return;
        }

        AddItemConfig.Instance.triangleFlag = true;
        for (int i = 0; i < subMap.Length; i++)
        {
            Instance.meshFilter.mesh.SetIndices(Instance.subMap[i].indices, MeshTopology.Triangles, i);
        }

        if (GameObject.FindGameObjectWithTag("AddItem") != null)
        {
            for (int a = 0; a < addItem.items.Count; a++)
            {
                if (addItem.items[a] != null && addItem.items[a].vertMap.Count > 0)
                {
                    for (int i = 0; i < addItem.items[a].subMap.Length; i++)
                    {
                        addItem.items[a].meshFilter.mesh.SetIndices(addItem.items[a].subMap[i].indices, MeshTopology.Triangles, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the lit choice in Config and switches every material slot of this mesh and of each
    /// loaded item to Simple Lit.
    /// </summary>
    public void LightShader()
    {
        Config.Instance.litShader = true;
        for (int i = 0; i < subMap.Length; i++)
        {
            Instance.meshRenderer.materials[i].shader = Shader.Find("Universal Render Pipeline/Simple Lit");
        }

        if (GameObject.FindGameObjectWithTag("AddItem") != null)
        {
            for (int a = 0; a < addItem.items.Count; a++)
            {
                if (addItem.items[a] != null && addItem.items[a].vertMap.Count > 0)
                {
                    for (int i = 0; i < addItem.items[a].subMap.Length; i++)
                    {
                        addItem.items[a].meshRenderer.materials[i].shader = Shader.Find("Universal Render Pipeline/Simple Lit");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counterpart of LightShader: clears the Config flag and switches the same slots to Unlit.
    /// </summary>
    public void UnlitShader()
    {
        Config.Instance.litShader = false;
        for (int i = 0; i < subMap.Length; i++)
        {
            Instance.meshRenderer.materials[i].shader = Shader.Find("Universal Render Pipeline/Unlit");
        }

        if (GameObject.FindGameObjectWithTag("AddItem") != null)
        {
            for (int a = 0; a < addItem.items.Count; a++)
            {
                if (addItem.items[a] != null && addItem.items[a].vertMap.Count > 0)
                {
                    for (int i = 0; i < addItem.items[a].subMap.Length; i++)
                    {
                        addItem.items[a].meshRenderer.materials[i].shader = Shader.Find("Universal Render Pipeline/Unlit");
                    }
                }
            }
        }
    }
}
