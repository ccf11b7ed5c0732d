/*
 * Builds a flat floor quad just beneath the model bounds that MeshManager reports, then textures
 * and tints it. The user can recolour it through a Windows Forms colour dialog, choose a pattern
 * image from a dropdown, and rescale its UVs from two input fields. State is shared through the
 * static Instance, which Start sets. So Start must run before GroundCreate, and GroundCreate must
 * run before UScale or VScale, because those two rewrite fixed slots of uvMap that GroundCreate
 * fills.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Ground : MonoBehaviour
{
    //メッシュ
    public Mesh mesh;
    //床オブジェクト
    public GameObject ground;
    /// <summary>
    /// Moved to the mesh parent's position in GroundCreate, then made the parent of the floor
    /// object.
    /// </summary>
    public GameObject groundParent;
    //床のオブジェクトのメッシュに与える座標
    public List<Vector3> vertMap;
    public List<Vector2> uvMap;

    /// <summary>
    /// Last U scale parsed by UScale; starts at 1 in Start.
    /// </summary>
    public float groU;
    public float groV;
    /// <summary>
    /// Two triangles over six separate vertices, one index per vertex in order.
    /// </summary>
    int[] index;
    //テクスチャ
    public Texture2D tex;
    //Texの保存先
    public string texPath;
    //床オブジェクトのMeshRenderer
    public MeshRenderer meshRenderer;
    //[柄]で使用
    public Color groColor;
    //静的インスタンス
    public static Ground Instance { get; private set; }
    //メッシュフィルターによるメッシュの生成
    MeshFilter meshFilter;
    //[柄]で作った床に与えるクラスカラー
    public System.Drawing.Color clr;
    /// <summary>
    /// Dropdown whose value picks colour (0) or a pattern image (1 to 7) in PatternAndColor.
    /// </summary>
    public TMP_Dropdown groPattern;
    public TMP_Text patternTX;
    //柄UseMap
    public TMP_InputField[] groUVField;
    //柄UseMap表示
    public TMP_Text[] groUVTX;

    /*Start()*/
    void Start()
    {
        //静的インタンスの生成
        Instance = this;
        //メッシュインスタンス生成
        mesh = new Mesh();
        //床オブジェクトインスタンス生成
        ground = GameObject.Find("Ground");
        // Both objects are looked up by name, so the scene must contain them or later calls fail.
        groundParent = GameObject.Find("GroundParent");
        //床の頂点インスタンス生成
        vertMap = new List<Vector3>();
        //柄UseMap値初期化
        groU = 1f;
        groV = 1f;
        //床のUVマップ生成
        uvMap = new List<Vector2>();
        //インデックス生成
        index = new int[] { 0, 1, 2, 3, 4, 5, };

        //Unity用のテクスチャ生成
        tex = new Texture2D(2, 2);
        //テクスチャを保存するアドレス
        texPath = Application.dataPath + @"\StreamingAssets\共有フォルダ\Color.png";
        //灰色
        groColor = Color.gray;
        //カラーDialogの色初期化
        clr = System.Drawing.Color.White;
        //柄Drop登録
        groPattern = GameObject.Find("柄").GetComponent<TMP_Dropdown>();
        //柄Text登録
        patternTX = GameObject.Find("Pattern").GetComponent<TMP_Text>();
        // Slot 0 holds the U field and slot 1 the V field; UScale and VScale read them by these
        // slots.
        groUVField = new TMP_InputField[2];
        //UScale登録
        groUVField[0] = GameObject.Find("UScale").GetComponent<TMP_InputField>();
        //VScaleを登録
        groUVField[1] = GameObject.Find("VScale").GetComponent<TMP_InputField>();
        groUVTX = new TMP_Text[2];
        //USclTXを登録
        groUVTX[0] = GameObject.Find("USclTX").GetComponent<TMP_Text>();
        //VSclTXを登録
        groUVTX[1] = GameObject.Find("VSclTX").GetComponent<TMP_Text>();
    }

    /*GroundCreate()*/
    public void GroundCreate(Color color, string path, float u, float v)
    {
        //Inspector上から床オブジェクトのMeshFilterコンポ取得
        meshFilter = Instance.ground.GetComponent<MeshFilter>();
        //Inspector上から床オブジェクトのMeshRendererコンポ取得
        meshRenderer = Instance.ground.GetComponent<MeshRenderer>();
        //x軸MAX値 + 5
        var maxX = MeshManager.Instance.MaxX+5f;
        //y軸MIN値
        var minY = MeshManager.Instance.MinY;
        //z軸MAX値 + 5
        var maxZ = MeshManager.Instance.MaxZ+5f;
        //x軸MIN値 - 5
        var minX = MeshManager.Instance.MinX-5f;
        //z軸MIN値 - 5
        var minZ = MeshManager.Instance.MinZ-5f;

        //座標生成
        Instance.vertMap.Add(new Vector3(maxX, minY, maxZ)); 
        // Vertices 0 to 2 and 3 to 5 form two triangles covering the rectangle at height MinY,
        // padded 5 units on each side. For example, MinX -10 and MaxX 10 give x from -15 to 15.
        // The lists are appended to rather than cleared.
        Instance.vertMap.Add(new Vector3(maxX, minY, minZ)); 
        Instance.vertMap.Add(new Vector3(minX, minY, maxZ)); 
        Instance.vertMap.Add(new Vector3(maxX, minY, minZ)); 
        Instance.vertMap.Add(new Vector3(minX, minY, minZ)); 
        Instance.vertMap.Add(new Vector3(minX, minY, maxZ));


        // Each UV follows its vertex: maxX maps to u, maxZ maps to v, and the minimum corner maps
        // to (0,0). UScale and VScale rewrite these slots by position.
        Instance.uvMap.Add(new Vector2(u, v));
        Instance.uvMap.Add(new Vector2(u, 0f));
        Instance.uvMap.Add(new Vector2(0f, v));
        Instance.uvMap.Add(new Vector2(u, 0f));
        Instance.uvMap.Add(new Vector2(0f, 0f));
        Instance.uvMap.Add(new Vector2(0f, v));
        //床メッシュに頂点座標を与える
        Instance.mesh.SetVertices(Instance.vertMap);
        //インデックス適用
        Instance.mesh.SetTriangles(Instance.index,0);
        //Uvの設定
        Instance.mesh.SetUVs(0, Instance.uvMap);
        //シェーダー適応
        meshRenderer.material.shader = Shader.Find("Universal Render Pipeline/Unlit");
        //指定するパスからバイナリーデータを読み込む
        var data = MeshManager.Instance.TexBinaryRead(path);
        //指定したバイナリデータをテクスチャに上書き
        Instance.tex.LoadImage(data);
        //Int値でInspector上の"Texture2D_2D"を検索
        meshRenderer.material.SetTexture(MeshManager.Instance.TexID, Instance.tex);
        //Int値でInspector上の"Color"を検索
        meshRenderer.material.SetColor(MeshManager.Instance.ColorID, color);
        //上記の情報をメッシュに与える
        meshFilter.mesh = Instance.mesh;
        //床オブジェクトに親オブジェクトをセット
        Instance.groundParent.transform.position = MeshManager.Instance.meshParent.transform.position;
        // The parent is positioned first, so the floor follows the model's parent placement.
        Instance.ground.transform.parent = Instance.groundParent.transform;
    }


    /*PatternAndColor()*/
    //Pick,Select,OKによる柄指定操作のスクリプト
    public void PatternAndColor()
    {
        // Value 0 opens the colour dialog. The texture loaded on OK comes from texPath, so the
        // colour tints whichever pattern an earlier selection stored.
        if (Instance.groPattern.value == 0)
        {
            /*[カラー]が選ばれた時*/
            System.Windows.Forms.ColorDialog dia = new System.Windows.Forms.ColorDialog();

            //色初期化
            dia.CustomColors = new int[] { 0x202020,
                                          0x404040,
                                          0x606060,
                                          0xa0a0a0,
                                          0xe0e0e0,
                                          0x8080a0,
                                          0x80a080,
                                          0x80a0a0,
                                          0x404060,
                                          0x406040,
                                          0x806080,
                                          0xa0c0c0,
                                          0xa0a0c0,
                                          0xa0c0a0,
                                          0xc0a0a0,
                                          0xe0c0c0 };
            // The dialog opens on the last accepted colour, white at first.
            dia.Color = Instance.clr;

            // ShowDialog blocks until the user closes the dialog.
            if (dia.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //色を代入
                Instance.clr = dia.Color;
                dia.Dispose();
                //テクスチャ色替え
                float r = Instance.clr.R / 255f;
                float g = Instance.clr.G / 255f;
                float b = Instance.clr.B / 255f;
                Instance.groColor = new Color(r, g, b, 1);
                Instance.meshRenderer.material.SetColor(MeshManager.Instance.ColorID, Instance.groColor);
                //指定するパスからのバイナリデータを読み込む
                var dataRead = MeshManager.Instance.TexBinaryRead(Instance.texPath);
                //指定したバイナリデータをテクスチャに上書き
                Instance.tex.LoadImage(dataRead);
                //マテリアルにテクスチャを登録
                Instance.meshRenderer.material.SetTexture(MeshManager.Instance.TexID, Instance.tex);

                return;
            }
            // On cancel, the pattern label is cleared and the path returns to the plain colour
            // image, without touching the material.
            dia.Dispose();
            Instance.patternTX.text = "";
            Instance.texPath = Application.dataPath + @"\StreamingAssets\共有フォルダ\Color.png";
            return;
        }

        // Values 1 to 7 only store a label and an image path, then set the dropdown back to 0.
        // Nothing is applied to the material until a colour is accepted. Any other value does
        // nothing.
        if (Instance.groPattern.value == 1)
        {
            Instance.patternTX.text = "Color";
            Instance.texPath = Application.dataPath + @"\StreamingAssets\共有フォルダ\Color.png";
            Instance.groPattern.value = 0;
            return;
        }
        if (Instance.groPattern.value == 2)
        {
            Instance.patternTX.text = "Grass";
            //GRASSパス
            Instance.texPath = Application.dataPath + @"\StreamingAssets\共有フォルダ\Grass.png";
            Instance.groPattern.value = 0;
            return;
        }
        if (Instance.groPattern.value == 3)
        {
            Instance.patternTX.text = "Sand";
            Instance.texPath = Application.dataPath + @"\StreamingAssets\共有フォルダ\Sand.png";
            Instance.groPattern.value = 0;
            return;
        }
        if (Instance.groPattern.value == 4)
        {
            Instance.patternTX.text = "Rock";
            Instance.texPath = Application.dataPath + @"\StreamingAssets\共有フォルダ\Rock.png";
            Instance.groPattern.value = 0;
            return;
        }
        if (Instance.groPattern.value == 5)
        {
            Instance.patternTX.text = "Check";
            Instance.texPath = Application.dataPath + @"\StreamingAssets\共有フォルダ\Check.png";
            Instance.groPattern.value = 0;
            return;
        }
        if (Instance.groPattern.value == 6)
        {
            Instance.patternTX.text = "Renga";
            Instance.texPath = Application.dataPath + @"\StreamingAssets\共有フォルダ\Renga.png";
            Instance.groPattern.value = 0;
            return;
        }
        if (Instance.groPattern.value == 7)
        {
            Instance.patternTX.text = "User";
            // Unlike the other patterns, the user image lives directly under StreamingAssets.
            Instance.texPath = Application.dataPath + @"\StreamingAssets\User.png";
            Instance.groPattern.value = 0;
            return;
        }
    }

    /*UVPresetData()*/
    public void UVPresetData(float u, float v)
    {
        //Uの値
        Instance.groUVField[0].text = u.ToString();
        //Vの値
        Instance.groUVField[1].text = v.ToString();

        // The labels show the same numbers as the fields.
        Instance.groUVTX[0].text = u.ToString();
        Instance.groUVTX[1].text = v.ToString();
    }

    /*UScale*/
    public void UScale()
    {
        // Reads the current uvMap[0], so the V value set by VScale is kept. Slots 0 to 5 must
        // exist, which GroundCreate guarantees.
        Vector2 vec2 = Instance.uvMap[0];
        // The parsed value lands in the local copy only. On failure, the mesh and groU stay
        // unchanged.
        if (float.TryParse(Instance.groUVField[0].text, out vec2.x))
        {
            // Parse cannot throw here, since TryParse just accepted the same text.
            Instance.groU = float.Parse(Instance.groUVField[0].text);
            vec2.x = Instance.groU;
            // With U=2 and V=3, slot 0 becomes (2,3) and slots 1 and 3, the maxX/minZ corners,
            // become (2,0).
            Instance.uvMap[0] = vec2;
            vec2.y = 0;
            Instance.uvMap[1] = vec2;
            Instance.uvMap[3] = vec2;
            Instance.mesh.SetUVs(0, Instance.uvMap);
            return;
        }
        // Parse failure is reported through the Message dialog along with its OK button.
        string text = "UV値の取得に失敗しました";
        Message.Instance.ShowDialogMessage(text);
        Message.Instance.OKButtonDisplay();
    }

    /*VScale*/
    public void VScale()
    {
        // Mirrors UScale for V, starting from slot 0 so the current U is kept.
        Vector2 vec2 = Instance.uvMap[0];
        if (float.TryParse(Instance.groUVField[1].text, out vec2.y))
        {
            Instance.groV = float.Parse(Instance.groUVField[1].text);
            vec2.y = Instance.groV;
            // With U=2 and V=4, slot 0 becomes (2,4) and slots 2 and 5, the minX/maxZ corners,
            // become (0,4).
            Instance.uvMap[0] = vec2;
            vec2.x = 0;
            Instance.uvMap[2] = vec2;
            Instance.uvMap[5] = vec2;
            Instance.mesh.SetUVs(0, Instance.uvMap);
            return;
        }
        string text = "UV値の取得に失敗しました";
        Message.Instance.ShowDialogMessage(text);
        Message.Instance.OKButtonDisplay();

    }
}
