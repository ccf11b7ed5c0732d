/*
 * Drives a settings panel for a 3D viewer: it moves UI sub-panels on and off screen, fills their
 * input fields from the current scene, and writes edited values back to the mesh, the ground, the
 * directional light, the screen resolution and the camera speeds. Start looks up every UI widget
 * by name and must run before any handler below. The handlers are called by the UI and read the
 * toggle array conMenuTog (0 Save, 1 Load, 2 view, 3 object, 4 ground) to decide which panel to
 * show and which object an edit targets. Save and load go through a slot list of twelve Data files
 * whose thumbnails are PNGs in the StreamingAssets Save folder. Angles are kept in objAngle,
 * groAngle and shineAngle and are rebuilt into rotations from there. Bad input raises a dialog
 * through Message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;


public class Config : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than at declaration, so it stays null until this component's Start
    /// has run. Members are reached both directly and through Instance; these are the same object
    /// when only one Config exists.
    /// </summary>
    public static Config Instance { get; private set; }

    public bool viewScene;
    public GameObject canvas, config, saveList;
    GameObject viewSetting, meshSetting, groSetting, objSetting;
    /// <summary>
    /// Panels are hidden by moving them sideways instead of deactivating them. hidden is display
    /// shifted 960 units in x, and hidden2 (1090,20) is display2 (130,20) shifted by the same 960.
    /// </summary>
    public Vector3 shineAngle, objAngle, groAngle, display, hidden, display2, hidden2;
    /// <summary>
    /// conMenuTog holds the five menu toggles by fixed index, and saveListTog holds twelve slot
    /// toggles whose index i matches the file DataI.json and the thumbnail SaveThumbnailI.png.
    /// </summary>
    public Toggle[] conMenuTog, saveListTog;
    /// <summary>
    /// Filled by SaveLoad with full paths of the .json files in the save folder, and read by
    /// SaveList to check whether a slot has data, so SaveLoad must run first.
    /// </summary>
    string[] saveFiles;
    public string directory;
    public RawImage[] saveRawImage;
    public Slider moveSlider, rotateSlider;
    public Toggle ganmaToggle, reverseToggle, groundToggle;
    /// <summary>
    /// Indices 0-2 are X/Y/Z position, 3-5 X/Y/Z angle, and 6-8 X/Y/Z scale. transformText uses the
    /// same order and mirrors the values as labels.
    /// </summary>
    public TMP_InputField[] transformField;
    public TMP_Text[] transformText;
    public TMP_InputField[] screenSizeField;
    public TMP_Text[] screenSizeText;
    public TMP_InputField[] lightField;
    public TMP_Text[] lightText;
    public bool litShader;

    /// <summary>
    /// GameObject.Find only returns active objects, so every name below must exist and be active
    /// when Start runs, or the GetComponent call on a null result throws. For this reason panels
    /// are parked off screen rather than disabled.
    /// </summary>
    private void Start()
    {
        Instance = this;

        viewScene = false;

        canvas = GameObject.Find("Canvas");
        config = GameObject.Find("Config");
        saveList = GameObject.Find("SaveList");
        viewSetting = GameObject.Find("ViewSetting");
        meshSetting = GameObject.Find("MeshSetting");
        groSetting = GameObject.Find("GroSetting");
        objSetting = GameObject.Find("ObjSetting");

        // Light starts at 50 degrees x and 30 degrees y. DirectionalLightPresetData shows these
        // values, and XShine/YShine rebuild the light rotation from them.
        shineAngle = new Vector3(50, 30, 0);
        objAngle = new Vector3(0, 0, 0);
        groAngle = new Vector3(0, 0, 0);
        display = new Vector3(0, 0, 0);
        hidden = new Vector3(960, 0, 0);
        display2 = new Vector3(130, 20, 0);
        hidden2 = new Vector3(1090, 20, 0);

        conMenuTog = new Toggle[5];
        conMenuTog[0] = GameObject.Find("Save").GetComponent<Toggle>();
        conMenuTog[1] = GameObject.Find("Load").GetComponent<Toggle>();
        conMenuTog[2] = GameObject.Find("ビュー").GetComponent<Toggle>();
        conMenuTog[3] = GameObject.Find("オブジェ").GetComponent<Toggle>();
        conMenuTog[4] = GameObject.Find("地面").GetComponent<Toggle>();

        saveListTog = new Toggle[12];
        saveListTog[0] = GameObject.Find("Data0").GetComponent<Toggle>();
        saveListTog[1] = GameObject.Find("Data1").GetComponent<Toggle>();
        saveListTog[2] = GameObject.Find("Data2").GetComponent<Toggle>();
        saveListTog[3] = GameObject.Find("Data3").GetComponent<Toggle>();
        saveListTog[4] = GameObject.Find("Data4").GetComponent<Toggle>();
        saveListTog[5] = GameObject.Find("Data5").GetComponent<Toggle>();
        saveListTog[6] = GameObject.Find("Data6").GetComponent<Toggle>();
        saveListTog[7] = GameObject.Find("Data7").GetComponent<Toggle>();
        saveListTog[8] = GameObject.Find("Data8").GetComponent<Toggle>();
        saveListTog[9] = GameObject.Find("Data9").GetComponent<Toggle>();
        saveListTog[10] = GameObject.Find("Data10").GetComponent<Toggle>();
        saveListTog[11] = GameObject.Find("Data11").GetComponent<Toggle>();

        saveRawImage = new RawImage[12];
        // Each thumbnail is the RawImage found under the slot's own Data object, so
        // saveRawImage[i] always belongs to saveListTog[i].
        saveRawImage[0] = GameObject.Find("Data0").GetComponentInChildren<RawImage>();
        saveRawImage[1] = GameObject.Find("Data1").GetComponentInChildren<RawImage>();
        saveRawImage[2] = GameObject.Find("Data2").GetComponentInChildren<RawImage>();
        saveRawImage[3] = GameObject.Find("Data3").GetComponentInChildren<RawImage>();
        saveRawImage[4] = GameObject.Find("Data4").GetComponentInChildren<RawImage>();
        saveRawImage[5] = GameObject.Find("Data5").GetComponentInChildren<RawImage>();
        saveRawImage[6] = GameObject.Find("Data6").GetComponentInChildren<RawImage>();
        saveRawImage[7] = GameObject.Find("Data7").GetComponentInChildren<RawImage>();
        saveRawImage[8] = GameObject.Find("Data8").GetComponentInChildren<RawImage>();
        saveRawImage[9] = GameObject.Find("Data9").GetComponentInChildren<RawImage>();
        saveRawImage[10] = GameObject.Find("Data10").GetComponentInChildren<RawImage>();
        saveRawImage[11] = GameObject.Find("Data11").GetComponentInChildren<RawImage>();

        moveSlider = GameObject.Find("MoveSpeed").GetComponent<Slider>();
        rotateSlider = GameObject.Find("RotateSpeed").GetComponent<Slider>();
        ganmaToggle = GameObject.Find("Ganma").GetComponent<Toggle>();
        reverseToggle = GameObject.Find("形状反転").GetComponent<Toggle>();
        groundToggle = GameObject.Find("地面表示").GetComponent<Toggle>();

        transformField = new TMP_InputField[9];
        transformField[0] = GameObject.Find("XPosition").GetComponent<TMP_InputField>();
        transformField[1] = GameObject.Find("YPosition").GetComponent<TMP_InputField>();
        transformField[2] = GameObject.Find("ZPosition").GetComponent<TMP_InputField>();
        transformField[3] = GameObject.Find("XAngle").GetComponent<TMP_InputField>();
        transformField[4] = GameObject.Find("YAngle").GetComponent<TMP_InputField>();
        transformField[5] = GameObject.Find("ZAngle").GetComponent<TMP_InputField>();
        transformField[6] = GameObject.Find("XScale").GetComponent<TMP_InputField>();
        transformField[7] = GameObject.Find("YScale").GetComponent<TMP_InputField>();
        transformField[8] = GameObject.Find("ZScale").GetComponent<TMP_InputField>();

        transformText = new TMP_Text[9];
        transformText[0] = GameObject.Find("XPosTX").GetComponent<TMP_Text>();
        transformText[1] = GameObject.Find("YPosTX").GetComponent<TMP_Text>();
        transformText[2] = GameObject.Find("ZPosTX").GetComponent<TMP_Text>();
        transformText[3] = GameObject.Find("XAngTX").GetComponent<TMP_Text>();
        transformText[4] = GameObject.Find("YAngTX").GetComponent<TMP_Text>();
        transformText[5] = GameObject.Find("ZAngTX").GetComponent<TMP_Text>();
        transformText[6] = GameObject.Find("XSclTX").GetComponent<TMP_Text>();
        transformText[7] = GameObject.Find("YSclTX").GetComponent<TMP_Text>();
        transformText[8] = GameObject.Find("ZSclTX").GetComponent<TMP_Text>();

        screenSizeField = new TMP_InputField[2];
        screenSizeField[0] = GameObject.Find("横画面").GetComponent<TMP_InputField>();
        screenSizeField[1] = GameObject.Find("縦画面").GetComponent<TMP_InputField>();

        screenSizeText = new TMP_Text[2];
        screenSizeText[0] = GameObject.Find("yoko").GetComponent<TMP_Text>();
        screenSizeText[1] = GameObject.Find("tate").GetComponent<TMP_Text>();

        lightField = new TMP_InputField[2];
        lightField[0] = GameObject.Find("XShine").GetComponent<TMP_InputField>();
        lightField[1] = GameObject.Find("YShine").GetComponent<TMP_InputField>();

        lightText = new TMP_Text[2];
        lightText[0] = GameObject.Find("XShineTX").GetComponent<TMP_Text>();
        lightText[1] = GameObject.Find("YShineTX").GetComponent<TMP_Text>();

        litShader = false;
    }


    /// <summary>
    /// Shows the slot list while either Save or Load is on, and moves it back to hidden2 when both
    /// are off.
    /// </summary>
    public void SaveLoad()
    {
        if (conMenuTog[0].isOn || conMenuTog[1].isOn)
        {
            saveList.transform.localPosition = display2;

            // The result is kept in saveFiles for SaveList. Only .json files are listed.
            Config.Instance.saveFiles = Directory.GetFiles(Application.dataPath + "\\StreamingAssets\\Save", "*.json");

            // Only files named exactly Data0.json to Data11.json get a thumbnail. For example,
            // Data3.json matches i = 3 and loads SaveThumbnail3.png into slot 3, while Data12.json
            // or data3.json match no slot and are skipped.
            foreach (string spath in Config.Instance.saveFiles)
            {
                string saveFileName = Path.GetFileName(spath);
                for (int i = 0; i < saveListTog.Length; i++)
                {
                    if (saveFileName == String.Format("Data{0}.json", i))
                    {
                        SaveImageApply(i);
                        break;
                    }
                }
            }
        }
        else
        {
            saveList.transform.localPosition = hidden2;
        }
    }




    /// <summary>
    /// On showing the view panel, it refreshes the resolution and light fields, so they reflect the
    /// live values instead of stale text.
    /// </summary>
    public void ViewSetting()
    {
        if (conMenuTog[2].isOn)
        {
            viewSetting.transform.localPosition = display2;
            ScreenSizePresetData();
            DirectionalLightPresetData();
        }
        else
        {
            viewSetting.transform.localPosition = hidden2;
        }
    }

    /// <summary>
    /// Writes the current Screen width and height into both the editable fields and the read-only
    /// labels.
    /// </summary>
    public void ScreenSizePresetData()
    {
        Config.Instance.screenSizeField[0].text = Screen.width.ToString();
        Config.Instance.screenSizeField[1].text = Screen.height.ToString();
        Config.Instance.screenSizeText[0].text = Screen.width.ToString();
        Config.Instance.screenSizeText[1].text = Screen.height.ToString();
        return;
    }

    /// <summary>
    /// Applies the typed width and keeps the current height. The false argument asks for windowed
    /// mode. Text that is not an integer shows a failure dialog and leaves the resolution
    /// unchanged.
    /// </summary>
    public void YokoSize()
    {
        int yokoSize = Screen.width;
        if(int.TryParse(Config.Instance.screenSizeField[0].text, out yokoSize))
        {
            Screen.SetResolution(Int32.Parse(Config.Instance.screenSizeField[0].text), Screen.height, false);
            return;
        }
        string dialogMsg = "画面サイズの取得に失敗しました";
        Message.Instance.ShowDialogMessage(dialogMsg);
        Message.Instance.OKButtonDisplay();
    }

    /// <summary>
    /// Same as YokoSize, but for the height field, keeping the current width.
    /// </summary>
    public void TateSize()
    {
        int tateSize = Screen.height;
        if (int.TryParse(Config.Instance.screenSizeField[1].text, out tateSize))
        {
            Screen.SetResolution(Screen.width, Int32.Parse(Config.Instance.screenSizeField[1].text), false);
            return;
        }
        string dialogMsg = "画面サイズの取得に失敗しました";
        Message.Instance.ShowDialogMessage(dialogMsg);
        Message.Instance.OKButtonDisplay();
    }


    //入力欄の値が数値でない時
    public void NumberError()
    {
        string dialogMsg = "数値の取得に失敗しました";
        Message.Instance.ShowDialogMessage(dialogMsg);
        Message.Instance.OKButtonDisplay();
    }

    /// <summary>
    /// Math.Round on the float uses round-half-to-even, so 30.5 is shown as 30 and 31.5 as 32. The
    /// stored shineAngle itself is not changed.
    /// </summary>
    public void DirectionalLightPresetData()
    {
        Config.Instance.lightField[0].text = Math.Round(Config.Instance.shineAngle.x).ToString();
        Config.Instance.lightField[1].text = Math.Round(Config.Instance.shineAngle.y).ToString();
        Config.Instance.lightText[0].text = Math.Round(Config.Instance.shineAngle.x).ToString();
        Config.Instance.lightText[1].text = Math.Round(Config.Instance.shineAngle.y).ToString();
    }

    /// <summary>
    /// Only whole numbers are accepted, so 12.5 goes to NumberError. The rotation is rebuilt from
    /// the new x and the stored y and z, then x is stored, so the next YShine keeps this value.
    /// </summary>
    public void XShine()
    {
        if (!int.TryParse(Config.Instance.lightField[0].text, out int inf)) { NumberError(); return; }
        CameraView.directionalLight.gameObject.transform.localRotation = Quaternion.Euler(inf, Config.Instance.shineAngle.y, Config.Instance.shineAngle.z);
        Config.Instance.shineAngle.x = inf;
    }

    /// <summary>
    /// Mirror of XShine for the y angle. It keeps the stored x and z.
    /// </summary>
    public void YShine()
    {
        if (!int.TryParse(Config.Instance.lightField[1].text, out int inf)) { NumberError(); return; }
        CameraView.directionalLight.gameObject.transform.localRotation = Quaternion.Euler(Config.Instance.shineAngle.x, inf, Config.Instance.shineAngle.z);
        Config.Instance.shineAngle.y = inf;
    }




    /// <summary>
    /// The object toggle wins if both 3 and 4 are on. The shared meshSetting panel is shown, then
    /// one of objSetting or groSetting is swapped in, and the fields are filled from the matching
    /// parent transform.
    /// </summary>
    public void MeshSetting()
    {
        if (conMenuTog[3].isOn || conMenuTog[4].isOn)
        {
            meshSetting.transform.localPosition = display2;
            if (conMenuTog[3].isOn)
            {
                objSetting.transform.localPosition = display2;
                groSetting.transform.localPosition = hidden2;
                Transform meshTransform = MeshManager.Instance.meshParent.GetComponent<Transform>();
                TransformPresetData(meshTransform);
            }
            else if (conMenuTog[4].isOn)
            {
                objSetting.transform.localPosition = hidden2;
                groSetting.transform.localPosition = display2;
                Transform groTransform = Ground.Instance.groundParent.GetComponent<Transform>();
                TransformPresetData(groTransform);
                // The ground also fills its UV fields from Ground's stored groU and groV.
                Ground.Instance.UVPresetData(Ground.Instance.groU, Ground.Instance.groV);
            }
        }
        else
        {
            meshSetting.transform.localPosition = hidden2;
        }
    }

    /// <summary>
    /// The parameter named transform hides the component's own transform inside this method, so
    /// every use here refers to the mesh or ground passed in. Position is the world position, to
    /// match the Position setters. Scale is localScale.
    /// </summary>
    private void TransformPresetData(Transform transform)
    {
        Config.Instance.transformField[0].text = transform.position.x.ToString();
        Config.Instance.transformField[1].text = transform.position.y.ToString();
        Config.Instance.transformField[2].text = transform.position.z.ToString();
        Config.Instance.transformField[7].text = transform.localScale.y.ToString();
        Config.Instance.transformField[8].text = transform.localScale.z.ToString();

        Config.Instance.transformText[0].text = transform.position.x.ToString();
        Config.Instance.transformText[1].text = transform.position.y.ToString();
        Config.Instance.transformText[2].text = transform.position.z.ToString();
        Config.Instance.transformText[7].text = transform.localScale.y.ToString();
        Config.Instance.transformText[8].text = transform.localScale.z.ToString();

        // Angles come from the stored objAngle or groAngle, not from the rotation, because
        // rotations are always built from these Euler values. Fields 3 to 6 are written only when
        // toggle 3 or 4 is on.
        if (conMenuTog[3].isOn)
        {
            Config.Instance.transformField[3].text = Config.Instance.objAngle.x.ToString();
            Config.Instance.transformField[4].text = Config.Instance.objAngle.y.ToString();
            Config.Instance.transformField[5].text = Config.Instance.objAngle.z.ToString();

            Config.Instance.transformText[3].text = Config.Instance.objAngle.x.ToString();
            Config.Instance.transformText[4].text = Config.Instance.objAngle.y.ToString();
            Config.Instance.transformText[5].text = Config.Instance.objAngle.z.ToString();
            
            // With reverse on, the mesh's x scale is kept negative, so the field shows it negated.
            // A localScale.x of -1.5 appears as 1.5, which XScale negates again on input.
            if(reverseToggle.isOn)
            {
                float reXScale = transform.localScale.x * -1;
                Config.Instance.transformField[6].text = reXScale.ToString();
                Config.Instance.transformText[6].text = reXScale.ToString();
            }
            else
            {
                Config.Instance.transformField[6].text = transform.localScale.x.ToString();
                Config.Instance.transformText[6].text = transform.localScale.x.ToString();
            }
        }
        else if(conMenuTog[4].isOn)
        {
            Config.Instance.transformField[3].text = Config.Instance.groAngle.x.ToString();
            Config.Instance.transformField[4].text = Config.Instance.groAngle.y.ToString();
            Config.Instance.transformField[5].text = Config.Instance.groAngle.z.ToString();
            Config.Instance.transformField[6].text = transform.localScale.x.ToString();

            Config.Instance.transformText[3].text = Config.Instance.groAngle.x.ToString();
            Config.Instance.transformText[4].text = Config.Instance.groAngle.y.ToString();
            Config.Instance.transformText[5].text = Config.Instance.groAngle.z.ToString();
            Config.Instance.transformText[6].text = transform.localScale.x.ToString();
        }
    }

    /// <summary>
    /// Copies the current position, lets TryParse write straight into its x component, and assigns
    /// it back only on success. A failed parse therefore leaves the object where it was.
    /// </summary>
    public void XPosition()
    {
        if(conMenuTog[3].isOn)
        {
            Vector3 inf = MeshManager.Instance.meshParent.transform.position;
            if (!float.TryParse(Config.Instance.transformField[0].text, out inf.x)) { NumberError(); return; }
            MeshManager.Instance.meshParent.transform.position = inf;
        }
        else if(conMenuTog[4].isOn)
        {
            Vector3 inf = Ground.Instance.groundParent.transform.position;
            if (!float.TryParse(Config.Instance.transformField[0].text, out inf.x)) { NumberError(); return; }
            Ground.Instance.groundParent.transform.position = inf;
        }
    }
    
    /// <summary>
    /// Same pattern as XPosition, on the y component.
    /// </summary>
    public void YPosition()
    {
        if (conMenuTog[3].isOn)
        {
            Vector3 inf = MeshManager.Instance.meshParent.transform.position;
            if (!float.TryParse(Config.Instance.transformField[1].text, out inf.y)) { NumberError(); return; }
            MeshManager.Instance.meshParent.transform.position = inf;
        }
        else if (conMenuTog[4].isOn)
        {
            Vector3 inf = Ground.Instance.groundParent.transform.position;
            if (!float.TryParse(Config.Instance.transformField[1].text, out inf.y)) { NumberError(); return; }
            Ground.Instance.groundParent.transform.position = inf;
        }
    }

    /// <summary>
    /// Same pattern as XPosition, on the z component.
    /// </summary>
    public void ZPosition()
    {
        if (conMenuTog[3].isOn)
        {
            Vector3 inf = MeshManager.Instance.meshParent.transform.position;
            if (!float.TryParse(Config.Instance.transformField[2].text, out inf.z)) { NumberError(); return; }
            MeshManager.Instance.meshParent.transform.position = inf;
        }
        else if (conMenuTog[4].isOn)
        {
            Vector3 inf = Ground.Instance.groundParent.transform.position;
            if (!float.TryParse(Config.Instance.transformField[2].text, out inf.z)) { NumberError(); return; }
            Ground.Instance.groundParent.transform.position = inf;
        }
    }

    /// <summary>
    /// Integer degrees only. The new x is combined with the stored y and z of the chosen target,
    /// then stored, which keeps objAngle or groAngle in step with the real rotation.
    /// </summary>
    public void XAngle()
    {
        if (conMenuTog[3].isOn)
        {
            if (!int.TryParse(Config.Instance.transformField[3].text, out int inf)) { NumberError(); return; }
            MeshManager.Instance.meshParent.transform.localRotation = Quaternion.Euler(inf, Config.Instance.objAngle.y, Config.Instance.objAngle.z);
            Config.Instance.objAngle.x = inf;
        }
        else if (conMenuTog[4].isOn)
        {
            if (!int.TryParse(Config.Instance.transformField[3].text, out int inf)) { NumberError(); return; }
            Ground.Instance.groundParent.transform.localRotation = Quaternion.Euler(inf, Config.Instance.groAngle.y, Config.Instance.groAngle.z);
            Config.Instance.groAngle.x = inf;
        }
    }
    
    /// <summary>
    /// Same as XAngle, for the y angle.
    /// </summary>
    public void YAngle()
    {
        if (conMenuTog[3].isOn)
        {
            if (!int.TryParse(Config.Instance.transformField[4].text, out int inf)) { NumberError(); return; }
            MeshManager.Instance.meshParent.transform.localRotation = Quaternion.Euler(Config.Instance.objAngle.x, inf, Config.Instance.objAngle.z);
            Config.Instance.objAngle.y = inf;
        }
        else if (conMenuTog[4].isOn)
        {
            if (!int.TryParse(Config.Instance.transformField[4].text, out int inf)) { NumberError(); return; }
            Ground.Instance.groundParent.transform.localRotation = Quaternion.Euler(Config.Instance.groAngle.x, inf, Config.Instance.groAngle.z);
            Config.Instance.groAngle.y = inf;
        }
    }
    
    /// <summary>
    /// Same as XAngle, for the z angle.
    /// </summary>
    public void ZAngle()
    {
        if (conMenuTog[3].isOn)
        {
            if (!int.TryParse(Config.Instance.transformField[5].text, out int inf)) { NumberError(); return; }
            MeshManager.Instance.meshParent.transform.localRotation = Quaternion.Euler(Config.Instance.objAngle.x, Config.Instance.objAngle.y, inf);
            Config.Instance.objAngle.z = inf;
        }
        else if (conMenuTog[4].isOn)
        {
            if (!int.TryParse(Config.Instance.transformField[5].text, out int inf)) { NumberError(); return; }
            Ground.Instance.groundParent.transform.localRotation = Quaternion.Euler(Config.Instance.groAngle.x, Config.Instance.groAngle.y, inf);
            Config.Instance.groAngle.z = inf;
        }
    }
    
    /// <summary>
    /// For the mesh with reverse on, the typed value is negated before it is applied. Typing 2 sets
    /// localScale.x to -2, which keeps the mirror while the field shows a positive size. The ground
    /// has no reverse handling.
    /// </summary>
    public void XScale()
    {
        if (conMenuTog[3].isOn)
        {
            Vector3 inf = MeshManager.Instance.meshParent.transform.localScale;
            if(reverseToggle.isOn)
            {
                if (!float.TryParse(Config.Instance.transformField[6].text, out inf.x)) { NumberError(); return; }
                inf.x *= -1;
            }
            else if (!reverseToggle.isOn)
            {
                if (!float.TryParse(Config.Instance.transformField[6].text, out inf.x)) { NumberError(); return; }
            }
            MeshManager.Instance.meshParent.transform.localScale = inf;
        }
        else if (conMenuTog[4].isOn)
        {
            Vector3 inf = Ground.Instance.groundParent.transform.localScale;
            if (!float.TryParse(Config.Instance.transformField[6].text, out inf.x)) { NumberError(); return; }
            Ground.Instance.groundParent.transform.localScale = inf;
        }
    }

    /// <summary>
    /// Same copy, parse and assign pattern as XPosition, on the y scale of the chosen target.
    /// </summary>
    public void YScale()
    {
        if (conMenuTog[3].isOn)
        {
            Vector3 inf = MeshManager.Instance.meshParent.transform.localScale;
            if (!float.TryParse(Config.Instance.transformField[7].text, out inf.y)) { NumberError(); return; }
            MeshManager.Instance.meshParent.transform.localScale = inf;
        }
        else if (conMenuTog[4].isOn)
        {
            Vector3 inf = Ground.Instance.groundParent.transform.localScale;
            if (!float.TryParse(Config.Instance.transformField[7].text, out inf.y)) { NumberError(); return; }
            Ground.Instance.groundParent.transform.localScale = inf;
        }
    }

    /// <summary>
    /// Same pattern on the z scale.
    /// </summary>
    public void ZScale()
    {
        if (conMenuTog[3].isOn)
        {
            Vector3 inf = MeshManager.Instance.meshParent.transform.localScale;
            if (!float.TryParse(Config.Instance.transformField[8].text, out inf.z)) { NumberError(); return; }
            MeshManager.Instance.meshParent.transform.localScale = inf;
        }
        else if (conMenuTog[4].isOn)
        {
            Vector3 inf = Ground.Instance.groundParent.transform.localScale;
            if (!float.TryParse(Config.Instance.transformField[8].text, out inf.z)) { NumberError(); return; }
            Ground.Instance.groundParent.transform.localScale = inf;
        }
    }

    /// <summary>
    /// When no OpenScene object is active, it closes the settings screen. It re-enables the mesh,
    /// moves the config panel to hidden, shows the ground only if its toggle is on, and switches
    /// all menu toggles off. Otherwise it hands over to Opening.LoadExit.
    /// </summary>
    public void ConExit()
    {
        if (GameObject.Find("OpenScene") == null)
        {
            MeshManager.Instance.meshRenderer.enabled = true;
            Message.Instance.showMesh = true;
            Config.Instance.config.transform.localPosition = hidden;
            Config.Instance.groundToggle = GameObject.Find("地面表示").GetComponent<Toggle>();
            Ground.Instance.meshRenderer.enabled = groundToggle.isOn;

            for (int count = 0; count < Config.Instance.conMenuTog.Length; count++)
            {
                if (Config.Instance.conMenuTog[count].isOn)
                {
                    Config.Instance.conMenuTog[count].isOn = false;
                }
            }
            // Every object tagged AddItem must have a MeshRenderer, because its renderer is
            // switched back on here.
            if(GameObject.FindGameObjectWithTag("AddItem") != null)
            {
                GameObject[] addPart = GameObject.FindGameObjectsWithTag("AddItem");
                foreach (GameObject obj in addPart)
                {
                    obj.GetComponent<MeshRenderer>().enabled = true;
                }
            }
        }
        else
        {
            Opening.Instance.LoadExit();
        }
    }


    /// <summary>
    /// Acts on the lowest-index slot that is on. In Save mode it always asks for overwrite
    /// confirmation. In Load mode it asks only if the slot's file was listed by SaveLoad, and
    /// otherwise shows a no-data message with an OK button.
    /// </summary>
    public void SaveList()
    {
        for (int i = 0; i < Config.Instance.saveListTog.Length; i++)
        {
            if (Config.Instance.saveListTog[i].isOn)
            {
                if (Config.Instance.conMenuTog[0].isOn)
                {
                    string dialogMsg = String.Format("Data{0}にセーブデータを\r\n上書きしてもいいですか？", i);
                    Message.Instance.ShowDialogMessage(dialogMsg);
                    Message.Instance.YesNoButtonDisplay();
                    return;
                }
                else if (Config.Instance.conMenuTog[1].isOn)
                {
                    // This compares exact path strings against the entries from
                    // Directory.GetFiles. The path must therefore be built from the same base
                    // folder and separator as in SaveLoad, or existing files would not be found.
                    if (Array.IndexOf(Config.Instance.saveFiles, Path.Combine(Application.dataPath + "\\StreamingAssets\\Save", String.Format("Data{0}.json", i))) != -1)
                    {
                        string dialogMsg = String.Format("Data{0}をロードしますが\r\nよろしいですか？", i);
                        Message.Instance.ShowDialogMessage(dialogMsg);
                        Message.Instance.YesNoButtonDisplay();
                    }
                    else
                    {
                        string dialogMsg = "セーブデータがありません";
                        Message.Instance.ShowDialogMessage(dialogMsg);
                        Message.Instance.OKButtonDisplay();
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Copies the shared SaveThumbnail.png over the thumbnail of the first selected slot,
    /// overwriting any earlier one, and refreshes that slot's image. It then calls
    /// SaveManager.SAVE, which runs even when no slot is selected.
    /// </summary>
    public void Saving()
    {
        for (int i = 0; i < Config.Instance.saveListTog.Length; i++)
        {
            if (Config.Instance.saveListTog[i].isOn)
            {
                File.Copy(
                    (Application.dataPath + "\\StreamingAssets\\Save\\SaveThumbnail.png"),
                    (Application.dataPath + String.Format("\\StreamingAssets\\Save\\SaveThumbnail{0}.png", i)),
                    true
                );
                SaveImageApply(i);
                break;
            }
        }
        GameObject.Find("SaveManager").GetComponent<SaveManager>().SAVE();
    }

    /// <summary>
    /// The 2x2 size is only a placeholder, because LoadImage resizes the texture to the PNG's real
    /// dimensions. The old thumbnail is destroyed before it is replaced, so repeated refreshes of a
    /// slot do not pile up textures.
    /// </summary>
    public void SaveImageApply(int i)
    {
        Texture2D tex = new Texture2D(2, 2);
        byte[] ims = MeshManager.Instance.TexBinaryRead(Application.dataPath + String.Format("\\StreamingAssets\\Save\\SaveThumbnail{0}.png", i));
        tex.LoadImage(ims);
        Destroy(Config.Instance.saveRawImage[i].texture); //前に読み込んだサムネイルを破棄
        Config.Instance.saveRawImage[i].texture = tex;
    }


    /// <summary>
    /// Loads through SaveManager and turns the Load toggle off. It then either closes the settings
    /// screen with ConExit or, when OpenScene is active, leaves the opening screen and goes to the
    /// scene view.
    /// </summary>
    public void Loading()
    {
        Message.Instance.showMesh = true;
        GameObject.Find("SaveManager").GetComponent<SaveManager>().LOAD();
        Config.Instance.conMenuTog[1].isOn = false;
        if(GameObject.Find("OpenScene") == null)
        {
            ConExit();
        }
        else
        {
            Opening.Instance.LoadExit();
            Opening.Instance.GoSceneView();
        }
    }




    /// <summary>
    /// Copies the slider value straight into CameraView on each call. No range is enforced here
    /// beyond the slider's own limits.
    /// </summary>
    public void MoveSpeed()
    {
        CameraView.Instance.MoveSpeed = Config.Instance.moveSlider.value;
    }

    public void RotateSpeed()
    {
        CameraView.Instance.RotateSpeed = Config.Instance.rotateSlider.value;
    }

    /// <summary>
    /// Only asks for confirmation. The color change itself is done by GanmaSetting.
    /// </summary>
    public void GanmaTog()
    {
        string dialogMsg = "オブジェクトの色調が一部変更\r\nされますが、よろしいですか？";
        Message.Instance.ShowDialogMessage(dialogMsg);
        Message.Instance.YesNoButtonDisplay();
    }

    /// <summary>
    /// Treats only submeshes whose main texture is exactly 2x2 as solid-color materials. It reads
    /// pixel (0,0), raises each channel to 2.2 when the toggle is off or to 1/2.2 when it is on,
    /// and writes that color to all four pixels. For example, 0.5 becomes about 0.218, and 0.218
    /// becomes about 0.5 again.
    /// </summary>
    public void GanmaSetting()
    {
        for (int i = 0; i < MeshManager.Instance.mesh.subMeshCount; i++)
        {
            // The cast to Texture2D below relies on this check, and the four-entry loops assume
            // the 2x2 size it tests for.
            if (MeshManager.Instance.meshRenderer.materials[i].mainTexture.width == 2 && MeshManager.Instance.meshRenderer.materials[i].mainTexture.height == 2)
            {
                Texture2D targetTexture = (Texture2D)MeshManager.Instance.meshRenderer.materials[i].mainTexture;

                if (!Config.Instance.ganmaToggle.isOn)
                {
                    // γ補正適用
                    float correctedR = Mathf.Pow(targetTexture.GetPixel(0, 0).r, 2.2f);
                    float correctedG = Mathf.Pow(targetTexture.GetPixel(0, 0).g, 2.2f);
                    float correctedB = Mathf.Pow(targetTexture.GetPixel(0, 0).b, 2.2f);
                    for (int k = 0; k < 4; k++)
                    {
                        // Texture2Dへの指定ピクセルに補正後の色を反映
                        MeshManager.Instance.subMap[i].colors[k] = new Color(correctedR, correctedG, correctedB, 1f);
                    }
                }
                else
                {
                    // γ補正適用で戻す
                    float correctedR = Mathf.Pow(targetTexture.GetPixel(0, 0).r, 0.454545455f);
                    float correctedG = Mathf.Pow(targetTexture.GetPixel(0, 0).g, 0.454545455f);
                    float correctedB = Mathf.Pow(targetTexture.GetPixel(0, 0).b, 0.454545455f);
                    for (int k = 0; k < 4; k++)
                    {
                        MeshManager.Instance.subMap[i].colors[k] = new Color(correctedR, correctedG, correctedB, 1f);
                    }
                }

                // Texture2Dに色を適用
                targetTexture.SetPixels32(MeshManager.Instance.subMap[i].colors);
                targetTexture.Apply();
                MeshManager.Instance.meshRenderer.materials[i].SetTexture(MeshManager.Instance.TexID, targetTexture);
            }
        }
    }

    /// <summary>
    /// Flips the sign of the mesh's x scale, so 1.5 becomes -1.5, and a second call restores it.
    /// The y and z scale are unchanged.
    /// </summary>
    public void ReverseSetting()
    {
        Vector3 newScale = MeshManager.Instance.meshParent.transform.localScale;
        newScale.x *= -1;
        MeshManager.Instance.meshParent.transform.localScale = newScale;
    }
}
