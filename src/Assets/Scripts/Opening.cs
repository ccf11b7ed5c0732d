/*
 * Runs the opening screen. Start caches scene objects and controls by name and gives the open-file
 * button focus. OpenFile asks for an .obj file through a Windows Forms dialog, builds the mesh,
 * copies the opening sliders and ground toggle into CameraView and Config, creates the ground,
 * then calls GoSceneView. GoSceneView destroys the opening screen and clears Instance. LoadData
 * and LoadExit slide the config and save-list panels and the side buttons in and out, while Option
 * and OptionExit move the opening screen itself.
 */
using System.Windows.Forms;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Opening : MonoBehaviour
{
    public static Opening Instance { get; private set; }
    /// <summary>
    /// Assigned once in Start through GameObject.Find, so these objects must be active at that
    /// moment.
    /// </summary>
    GameObject openFile;
    GameObject save;
    GameObject load;
    GameObject view;
    GameObject obj;
    GameObject ground;
    public string FilePath { get; private set; }
    public GameObject OpenScene { get; private set; }
    public Slider OpMoveSlider { get; private set; }
    public Slider OpRotateSlider { get; private set; }
    public Toggle OpGroundToggle { get; private set; }

    public void Start()
    {
        Instance = this;
        OpenScene = GameObject.Find("OpenScene");
        openFile = GameObject.Find("OpenFile");
        save = GameObject.Find("Save");
        load = GameObject.Find("Load");
        view = GameObject.Find("ビュー");
        obj = GameObject.Find("オブジェ");
        ground = GameObject.Find("地面");
        OpMoveSlider = GameObject.Find("OpMoveSpeed").GetComponent<Slider>();
        OpRotateSlider = GameObject.Find("OpRotateSpeed").GetComponent<Slider>();
        OpGroundToggle = GameObject.Find("OpGroDisplay").GetComponent<Toggle>();

        // シーンに移動してすぐにオープンファイルをシーンの起点オブジェクトに設定
        EventSystem.current.SetSelectedGameObject(openFile);
    }

    public void OpenFile()
    {
        OpenFileDialog dialog = new OpenFileDialog();
        // Filter strings take the form "label|pattern".
        dialog.Filter = "OBJファイル|*.obj";
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            Opening.Instance.FilePath = dialog.FileName;
            // Config.directory receives the folder that holds the chosen file.
            Config.Instance.directory = System.IO.Path.GetDirectoryName(Opening.Instance.FilePath);
            MeshManager.Instance.MeshCreate(Opening.Instance.FilePath);
            CameraView.Instance.DefaultPoint();
            CameraView.Instance.MoveSpeed = Instance.OpMoveSlider.value;
            CameraView.Instance.RotateSpeed = Instance.OpRotateSlider.value;
            // Copying the values keeps the config panel's sliders and ground toggle in step with
            // the opening screen's choices.
            Config.Instance.moveSlider.value = Instance.OpMoveSlider.value;
            Config.Instance.rotateSlider.value = Instance.OpRotateSlider.value;
            Config.Instance.groundToggle.isOn = Instance.OpGroundToggle.isOn;
            Ground.Instance.GroundCreate(Ground.Instance.groColor, Ground.Instance.texPath, Ground.Instance.groU, Ground.Instance.groV);
            // The ground stays hidden if a dialog panel is showing, matching what
            // ShowDialogMessage does, or if the ground toggle is off.
            if (GameObject.Find("MessagePanel").GetComponent<Image>().enabled || Config.Instance.groundToggle.isOn == false)
            {
                Ground.Instance.meshRenderer.enabled = false;
            }

            GoSceneView();
        }
    }
    // シーンを開始して、showMeshをtrueにする
    public void GoSceneView()
    {
        // Destroy takes effect at the end of the frame, so GameObject.Find("OpenScene") in Message
        // still finds the screen during the current frame.
        Destroy(Opening.Instance.OpenScene);
        Opening.Instance = null;
        Message.Instance.showMesh = true;
    }

    public void LoadData()
    {
        // Opens the config panel with the load menu toggle on, then lays out the save list. The
        // five buttons move 300 units left, from x = -220 to x = -520.
        Config.Instance.config.transform.localPosition = Config.Instance.display;
        Config.Instance.saveList.transform.localPosition = Config.Instance.display2;
        Config.Instance.conMenuTog[1].isOn = true;
        Config.Instance.SaveLoad();
        Opening.Instance.save.transform.localPosition = new Vector3(-520, 185, 0);
        Opening.Instance.load.transform.localPosition = new Vector3(-520, 115, 0);
        Opening.Instance.view.transform.localPosition = new Vector3(-520, 45, 0);
        Opening.Instance.obj.transform.localPosition = new Vector3(-520, -25, 0);
        Opening.Instance.ground.transform.localPosition = new Vector3(-520, -95, 0);
    }

    public void LoadExit()
    {
        // Mirrors LoadData, so these positions must stay equal to the ones LoadData moves away
        // from.
        Config.Instance.config.transform.localPosition = Config.Instance.hidden;
        Config.Instance.saveList.transform.localPosition = Config.Instance.hidden2;
        Config.Instance.conMenuTog[1].isOn = false;
        Opening.Instance.save.transform.localPosition = new Vector3(-220, 185, 0);
        Opening.Instance.load.transform.localPosition = new Vector3(-220, 115, 0);
        Opening.Instance.view.transform.localPosition = new Vector3(-220, 45, 0);
        Opening.Instance.obj.transform.localPosition = new Vector3(-220, -25, 0);
        Opening.Instance.ground.transform.localPosition = new Vector3(-220, -95, 0);
    }

    public void Option()
    {
        // Moves the whole opening screen to Config's hidden position. OptionExit puts it back at
        // the display position.
        Opening.Instance.OpenScene.transform.localPosition = Config.Instance.hidden;
    }

    public void OpMoveSpeed()
    {
        CameraView.Instance.MoveSpeed = Instance.OpMoveSlider.value;
    }

    public void OpRotateSpeed()
    {
        CameraView.Instance.RotateSpeed = Instance.OpRotateSlider.value;
    }

    public void OptionExit()
    {
        Opening.Instance.OpenScene.transform.localPosition = Config.Instance.display;
    }

    public void Default()
    {
        // Both speeds reset to 0.7 and take effect at once. The ground toggle is only read later,
        // in OpenFile.
        Opening.Instance.OpMoveSlider.value = 0.7f;
        CameraView.Instance.MoveSpeed = Instance.OpMoveSlider.value;
        Opening.Instance.OpRotateSlider.value = 0.7f;
        CameraView.Instance.RotateSpeed = Instance.OpRotateSlider.value;
        Opening.Instance.OpGroundToggle.isOn = true;
    }
}
