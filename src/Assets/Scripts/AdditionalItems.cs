/*
 * Reads a Wavefront OBJ model picked in a Windows file dialog, together with the MTL file of the
 * same name beside it, and turns it into a Unity mesh on a cloned prefab, with one submesh and one
 * material per usemtl line. AddItem drives the whole build: it registers the clone's component in
 * items, stores that entry's index in iNum, and walks the OBJ lines in order. At each usemtl it
 * calls MtlRead and at each face it calls MakeTriangle; both write into
 * items[iNum].subMap[subNumber], so they only work inside that loop. Every face corner adds its
 * own vertex, UV and optional normal, and the bounding box gathered along the way places a parent
 * object at the model's centre. LoadItems builds the mesh and textures again from vertex, UV,
 * normal and submesh data that is already filled in, without reading any file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Windows.Forms;
using UnityEngine.UI;
using System;
using System.IO;
using System.Globalization;

/// <summary>
/// 小物をOBJファイル→Mesh形式に変換して読込み、作成するクラス
/// </summary>
public class AdditionalItems : MonoBehaviour
{
    /// <summary>
    /// Each entry is the AdditionalItems component on a separate Item clone; the component that
    /// runs OpenItemFile owns this list and fills the entries' fields rather than its own.
    /// </summary>
    public List<AdditionalItems> items; //小物が何個も読込まれたときにクラスをリストで保持
    /// <summary>
    /// Index of the entry being built; AddItem sets it and MtlRead and MakeTriangle read it, so
    /// they address whichever item AddItem last started.
    /// </summary>
    private int iNum; //リストのローカル変数（クラスの新規追加時）
    //objファイル情報（上要素）
    private IEnumerable<string> objLines;
    //mtlファイル情報
    private IEnumerable<string> mtlLines;

    /// <summary>objファイルから作成された小物オブジェクト</summary>
    public GameObject addObj;
    /// <summary>小物オブジェクトのコピー用プレファブ</summary>
    public GameObject addParent;
    //小物オブジェクトが配置されるキャラクター、または運命台の名称
    public string usersName;
    //MeshFilter
    public MeshFilter meshFilter;
    //MeshRenderer
    public MeshRenderer meshRenderer;
    /// <summary>小物のテクスチャ格納先フォルダパス</summary>
    public string texFolder;
    /// <summary>小物メッシュ</summary>
    public Mesh mesh;
    //objファイルにある頂点全情報
    private List<Vector3> objVertex;
    /// <summary>小物オブジェクトの頂点情報リスト</summary>
    public List<Vector3> vertMap;
    //objファイルにある法線全情報
    private List<Vector3> objNormal;
    /// <summary>小物オブジェクトの法線情報リスト</summary>
    public List<Vector3> normalMap;
    //objファイルにあるUV全情報
    private List<Vector2> objUv;
    /// <summary>小物オブジェクトのUV情報リスト</summary>
    public List<Vector2> uvMap;
    /// <summary>小物オブジェクトのフレーム描写のための変数（x軸最大値）</summary>
    public float MaxX;
    /// <summary>小物オブジェクトのフレーム描写のための変数（y軸最大値）</summary>
    public float MaxY;
    /// <summary>小物オブジェクトのフレーム描写のための変数（z軸最大値）</summary>
    public float MaxZ;
    /// <summary>小物オブジェクトのフレーム描写のための変数（x軸最小値）</summary>
    public float MinX;
    /// <summary>小物オブジェクトのフレーム描写のための変数（y軸最小値）</summary>
    public float MinY;
    /// <summary>小物オブジェクトのフレーム描写のための変数（z軸最小値）</summary>
    public float MinZ;
    //オブジェクト全体（Mesh、Materialはsubnumber+1）に対するMesh・Materialの数
    private int subNumber;
    /// <summary>小物オブジェクトのＹ軸回転値（0～360）</summary>
    public Vector3 itemAngle;
    /// <summary>小物オブジェクトの読込み判定フラグ</summary>
    public bool ganmaFlag;
    /// <summary>サブメッシュ（複数テクスチャ適応）識別用リスト</summary>
    public SubMesh[] subMap;

    /// <summary>テクスチャ参照用のインナークラス</summary>
    public class SubMesh
    {
        /// <summary>Mesh構成用三角形リスト</summary>
        public List<int> indices;
        /// <summary>texByteのバッファ用</summary>
        public byte[] texByte;
        /// <summary>texの指定した単色代用分</summary>
        public Color32[] colors;
        /// <summary>オブジェクトのテクスチャ</summary>
        public Texture2D tex;
    }

    // Start is called before the first frame update
    void Start()
    {
        // OpenItemFile relies on this list existing, so it must not be called before Start has
        // run.
        items = new List<AdditionalItems>();
    }

    /// <summary>
    /// Verから小物のobjファイルを選択させます
    /// </summary>
    public void OpenItemFile()
    {
        // Windows Forms dialog restricted to .obj files; cancelling it leaves everything
        // unchanged.
        OpenFileDialog fileDialog = new OpenFileDialog();
        fileDialog.Filter = "OBJファイル|*.obj";
        if (fileDialog.ShowDialog() == DialogResult.OK)
        {
            string objPath = fileDialog.FileName;
            AddItem(objPath);
        }
    }

    /// <summary>
    /// OpenItemFileで選択されたファイルをGameobjectに割り当てます
    /// </summary>
    /// <param name="objpath">objファイルパス</param>
    private void AddItem(string objpath)
    {
        //小物オブジェクトのプレファブからファイル数分クローンを作成
        Instantiate(addObj, Vector3.zero, Quaternion.identity);
        // Taken before Add, so it equals the new entry's index: with two items already loaded it
        // is 2 and the object becomes "Item2".
        iNum = items.Count;
        // The clone is found by Unity's default clone name; renaming it just below is what stops
        // the next AddItem from finding this object again.
        items.Add(GameObject.Find("Item(Clone)").GetComponent<AdditionalItems>());
        items[iNum].addObj = GameObject.Find("Item(Clone)");
        items[iNum].addObj.name = $"Item{iNum}";
        items[iNum].addObj.tag = "AddItem";
        items[iNum].mesh = new Mesh();
        items[iNum].mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32; //面の角ごとに頂点を作るので、65535頂点を超える小物にも対応
        items[iNum].meshFilter = items[iNum].addObj.GetComponent<MeshFilter>();
        items[iNum].meshRenderer = items[iNum].addObj.GetComponent<MeshRenderer>();
        //mtlファイルパス作成
        string mtlpath = Path.ChangeExtension(objpath, ".mtl");
        //objファイル
        items[iNum].objLines = MeshManager.Instance.FileRead(objpath);
        // Only the MTL read is guarded; a failure reading the OBJ itself propagates out of
        // AddItem.
        try
        {
            //mtlファイル
            items[iNum].mtlLines = new List<string>();
            // The empty list assigned above stays in place if this read throws, so MtlRead later
            // sees zero lines and gives every submesh the grey material.
            items[iNum].mtlLines = MeshManager.Instance.FileRead(mtlpath);
        }
        catch (Exception ex) when (ex is FileNotFoundException || ex is ArgumentException)
        {
            Debug.Log(ex.Message);
            // The message is shown only when the panel is not already open, so an earlier message
            // is not replaced; an open panel also hides the finished item further down.
            if (!GameObject.Find("MessagePanel").GetComponent<Image>().enabled)
            {
                // Same base name as the OBJ, since mtlpath only changed the extension.
                string filemei = Path.GetFileNameWithoutExtension(mtlpath);
                string mes = $"{filemei}.objと同階層に\r\n{filemei}.mtlファイルがありません";
                Message.Instance.ShowDialogMessage(mes);
                Message.Instance.OKButtonDisplay();
            }
        }
        //usemtlより前に面がある（usemtlがない）場合、名前のないマテリアルを先頭に置く
        if (items[iNum].objLines.TakeWhile(o => o.IndexOf("usemtl ") < 0).Any(o => o.StartsWith("f ")) || !items[iNum].objLines.Any(o => o.IndexOf("usemtl ") >= 0))
        {
            // Split on a space, the added "usemtl " yields an empty material name, which MtlRead
            // turns into a lit grey material; e.g. an OBJ with only v and f lines gets exactly one
            // grey submesh.
            items[iNum].objLines = items[iNum].objLines.Prepend("usemtl ");
        }
        //objファイルにあるマテリアルの数だけサブメッシュのマテリアルを作成（すべてにテクスチャが貼ってあるとはかぎらない）
        IEnumerable<string> collection1 = items[iNum].objLines.Where(o => o.IndexOf("usemtl ") >= 0);
        // Counting after the optional prepend keeps this count equal to the number of times the
        // loop below advances subNumber, so subNumber ends at Count − 1 and every subMap slot gets
        // filled.
        items[iNum].mesh.subMeshCount = collection1.Count(); //サブメッシュ作成
        items[iNum].meshRenderer.materials = new Material[collection1.Count()]; //マテリアル作成		
        items[iNum].subMap = new SubMesh[collection1.Count()];

        //objファイルが格納されているフォルダから
        //テクスチャファイルパスを生成
        items[iNum].texFolder = Path.GetDirectoryName(objpath) + "\\textures";

        // The obj lists keep values in file order so that a face's 1-based index minus one selects
        // them; the Map lists get one entry per face corner and are what the mesh receives.
        items[iNum].objVertex = new List<Vector3>(); //objファイルにある頂点情報
        items[iNum].objNormal = new List<Vector3>(); //objファイルにある法線情報
        items[iNum].objUv = new List<Vector2>(); //objファイルにあるUV情報
        items[iNum].vertMap = new List<Vector3>(); //meshに出力する用の頂点情報
        items[iNum].normalMap = new List<Vector3>(); //同上
        items[iNum].uvMap = new List<Vector2>(); //同上
        // Starts at −1 so the first usemtl moves it to 0, and the flush check below skips a
        // submesh that does not yet exist.
        items[iNum].subNumber = -1;
        foreach (string item in items[iNum].objLines) //IEnumerableだとメソッドが使えないのでforeach
        {
            // Tokens are separated by single spaces; lines whose first token matches none of the
            // keywords, such as comments, are ignored.
            string[] objSplit = item.Split(' ');
            if (objSplit[0] == "v") //ファイルの上置が「v」
            {
                // Invariant culture makes "." the decimal separator whatever the system locale is.
                var x = double.Parse(objSplit[1], CultureInfo.InvariantCulture);
                var y = double.Parse(objSplit[2], CultureInfo.InvariantCulture);
                var z = double.Parse(objSplit[3], CultureInfo.InvariantCulture);
                // Rounds to four decimals away from zero, e.g. 1.23456 becomes 1.2346 and −1.23456
                // becomes −1.2346.
                var sxfloat = (float)Math.Round(x, 4, MidpointRounding.AwayFromZero);
                var syfloat = (float)Math.Round(y, 4, MidpointRounding.AwayFromZero);
                var szfloat = (float)Math.Round(z, 4, MidpointRounding.AwayFromZero);
                items[iNum].objVertex.Add(new Vector3(sxfloat, syfloat, szfloat)); //objファイルにある頂点情報を追加
                //配置枠描写のための座標最大・最小値検索
                if (items[iNum].MaxX < sxfloat || items[iNum].objVertex.Count == 1)
                {
                    items[iNum].MaxX = sxfloat;
                }
                if (items[iNum].MaxY < syfloat || items[iNum].objVertex.Count == 1)
                {
                    items[iNum].MaxY = syfloat;
                }
                if (items[iNum].MaxZ < szfloat || items[iNum].objVertex.Count == 1)
                {
                    items[iNum].MaxZ = szfloat;
                }
                if (items[iNum].MinX > sxfloat || items[iNum].objVertex.Count == 1)
                {
                    items[iNum].MinX = sxfloat;
                }
                if (items[iNum].MinY > syfloat || items[iNum].objVertex.Count == 1)
                {
                    items[iNum].MinY = syfloat;
                }
                if (items[iNum].MinZ > szfloat || items[iNum].objVertex.Count == 1)
                {
                    items[iNum].MinZ = szfloat;
                }
            }
            else if (objSplit[0] == "vn") //ファイルの上置が「vn」
            {
                var nx = double.Parse(objSplit[1], CultureInfo.InvariantCulture);
                var ny = double.Parse(objSplit[2], CultureInfo.InvariantCulture);
                var nz = double.Parse(objSplit[3], CultureInfo.InvariantCulture);
                var nxfloat = (float)Math.Round(nx, 4, MidpointRounding.AwayFromZero);
                var nyfloat = (float)Math.Round(ny, 4, MidpointRounding.AwayFromZero);
                var nzfloat = (float)Math.Round(nz, 4, MidpointRounding.AwayFromZero);
                items[iNum].objNormal.Add(new Vector3(nxfloat, nyfloat, nzfloat)); //objファイルにある法線情報を追加
            }
            else if (objSplit[0] == "vt") //ファイルの上置が「vt」
            {
                var uvx = double.Parse(objSplit[1], CultureInfo.InvariantCulture);
                var uvy = double.Parse(objSplit[2], CultureInfo.InvariantCulture);
                var uvxfloat = (float)Math.Round(uvx, 4, MidpointRounding.AwayFromZero);
                var uvyfloat = (float)Math.Round(uvy, 4, MidpointRounding.AwayFromZero);
                items[iNum].objUv.Add(new Vector2(uvxfloat, uvyfloat)); //objファイルにあるUV情報を追加
            }
            else if (objSplit[0] == "usemtl") //ファイルの上置が「usemtl」、サブメッシュの終わり
            {
                // Vertices gathered so far are pushed before the triangles of the finished
                // submesh, since Mesh.SetTriangles checks its indices against the mesh's current
                // vertex count.
                if (items[iNum].vertMap.Count > items[iNum].mesh.vertices.Length) //objファイルで読込んだ頂点の数が大きいとき
                {
                    items[iNum].mesh.SetVertices(items[iNum].vertMap);
                }
                // A submesh that received no faces is left with no triangles.
                if ((items[iNum].subNumber >= 0) && (items[iNum].subMap[items[iNum].subNumber].indices.Count > 0)) //作成したサブメッシュの三角形が１つ以上ある場合、前のサブメッシュに追加
                {
                    items[iNum].mesh.SetTriangles(items[iNum].subMap[items[iNum].subNumber].indices, items[iNum].subNumber);
                }
                items[iNum].subNumber++; //次のサブメッシュへ
                // A fresh SubMesh per usemtl; MtlRead then fills its texture and colours for the
                // same subNumber.
                items[iNum].subMap[items[iNum].subNumber] = new SubMesh();
                items[iNum].subMap[items[iNum].subNumber].indices = new List<int>();
                // Only the first word after usemtl is used as the material name.
                MtlRead(objSplit[1]); //対応するmtlファイルを読込む
            }
            else if (objSplit[0] == "f" && objSplit.Length >= 4) //ファイルの上置が「f」
            {
                List<int> lineIndices = new List<int>(); //多角形判定用リスト
                // No vertices are shared between corners: "f 1/1/1 2/2/1 3/3/1" appends three
                // vertices, three UVs and three normals even if earlier faces used the same
                // indices.
                for (int v = 1; v < objSplit.Length; v++) //四角以上のf行に対応
                {
                    string[] faceSplit = objSplit[v].Split("/"); //頂点情報・UV情報・法線情報でスラッシュで区切られているので
                    // OBJ indices start at 1, hence the −1.
                    int targetVert = int.Parse(faceSplit[0]) - 1;
                    items[iNum].vertMap.Add(items[iNum].objVertex[targetVert]); //objファイルから使う頂点の情報を当てはめて追加
                    lineIndices.Add(items[iNum].vertMap.Count - 1);
                    // A normal is added only when the corner has a third field, so normalMap
                    // matches vertMap in length only if every corner carries a normal.
                    if (faceSplit.Length > 2)
                    {
                        int targetNormal = int.Parse(faceSplit[2]) - 1;
                        items[iNum].normalMap.Add(items[iNum].objNormal[targetNormal]); //objファイルから使う法線の情報を当てはめて追加
                    }
                    // "1/2" takes UV 2, "1//3" has an empty UV field and "1" has none; the last
                    // two get (0,0), so uvMap always gains exactly one entry per corner, as SetUVs
                    // needs.
                    if (faceSplit.Length > 1)
                    {
                        if (faceSplit[1] != string.Empty) //objファイルの読込み対象
                        {
                            int uv = int.Parse(faceSplit[1]) - 1;
                            items[iNum].uvMap.Add(items[iNum].objUv[uv]); //objファイルから使うテクスチャ用UVの情報を当てはめて追加
                        }
                        else if (faceSplit[1] == string.Empty) //マテリアル用のデータを持つ
                        {
                            items[iNum].uvMap.Add(new Vector2(00, 00));
                        }
                    }
                    else if (faceSplit.Length == 1) //objファイルから読込むUV情報がない場合
                    {
                        items[iNum].uvMap.Add(new Vector2(0, 0)); //ダミーのUVを当てはめて追加（UV情報とVertex情報の数はイコールでないといけない）
                    }
                }
                // lineIndices holds this polygon's vertMap indices in file order; MakeTriangle
                // consumes it while cutting.
                MakeTriangle(lineIndices); //三角形の分解
            }
        }
        //Meshにデータ格納
        items[iNum].mesh.SetVertices(items[iNum].vertMap);
        // Normals are set only when the file supplied some; otherwise the mesh keeps none.
        if ((items[iNum].normalMap != null) && (0 < items[iNum].normalMap.Count)) //objファイルで読込んだ法線情報の数が正の数
        {
            items[iNum].mesh.SetNormals(items[iNum].normalMap);
        }
        items[iNum].mesh.SetUVs(0, items[iNum].uvMap);
        // The last submesh has no following usemtl to flush it, so its triangles are set here.
        items[iNum].mesh.SetTriangles(items[iNum].subMap[items[iNum].subNumber].indices, items[iNum].subNumber);
        //Materialにテクスチャの格納
        for (int i = 0; i < (items[iNum].subMap).Length; i++)
        {
            // Shader property IDs come from MeshManager; each material gets the texture MtlRead
            // built for its submesh.
            items[iNum].meshRenderer.materials[i].SetTexture(MeshManager.Instance.TexID, items[iNum].subMap[i].tex);
            items[iNum].meshRenderer.materials[i].SetColor(MeshManager.Instance.ColorID, new Color(1f, 1f, 1f, 1f)); //テクスチャ出力時まっ黒になる対策
        }
        //Meshを小物オブジェクトに当てはめる
        items[iNum].ganmaFlag = true;
        items[iNum].meshFilter.mesh = items[iNum].mesh;
        //小物オブジェクトの親として、プレファブからオブジェクトのクローンを作成
        Instantiate(addParent, Vector3.zero, Quaternion.identity);
        // Found by default clone name and renamed at once, as with the item itself, e.g. "Item2P".
        items[iNum].addParent = GameObject.Find("ItemP(Clone)");
        // After renaming, the parent goes to the bounding-box centre, e.g. MinX −1 and MaxX 3 give
        // x = 1, and the −1 X scale set after parenting mirrors the model left to right.
        items[iNum].addParent.name = $"Item{iNum}P";
        //配置枠の中心に小物頂点の中心（ここではMax値・Min値の中心）を当てはめる
        items[iNum].addParent.transform.position = new Vector3((items[iNum].MaxX + items[iNum].MinX) / 2, (items[iNum].MaxY + items[iNum].MinY) / 2, (items[iNum].MaxZ + items[iNum].MinZ) / 2);
        //小物オブジェクトを親オブジェクトにセット
        items[iNum].addObj.transform.parent = items[iNum].addParent.transform;
        //小物の向き修正
        items[iNum].addParent.transform.localScale = new Vector3(-1, 1, 1);
        //小物オブジェクトの微修正用初期値
        items[iNum].itemAngle = new Vector3(0, 0, 0);
        //メッセージ欄が開いている場合、オブジェクトを生成しない
        if (GameObject.Find("MessagePanel").GetComponent<Image>().enabled)
        {
            // The item is built but stays invisible while a message, for example about a missing
            // MTL or texture, is on screen.
            items[iNum].meshRenderer.enabled = false;
        }
    }

    /// <summary>
    /// MTLファイルの処理
    /// </summary>
    /// <param name="param">参照マテリアル名</param>
    private void MtlRead(string param)
    {
        // The MTL lines are copied to an array on every call, i.e. once per usemtl line.
        string[] mtlArray = items[iNum].mtlLines.ToArray();
        string ifNewMtl = "newmtl ";
        string ifKd = "Kd";
        string ifMapKd = "map_Kd";
        // The 2×2 size matters: four-entry colour arrays fill it exactly, and a texture still 2×2
        // after the block is read shows that no image was loaded, since LoadImage resizes it.
        items[iNum].subMap[items[iNum].subNumber].tex = new Texture2D(2, 2);
        //mtlファイルが作成されていない場合（usemtlのない面も）白描画
        if (mtlArray.Length == 0 || mtlArray[0] == string.Empty || param == string.Empty)
        {
            items[iNum].meshRenderer.materials[items[iNum].subNumber].shader = Shader.Find("Universal Render Pipeline/Simple Lit"); //照明つき
            items[iNum].subMap[items[iNum].subNumber].colors = new Color32[4];
            for (int i = 0; i < 4; i++)
            {
                items[iNum].subMap[items[iNum].subNumber].colors[i] = new Color32(128, 128, 128, 255);
            }
            items[iNum].subMap[items[iNum].subNumber].tex.SetPixels32(items[iNum].subMap[items[iNum].subNumber].colors);
            items[iNum].subMap[items[iNum].subNumber].tex.Apply();
            return;
        }
        foreach (string item in mtlArray) //IEnumerableだとメソッドが使えないのでforeach
        {
            // Matches only an exact "newmtl name" line; if no line matches, the method ends with
            // the 2×2 texture untouched and colors left null.
            if (item == (ifNewMtl + param))
            {
                items[iNum].meshRenderer.materials[items[iNum].subNumber].shader = Shader.Find("Universal Render Pipeline/Unlit"); //照明なし
                // Array.IndexOf returns the first equal line, which is also the one the foreach
                // reached, so a name defined twice uses its first block.
                int j = Array.IndexOf(mtlArray, item);
                j++;
                // Scans the material's block until the next newmtl line or the end of the file.
                while (j < mtlArray.Length && !(mtlArray[j].StartsWith(ifNewMtl))) //newmtlがファイルの最終行なら中身なし
                {
                    string[] values = mtlArray[j].Split(' ');
                    // "Kd r g b" gives the diffuse colour as three numbers in the 0–1 range.
                    if (values[0] == ifKd)
                    {
                        items[iNum].subMap[items[iNum].subNumber].colors = new Color32[4];
                        var r = double.Parse(values[1], CultureInfo.InvariantCulture);
                        var g = double.Parse(values[2], CultureInfo.InvariantCulture);
                        var b = double.Parse(values[3], CultureInfo.InvariantCulture);
                        // Raises each channel to the power 1/2.2: Kd 0.5 becomes about 0.73,
                        // stored in the Color32 as about 186.
                        float rfloat = (float)(Math.Pow(r, 1.0 / 2.2)); //なぜか小数点を丸めるとうまく出力できない
                        float gfloat = (float)(Math.Pow(g, 1.0 / 2.2));
                        float bfloat = (float)(Math.Pow(b, 1.0 / 2.2));
                        // The Kd colour is not final: scanning continues, and a later map_Kd line
                        // in the same block replaces it with the image.
                        for (int i = 0; i < 4; i++)
                        {
                            items[iNum].subMap[items[iNum].subNumber].colors[i] = new Color(rfloat, gfloat, bfloat, 1.0f);
                        }
                        items[iNum].subMap[items[iNum].subNumber].tex.SetPixels32(items[iNum].subMap[items[iNum].subNumber].colors);
                        items[iNum].subMap[items[iNum].subNumber].tex.Apply();
                    }
                    else if (values[0] == ifMapKd)
                    {
                        // Only the file name of the last token is kept and looked up in the
                        // textures folder beside the OBJ, e.g. "map_Kd maps/wood.png" becomes
                        // "<obj folder>\textures\wood.png"; options before the path are ignored.
                        string[] valueSplit = values[values.Length - 1].Split(new char[] { '\\', '/' }); //階層に分かれたテクスチャへのフルパスを区切りで割り当て
                        string fileName = valueSplit[valueSplit.Length - 1]; //テクスチャの名前のみをとる
                        string texPath = items[iNum].texFolder + "\\" + fileName; //textureフォルダから参照したテクスチャへのパスがほしいので、textureフォルダへのパスと結合
                        try
                        {//書式読込み
                            // Only missing folder, missing file and argument errors are caught;
                            // any other exception leaves AddItem.
                            items[iNum].subMap[items[iNum].subNumber].texByte = MeshManager.Instance.TexBinaryRead(texPath); //参照するフォルダがない、もしくはフォルダ内にファイルがない場合、灰色描画
                        }
                        catch (Exception ex) when (ex is DirectoryNotFoundException || ex is FileNotFoundException || ex is ArgumentException)
                        {
                            Debug.Log(ex.Message);
                            if (!GameObject.Find("MessagePanel").GetComponent<Image>().enabled) //テクスチャ読込みの時点でエラーが発生した場合
                            {
                                string mes = $"{texPath}\r\nがありません";
                                Message.Instance.ShowDialogMessage(mes);
                                Message.Instance.OKButtonDisplay();
                            }
                            // A Kd colour read earlier in the block is kept; grey is used only
                            // when none was set.
                            if ((items[iNum].subMap[items[iNum].subNumber].colors == null) || (items[iNum].subMap[items[iNum].subNumber].colors.Length != 4))
                            {
                                items[iNum].subMap[items[iNum].subNumber].colors = new Color32[4];
                                for (int i = 0; i < 4; i++)
                                {
                                    items[iNum].subMap[items[iNum].subNumber].colors[i] = new Color32(128, 128, 128, 255);
                                }
                                items[iNum].subMap[items[iNum].subNumber].tex.SetPixels32(items[iNum].subMap[items[iNum].subNumber].colors);
                                items[iNum].subMap[items[iNum].subNumber].tex.Apply();
                            }
                            return;
                        }
                        // LoadImage replaces size and pixels with the decoded image; returning
                        // here means lines after map_Kd in the block are not read.
                        ImageConversion.LoadImage(items[iNum].subMap[items[iNum].subNumber].tex, items[iNum].subMap[items[iNum].subNumber].texByte);
                        return;
                    }
                    j++;
                    // When the block runs to the end of the file the method returns here, so the
                    // grey fallback below is reached only when a following newmtl line ends the
                    // block.
                    if (j >= mtlArray.Length)
                    {
                        return; //ここで処理中止
                    }
                }
                //Tex情報が白、Kdによる灰色は未適応な現象が発生した場合白描画
                if (items[iNum].subMap[items[iNum].subNumber].tex.width == 2 && items[iNum].subMap[items[iNum].subNumber].tex.height == 2 && items[iNum].subMap[items[iNum].subNumber].colors == null)
                {
                    items[iNum].subMap[items[iNum].subNumber].colors = new Color32[4];
                    for (int i = 0; i < 4; i++)
                    {
                        items[iNum].subMap[items[iNum].subNumber].colors[i] = new Color32(128, 128, 128, 255);
                    }
                    items[iNum].subMap[items[iNum].subNumber].tex.SetPixels32(items[iNum].subMap[items[iNum].subNumber].colors);
                    items[iNum].subMap[items[iNum].subNumber].tex.Apply();
                }
                return;
            }
        }
    }

    /// <summary>
    /// 三角形にできる最大3つの角度から最大角度を判別し、Meshの構成に使う三角形を作成する
    /// </summary>
    /// <param name="lineIndices">多角形判定用の頂点情報リスト</param>
    private void MakeTriangle(List<int> lineIndices)
    {
        // Polygons of four or more corners are cut down one ear at a time until three remain; a
        // triangle goes straight to the final three indices.
        if (lineIndices.Count >= 4) //頂点が4つ以上大丈夫
        {
            // i only tracks Count − 1, so the while loop runs while at least four corners remain.
            int i = lineIndices.Count - 1; //最終頂点位置
            while (i >= 3) //頂点が3つになったら終わり
            {
                // Walks corners from the last to the first, looking for one whose neighbours form
                // a usable ear; indices wrap round the polygon.
                for (int j = lineIndices.Count - 1; j >= 0; j--) //頂点数のリストから1つ取出して
                {
                    int next1 = j - 1; //次は何か
                    int next2 = j - 2;
                    int before1 = j + 1; //前は何か
                    int before2 = j + 2;
                    // Wrapping for five corners: j = 4 gives before1 0 and before2 1; j = 3 gives
                    // before2 0; j = 1 gives next2 4; j = 0 gives next1 4 and next2 3.
                    if (j == lineIndices.Count - 1) //選んだ頂点が最後だったら次と前を補正
                    {
                        before1 = 0;
                        before2 = 1;
                    }
                    else if (j == lineIndices.Count - 2) //選んだ頂点が最後から２番目だったら次を補正
                    {
                        before2 = 0;
                    }
                    else if (j == 1) //選んだ頂点が２番目だったら前を補正
                    {
                        next2 = lineIndices.Count - 1;
                    }
                    else if (j == 0) //選んだ頂点が１番目だったら３番目と１と２を対象に
                    {
                        next1 = lineIndices.Count - 1;
                        next2 = lineIndices.Count - 2;
                    }
                    // angle1, angle2 and angle3 are the interior angles at corners next1, j and
                    // before1; an angle of 179° or more means those corners lie nearly in a line.
                    Vector3 v1 = items[iNum].vertMap[lineIndices[next2]] - items[iNum].vertMap[lineIndices[next1]]; //頂点j-1番目から頂点j-2番目に伸びるベクトル
                    Vector3 v2 = items[iNum].vertMap[lineIndices[j]] - items[iNum].vertMap[lineIndices[next1]]; //頂点j-1番目から頂点j番目に伸びるベクトル
                    Vector3 v3 = items[iNum].vertMap[lineIndices[j]] - items[iNum].vertMap[lineIndices[before1]]; //頂点j+1番目から頂点j番目に伸びるベクトル
                    Vector3 v4 = items[iNum].vertMap[lineIndices[before2]] - items[iNum].vertMap[lineIndices[before1]]; //頂点j+1番目から頂点j+2番目に伸びるベクトル
                    float angle1 = Vector3.Angle(v1, v2); //v1とv2の成す角
                    float angle2 = Vector3.Angle(v2, v3); //v2とv3の成す角
                    float angle3 = Vector3.Angle(v3, v4); //v3とv4の成す角
                    //小さくなるベクトル同士で三角形を作り、次の三角形の１辺を作る。ベクトルが重複する場合を省いて角度を決める
                    if (angle1 < 179 || j == 0) //v1とv2が重なる場合を省く（どの角も179度以上なら最後の角で切る）
                    {
                        // Triangle next2, next1, j keeps the file's corner order. For a flat
                        // square a, b, c, d the first pass at j = 3 emits b, c, d and removes c,
                        // and the final three lines add d, a, b.
                        items[iNum].subMap[items[iNum].subNumber].indices.Add(lineIndices[next2]); //angle1(v1,v2)が最も小さい時
                        items[iNum].subMap[items[iNum].subNumber].indices.Add(lineIndices[next1]);
                        items[iNum].subMap[items[iNum].subNumber].indices.Add(lineIndices[j]);
                        if (angle2 < 179) //v2とv3が重なる場合を省く
                        {
                            if (angle3 < 179) //v3とv4が重なる場合を省く
                            {
                                // The cut-off corner next1 is removed, and i is reset to the new
                                // Count − 1 before the for loop restarts from the last corner.
                                lineIndices.RemoveAt(next1); //angle1(v1,v2)が最も小さいので次の三角形はv1とv3で作るangle2(v2,v3)
                                i = lineIndices.Count - 1; //三角形を作るごとに最終頂点を補正
                                break;
                            }
                            else //v3とv4が重ならない場合（angle3(v3,v4)が成立する場合）, 多重判定を省く（上でv1とv2を判定したので、下v3とv4を判定する必要はない）
                            {
                                // When the angle at before1 is nearly straight, corner j is
                                // removed instead of next1.
                                lineIndices.RemoveAt(j); //angle1(v1,v2)が最も小さいので次の三角形はv1v2をひとまとめにしてv1(v2)とv3v4で作るangle3(v3,v4)
                                i = lineIndices.Count - 1;
                                break;
                            }
                        }
                        else //v2とv3が重なる場合
                        {
                            Vector3 v5 = items[iNum].vertMap[lineIndices[next2]] - items[iNum].vertMap[lineIndices[j]]; //頂点j番目から頂点j-2番目に伸びるベクトル
                            int removed = lineIndices[next1]; //angle1(v1,v2)が最も小さいので次の三角形はv1とv3で作るangle2(v1v2,v3)（番号がずれるので値で消す）
                            // Requiring more than four corners ensures that removing two here
                            // still leaves at least three.
                            if ((lineIndices.Count > 4) && (angle3 > 179) && (Vector3.Angle(v5, v3) < 179)) //4頂点より多く（2つ消しても三角形が残る）、(v3とv4が重なり結果v3*とv4が重ならない場合（angle3が成立する場合）)であり、
                            {
                                items[iNum].subMap[items[iNum].subNumber].indices.Add(lineIndices[next2]); //v2のみを判定しangle2が成立した頂点v3と
                                items[iNum].subMap[items[iNum].subNumber].indices.Add(lineIndices[j]); //v4b(v2)も入れた三角形を描写
                                items[iNum].subMap[items[iNum].subNumber].indices.Add(lineIndices[before1]);
                                lineIndices.RemoveAt(j); //上で描写した三角形を作るには不要な重なった頂点を除去
                            }
                            lineIndices.Remove(removed);
                            i = lineIndices.Count - 1;
                            break;
                        }
                    }
                }
            }
        }
        // The remaining three corners form the last triangle; (2, 0, 1) is the same cyclic order
        // as (0, 1, 2).
        items[iNum].subMap[items[iNum].subNumber].indices.Add(lineIndices[2]); //すでに作った三角形の１辺と残りの１頂点を当てはめる
        items[iNum].subMap[items[iNum].subNumber].indices.Add(lineIndices[0]);
        items[iNum].subMap[items[iNum].subNumber].indices.Add(lineIndices[1]);
    }

    /// <summary>
    /// 保存データから小物を作る
    /// </summary>
    /// <param name="addItem">小物クラス</param>
    /// <param name="h">i++した変数</param>
    public void LoadItems(AdditionalItems addItem, int h)
    {
        // Rebuilds from data already on addItem: addObj, vertMap, uvMap, normalMap and subMap with
        // indices, colors and texByte must be set; no file is read.
        addItem.addObj.tag = "AddItem";
        addItem.mesh = new Mesh();
        addItem.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        addItem.meshFilter = addItem.addObj.GetComponent<MeshFilter>();
        addItem.meshRenderer = addItem.addObj.GetComponent<MeshRenderer>();
        addItem.mesh.subMeshCount = addItem.subMap.Length;
        addItem.meshRenderer.materials = new Material[addItem.subMap.Length];
        // Vertices are set before any SetTriangles so the index check passes.
        addItem.mesh.SetVertices(addItem.vertMap);
        if ((addItem.normalMap != null) && (0 < addItem.normalMap.Count))
        {
            addItem.mesh.SetNormals(addItem.normalMap);
        }
        addItem.mesh.SetUVs(0, addItem.uvMap);
        for (int i = 0; i < addItem.subMap.Length; i++)
        {
            addItem.mesh.SetTriangles(addItem.subMap[i].indices, i);
            // Every submesh gets the Unlit shader here, including ones that MtlRead gave the lit
            // grey material.
            addItem.meshRenderer.materials[i].shader = Shader.Find("Universal Render Pipeline/Unlit"); //照明なし
            // The texture is always recreated; colors fill it first, and texByte, when present,
            // replaces it via LoadImage, so an image wins over a Kd colour as in MtlRead.
            addItem.subMap[i].tex = new Texture2D(2, 2);
            //テクスチャ情報に何もないときにマテリアル情報を見に行く
            if (addItem.subMap[i].colors != null && addItem.subMap[i].colors.Length != 0)
            {
                addItem.subMap[i].tex.SetPixels32(addItem.subMap[i].colors);
                addItem.subMap[i].tex.Apply();
            }
            if (addItem.subMap[i].texByte != null && addItem.subMap[i].texByte.Length != 0)
            {
                ImageConversion.LoadImage(addItem.subMap[i].tex, addItem.subMap[i].texByte);
            }
            addItem.meshRenderer.materials[i].SetTexture(MeshManager.Instance.TexID, addItem.subMap[i].tex);
            // White keeps the texture's colours as they are.
            addItem.meshRenderer.materials[i].SetColor(MeshManager.Instance.ColorID, new Color(1f, 1f, 1f, 1f));
        }
        addItem.meshFilter.mesh = addItem.mesh;
    }
}
