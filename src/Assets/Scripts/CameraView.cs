/*
 * Drives the main camera from the keyboard while the mesh view is active, and also toggles the
 * light and mesh display modes, saves screenshots and opens the main configuration screen after
 * saving a square thumbnail. Start caches the camera, the light and the AdditionalItems component
 * and publishes the component through Instance. Each frame, Update reads keys only while
 * Message.Instance.showMesh is true and the pointer is not over UI. Opening the configuration sets
 * showMesh to false, which stops that key handling until it is set back elsewhere. Screen captures
 * run as coroutines that wait for the end of the frame so that the captured image is the finished
 * render.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraView : MonoBehaviour
{
    /// <summary>
    /// Both statics are assigned in Start and shared by every instance, so they stay null until the
    /// first Start has run.
    /// </summary>
    public static Camera cam;
    public static Light directionalLight;
    public float moveBar;
    public float rotateBar;

    private AdditionalItems addItem;
    /// <summary>
    /// Reading returns the fourth power of moveBar, so a bar of 0.5 gives 0.0625 units per frame.
    /// The setter stores the raw value, so setting 2 makes the next read return 16.
    /// </summary>
    public float MoveSpeed
    {
        get => Mathf.Pow(moveBar, 4f);
        set => moveBar = value;
    }
    /// <summary>
    /// Squares rotateBar, so a bar of 3 gives 9 degrees per frame. As with MoveSpeed, the value you
    /// set is not the value you read back.
    /// </summary>
    public float RotateSpeed
    {
        get => Mathf.Pow(rotateBar, 2f);
        set => rotateBar = value;
    }
    public static CameraView Instance {get; private set;}
    
    void Start()
    {
        cam = Camera.main;
        // The scene must contain objects named "Directional Light" and "AddItems" with these
        // components, or Start throws on the null result.
        directionalLight = GameObject.Find("Directional Light").GetComponent<Light>();

        // Instance stays null until this Start runs, so other scripts must not read it earlier.
        Instance = this;
        addItem = GameObject.Find("AddItems").GetComponent<AdditionalItems>();
    }

    void Update()
    {
        //製作者用
        if (Message.Instance.showMesh &&
            !EventSystem.current.IsPointerOverGameObject()) //UIが上にマウスカーソルが重なっていたらfalse
        {
            // Movement is applied per frame and is not scaled by Time.deltaTime, so the distance
            // covered per second depends on the frame rate.
            MoveAndRotate();

            AddItemConfig.Instance.ShowItemConfig();

            #region カメラ制御
            //ライトの表示・非表示
            if (Input.GetKeyDown(KeyCode.L))
                directionalLight.enabled = !directionalLight.enabled;

            //カメラを水平に
            if (Input.GetKeyDown(KeyCode.H))
            {
                // Keeps only the yaw and zeroes pitch and roll, which levels the view without
                // turning it away from its heading.
                float y = cam.transform.localEulerAngles.y;
                cam.transform.localEulerAngles = new Vector3(0, y, 0);
            }
            #endregion

            //スクリーンショット
            if (Input.GetKeyDown(KeyCode.P))
                StartCoroutine("ScreenShot");

            #region モデル表示方法制御(ワイヤーフレーム・カラー・ライト)
            //表示方法
            if (Input.GetKeyDown(KeyCode.B)) //ワイヤーフレーム
            {
                MeshManager.Instance.WireFrame();
            }
            if (Input.GetKeyDown(KeyCode.V)) //頂点表示
            {
                MeshManager.Instance.Vertex();
            }
            if (Input.GetKeyDown(KeyCode.N)) //フェイスのみ
                MeshManager.Instance.Face();

            if (Input.GetKeyDown(KeyCode.D)) //Litシェーダをあてる
                MeshManager.Instance.LightShader();

            if (Input.GetKeyDown(KeyCode.F)) //完全未使用状態に戻す
            {
                MeshManager.Instance.UnlitShader();
            }
            #endregion

            //追加データを開く
            if (Input.GetKey(KeyCode.RightControl) && Input.GetKeyDown(KeyCode.A) ||
                Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.A)) //押し続けでダイアログを開き直さない
            {
                // && binds tighter than ||, so either Control key held together with a fresh press
                // of A opens the file once.
                addItem.OpenItemFile();
            }
        }

        //メイン設定へ移行
        if (MeshManager.Instance.meshObj.transform.parent == MeshManager.Instance.meshParent.transform)
        {
            // Runs every frame regardless of showMesh, once the mesh object sits under meshParent.
            // On the frame that destroys OpenScene, ConfigScene is skipped, so an X press on that
            // frame is ignored.
            if (GameObject.Find("OpenScene") != null)
                Destroy(GameObject.Find("OpenScene"));
            else
                ConfigScene();
        }
    }

    /// <summary>
    /// X acts as a toggle. When the mesh renderer is visible it opens the configuration through
    /// OpenConfig, and OpenConfig disables that renderer, so the next press calls ConExit instead.
    /// If the item panel is at its display position, a dialog refuses the request.
    /// </summary>
    public void ConfigScene()
    {
        if (Input.GetKeyDown(KeyCode.X))
        {
            if (AddItemConfig.Instance.itemConfig.transform.localPosition !=
                AddItemConfig.Instance.display)
            {
                if (MeshManager.Instance.meshRenderer.enabled)
                {
                    // Set before the coroutine starts so that camera input is already blocked on
                    // the following frame.
                    Message.Instance.showMesh = false;
                    // The coroutine is started by its string name, so renaming OpenConfig also
                    // requires changing this string.
                    StartCoroutine("OpenConfig");
                }
                else
                    Config.Instance.ConExit();
            }
            else
            {
                string mes = "追加データの編集中のためメインの\r\n" +
                             "設定画面を開くことは出来ません";
                Message.Instance.ShowDialogMessage(mes);
                Message.Instance.OKButtonDisplay();
            }
        }
    }

    IEnumerator OpenConfig()
    {
        // Capturing has to wait until rendering has finished, otherwise the texture would not hold
        // the completed frame.
        yield return new WaitForEndOfFrame();

        #region サムネイルにするキャプチャのトリミング処理
        Texture2D capturedTexture = ScreenCapture.CaptureScreenshotAsTexture();

        // センターを中心にクリッピングする
        Texture2D centerClippedTexture = GetCenterClippedTexture(capturedTexture);
        // The StreamingAssets\Save folder must already exist, otherwise WriteAllBytes throws. Each
        // run overwrites the previous thumbnail.
        string file = Application.dataPath + @"\StreamingAssets\Save\SaveThumbnail.png";
        var bytes = centerClippedTexture.EncodeToPNG();
        File.WriteAllBytes(file, bytes);

        Destroy(capturedTexture);
        // When the capture is already square, GetCenterClippedTexture returns the same object, and
        // this check keeps it from being destroyed twice.
        if (centerClippedTexture != capturedTexture) { Destroy(centerClippedTexture); } //正方形でない時に切り抜いたテクスチャも破棄
        #endregion

        // The mesh is hidden only after the capture, so that it appears in the thumbnail.
        MeshManager.Instance.meshRenderer.enabled = false;
        Message.Instance.showMesh = false;

        Config.Instance.config.transform.localPosition = Config.Instance.display;
        Ground.Instance.meshRenderer.enabled = false;
        // Every object tagged AddItem must have a MeshRenderer, or GetComponent returns null and
        // the loop throws.
        if (GameObject.FindGameObjectWithTag("AddItem") != null)
        {
            GameObject[] item = GameObject.FindGameObjectsWithTag("AddItem");

            foreach (GameObject i in item)
                i.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    IEnumerator ScreenShot()
    {
        yield return new WaitForEndOfFrame();
        // Always writes to the same path, so each screenshot replaces the previous one.
        ScreenCapture.CaptureScreenshot(Application.dataPath + @"\StreamingAssets\ScreenShot.png");
        string mes = "スクリーンショット画像\r\n" +
                     "を取得しました";
        Message.Instance.ShowDialogMessage(mes);
        Message.Instance.OKButtonDisplay();
    }

    //カメラの初期位置
    public void DefaultPoint()
    {
        // Centers the camera over the mesh bounds, 1.5 units above the top. For example, MinX -2,
        // MaxX 4, MaxY 3, MinZ 0 and MaxZ 6 place it at (1, 4.5, 3).
        cam.transform.position = new Vector3((MeshManager.Instance.MinX + MeshManager.Instance.MaxX) / 2f,
                                              MeshManager.Instance.MaxY + 1.5f,
                                              (MeshManager.Instance.MinZ + MeshManager.Instance.MaxZ) / 2f);
        // A zero rotation looks along world +Z.
        cam.transform.localEulerAngles = new Vector3(0, 0, 0);
    }

    //視野操作メソッド
    void MoveAndRotate()
    {
        //右
        if (Input.GetKey(KeyCode.RightControl) && Input.GetKey(KeyCode.RightArrow) ||
            Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightArrow))
        {
            // For each arrow, the modifiers are checked in the order Control, Shift, Alt, then
            // none, so only one action per arrow runs each frame, but different arrows combine.
            // Translate and Rotate act in the camera's local space.
            cam.transform.Translate(MoveSpeed, 0, 0);
        }
        else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.RightArrow) ||
                 Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.RightArrow))
            cam.transform.Translate(0, -MoveSpeed, MoveSpeed);

        else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.RightArrow) ||
                   Input.GetKey(KeyCode.RightAlt) && Input.GetKey(KeyCode.RightArrow))
            cam.transform.Rotate(0, 0, -RotateSpeed);

        else if (Input.GetKey(KeyCode.RightArrow))
            cam.transform.Rotate(0, RotateSpeed, 0);


        //左
        if (Input.GetKey(KeyCode.RightControl) && Input.GetKey(KeyCode.LeftArrow) ||
            Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftArrow))
        {
            cam.transform.Translate(-MoveSpeed, 0, 0);
        }
        else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftArrow) ||
                 Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.LeftArrow))
            cam.transform.Translate(0, MoveSpeed, -MoveSpeed);


        else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftArrow) ||
                   Input.GetKey(KeyCode.RightAlt) && Input.GetKey(KeyCode.LeftArrow))
            cam.transform.Rotate(0, 0, RotateSpeed);

        else if (Input.GetKey(KeyCode.LeftArrow))
            cam.transform.Rotate(0, -RotateSpeed, 0);


        //上
        if (Input.GetKey(KeyCode.RightControl) && Input.GetKey(KeyCode.UpArrow) ||
            Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.UpArrow))
        {
            cam.transform.Translate(0, MoveSpeed, 0);
        }
        else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.UpArrow) ||
                 Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.UpArrow))
        {
            cam.transform.Translate(0, MoveSpeed, MoveSpeed);
        }
        else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.UpArrow) ||
                   Input.GetKey(KeyCode.RightAlt) && Input.GetKey(KeyCode.UpArrow))
            cam.transform.Rotate(-RotateSpeed, 0, 0);

        else if (Input.GetKey(KeyCode.UpArrow))
            cam.transform.Translate(0, 0, MoveSpeed);


        //下
        if (Input.GetKey(KeyCode.RightControl) && Input.GetKey(KeyCode.DownArrow) ||
                   Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.DownArrow))
        {
            cam.transform.Translate(0, -MoveSpeed, 0);
        }
        else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.DownArrow) ||
                 Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.DownArrow))
        {
            cam.transform.Translate(0, -MoveSpeed, -MoveSpeed);
        }
        else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.DownArrow) ||
                   Input.GetKey(KeyCode.RightAlt) && Input.GetKey(KeyCode.DownArrow))
            cam.transform.Rotate(RotateSpeed, 0, 0);

        else if (Input.GetKey(KeyCode.DownArrow))
            cam.transform.Translate(0, 0, -MoveSpeed);


        //カメラの角度変更
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
            cam.transform.Rotate(0, -45, 0);

        // Number keys use GetKeyDown, so each press turns the camera once. Keys 1 to 4 change the
        // yaw and 6 to 9 change the pitch, where negative pitch values tilt the view upward. Key 5
        // is not bound.
        if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
            cam.transform.Rotate(0, -30, 0);

        if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
            cam.transform.Rotate(0, 30, 0);

        if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
            cam.transform.Rotate(0, 45, 0);

        //カメラの仰角変更
        if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
            cam.transform.Rotate(-45, 0, 0);

        if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
            cam.transform.Rotate(-30, 0, 0);

        if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
            cam.transform.Rotate(30, 0, 0);

        if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
            cam.transform.Rotate(45, 0, 0);
    }

    /// <summary>
    /// Crops the centered square. For example, 1920x1080 gives sidePixels 420 and keeps x from 420
    /// to 1499. With an odd difference such as 1921 wide, integer division leaves one extra column
    /// on the right. A square input is returned unchanged rather than copied.
    /// </summary>
    private Texture2D GetCenterClippedTexture(Texture2D texture)
    {
        int width = texture.width;
        int height = texture.height;

        if (width == height) //元画像が正方形ならトリミングなし
        {
            return texture;
        }

        if (width > height) // 横長
        {
            //トリミングして正方形だけを切り抜く処理
            int sidePixels = (width - height) / 2;
            Color[] pixels = texture.GetPixels(sidePixels, 0, height, height);
            // The new texture's size matches the block that GetPixels read, so SetPixels receives
            // exactly width times height colors.
            Texture2D clippedTexture = new Texture2D(height, height);

            clippedTexture.SetPixels(pixels);
            // Apply uploads the pixels to the GPU. EncodeToPNG in the caller reads the CPU copy.
            clippedTexture.Apply();

            return clippedTexture;
        }
        else // 縦長
        {
            //トリミングして正方形だけを切り抜く処理
            int sidePixels = (height - width) / 2;
            Color[] pixels = texture.GetPixels(0, sidePixels, width, width);
            Texture2D clippedTexture = new Texture2D(width, width);

            clippedTexture.SetPixels(pixels);
            clippedTexture.Apply();

            return clippedTexture;
        }
    }
}
