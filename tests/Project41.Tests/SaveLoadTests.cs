/*
 * Checks saving to and loading from numbered slots. SaveTo and the Run strings work the Config
 * panel's Save and Load toggles, the slot toggles and the Yes/No confirmation. The tests then read
 * the json files, the thumbnails and the restored camera, light, speeds, model, ground and items.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveLoadTests : Scene
{
    /// <summary>
    /// Slot files are expected here as Data&lt;slot&gt;.json, for example Data3.json for slot 3.
    /// </summary>
    string Save => Path.Combine(dir, "Assets", "StreamingAssets", "Save");

    void SaveTo(int slot) => Run("key X", "set Save isOn true", "call Config SaveLoad", $"set Data{slot} isOn true", "call Config SaveList", "call Message YesButton");

    [Fact]
    public void SavingAsksThenWritesTheSlotAndItsThumbnail()
    {
        Open(Cube());
        // Before Yes only the question is shown. No turns the slot toggle back off and writes no
        // file.
        Run("key X", "set Save isOn true", "call Config SaveLoad", "set Data3 isOn true", "call Config SaveList");
        Assert.Contains("Data3にセーブデータを", MessageText);
        Run("call Message NoButton");
        Assert.False(Get<Toggle>("Data3").isOn);
        Assert.False(File.Exists(Path.Combine(Save, "Data3.json")));

        // Yes writes the slot's json and puts a 1080 × 1080 thumbnail into Data3Image.
        Run("set Data3 isOn true", "call Config SaveList", "call Message YesButton");
        Assert.True(File.Exists(Path.Combine(Save, "Data3.json")));
        Texture thumbnail = Get<RawImage>("Data3Image").texture;
        Assert.Equal(1080, thumbnail.width);
        Assert.Equal(1080, thumbnail.height);
        Assert.False(MessageShown);

        Run("call Config SaveLoad");
        Assert.Equal(new Vector3(130, 20, 0), GameObject.Find("SaveList").transform.localPosition);
    }

    [Fact]
    public void ASavedSlotLoadsBackCameraLightSpeedsModelGroundAndItems()
    {
        Open(Cube());
        AddItem(Cube("item"));
        // The camera, move speed, model position, ground angle and light angle are set here and
        // the camera is recorded before saving to slot 0.
        Run("key UpArrow", "key Alpha3", "set MoveSpeed value 0.5", "call Config MoveSpeed");
        Run("key X", "set オブジェ isOn true", "call Config MeshSetting", "set XPosition text 4", "call Config XPosition", "set オブジェ isOn false");
        Run("set 地面 isOn true", "call Config MeshSetting", "set YAngle text 20", "call Config YAngle", "set 地面 isOn false");
        Run("set ビュー isOn true", "call Config ViewSetting", "set XShine text 10", "call Config XShine", "set ビュー isOn false", "key X");
        Vector3 camera = Camera.main.transform.position;
        Vector3 cameraAngles = Camera.main.transform.localEulerAngles;
        SaveTo(0);

        // After the save, the camera, the speed (0.9) and the light (70) are changed again, so
        // matching the recorded values below shows that the load restored them.
        Run("key X", "key DownArrow", "key Alpha1", "set MoveSpeed value 0.9", "call Config MoveSpeed", "set Save isOn false");
        Run("set ビュー isOn true", "call Config ViewSetting", "set XShine text 70", "call Config XShine", "set ビュー isOn false");
        Run("set Load isOn true", "call Config SaveLoad", "set Data0 isOn true", "call Config SaveList");
        Assert.Contains("Data0をロードしますが", MessageText);
        Run("call Message YesButton");

        Assert.Equal(camera, Camera.main.transform.position);
        Assert.Equal(cameraAngles, Camera.main.transform.localEulerAngles);
        Assert.Equal(10, Config.Instance.shineAngle.x);
        Assert.Equal(Quaternion.Euler(10, 30, 0).ToString(), CameraView.directionalLight.transform.localRotation.ToString());
        Assert.Equal(0.5f, Get<Slider>("MoveSpeed").value, 4);
        // A slider value of 0.5 gives a move speed of 0.0625, the same as when it is set from the
        // opening screen.
        Assert.Equal(0.0625f, CameraView.Instance.MoveSpeed, 4);
        Assert.Equal(4, GameObject.Find("MeshParent").transform.position.x);
        Assert.Equal(20, Config.Instance.groAngle.y);
        string mesh = Run("show MeshObject");
        Assert.Contains("MeshFilter: 24 vertices", mesh);
        Assert.Contains("submesh 1: 18 indices Triangles", mesh);
        Assert.Contains("first pixel (0, 0, 255, 255)", mesh);
        Assert.Contains("MeshFilter: 6 vertices", Run("show Ground"));
        string item = Run("show Item0");
        Assert.Contains("parent Item0P", item);
        Assert.Contains("MeshFilter: 24 vertices", item);
        Assert.Single(GameObject.FindGameObjectsWithTag("AddItem"));
        // After the load, Config is expected at x 960, away from the origin where key X opens it.
        Assert.Equal(new Vector3(960, 0, 0), GameObject.Find("Config").transform.localPosition);
        Assert.True(MeshManager.Instance.meshRenderer.enabled);
    }

    [Fact]
    public void ASaveAfterEveryItemIsDeletedLoadsBackWithoutItems()
    {
        Open(Cube());
        AddItem(Cube("item"));
        SaveTo(0);
        // Destroys the only item and saves over slot 0 again, so the load must bring back the
        // empty item list rather than the first save.
        Run("key X", "key LeftShift W", "call AddItemConfig ItemDestroyButton", "call Message YesButton", "key LeftShift W");
        Assert.Empty(GameObject.FindGameObjectsWithTag("AddItem"));
        SaveTo(0);

        Run("set Save isOn false", "set Load isOn true", "call Config SaveLoad", "set Data0 isOn true", "call Config SaveList", "call Message YesButton");
        Assert.Empty(GameObject.FindGameObjectsWithTag("AddItem"));
        Assert.Contains("MeshFilter: 24 vertices", Run("show MeshObject"));
    }

    [Fact]
    public void TheOpeningScreenLoadsASlotAndEntersTheScene()
    {
        Open(Cube());
        SaveTo(1);
        // The slot 1 file written above is what the opening screen's LoadData then reads.
        Player.LoadScene();

        Run("call Opening LoadData");
        Assert.Equal(Vector3.zero, GameObject.Find("Config").transform.localPosition);
        Assert.True(Get<Toggle>("Load").isOn);
        Run("call Opening LoadExit");
        Assert.Equal(new Vector3(960, 0, 0), GameObject.Find("Config").transform.localPosition);

        Run("call Opening LoadData", "set Data1 isOn true", "call Config SaveList");
        Assert.Contains("Data1をロードしますが", MessageText);
        Run("call Message YesButton");
        Assert.Contains("no such object: OpenScene", Run("show OpenScene"));
        Assert.Contains("MeshFilter: 24 vertices", Run("show MeshObject"));
        Assert.True(Message.Instance.showMesh);
    }

    [Fact]
    public void AnEmptySlotSaysThereIsNoSave()
    {
        // No model is opened; the load starts from the opening screen.
        Run("call Opening LoadData", "set Data5 isOn true", "call Config SaveList");
        Assert.Equal("セーブデータがありません", MessageText);
        Run("call Message OKButton");
        Assert.False(MessageShown);
    }

    [Fact]
    public void ModelsAndItemsOfMoreThan65535CornersKeepAllTheirVerticesThroughASaveAndLoad()
    {
        // Each of the 22000 faces gets its own three vertices, 66000 in all, which is above the
        // 65535 that 16-bit indices allow. The stub Mesh drops such a vertex list unless the index
        // format is UInt32 first, so these counts show that the format is also set when loading.
        string big = Model("big", "v 0 0 0\nv 1 0 0\nv 1 1 0\nusemtl Red\n" + string.Concat(Enumerable.Repeat("f 1 2 3\n", 22000)), "newmtl Red\nKd 1 0 0\n");
        Open(big);
        AddItem(big);
        Assert.Contains("MeshFilter: 66000 vertices", Run("show MeshObject"));
        Assert.Contains("MeshFilter: 66000 vertices", Run("show Item0"));

        SaveTo(0);
        Run("set Save isOn false", "set Data0 isOn false", "set Load isOn true", "call Config SaveLoad", "set Data0 isOn true", "call Config SaveList", "call Message YesButton");
        Assert.Contains("MeshFilter: 66000 vertices", Run("show MeshObject"));
        Assert.Contains("MeshFilter: 66000 vertices", Run("show Item0"));
    }
}
