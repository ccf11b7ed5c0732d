/*
 * Tests the settings screen that key X opens. Each test loads a model, switches a tab toggle and
 * calls the Config method that shows that panel. It then types values into named input fields with
 * "set … text" commands and calls the matching handler. Valid input must change the scene object,
 * Screen or stored setting. Invalid input must raise an error message and leave the previous value
 * in place. The message is then dismissed through Message OKButton before the next step.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : Scene
{
    /// <summary>
    /// Reads a TMP_InputField by its scene object name.
    /// </summary>
    static string Text(string name) => Get<TMP_InputField>(name).text;

    [Fact]
    public void ViewSettingsShowAndSetTheScreenSizeAndTheLight()
    {
        Open(Cube());
        Run("key X", "set ビュー isOn true", "call Config ViewSetting");
        // The panel counts as shown when it has moved to local position (130, 20, 0).
        Assert.Equal(new Vector3(130, 20, 0), GameObject.Find("ViewSetting").transform.localPosition);
        Assert.Equal("1920", Text("横画面"));
        // Height is read from a plain TMP_Text, while width comes from an input field.
        Assert.Equal("1080", Get<TMP_Text>("tate").text);
        Assert.Equal("50", Text("XShine"));
        Assert.Equal("30", Text("YShine"));

        Run("set 横画面 text 1280", "call Config YokoSize", "set 縦画面 text 720", "call Config TateSize");
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
        // Non-numeric height text raises the error and leaves Screen.height at 720.
        Run("set 縦画面 text abc", "call Config TateSize");
        Assert.Equal("画面サイズの取得に失敗しました", MessageText);
        Assert.Equal(720, Screen.height);
        Run("call Message OKButton");

        Run("set XShine text 20", "call Config XShine", "set YShine text 60", "call Config YShine");
        // Both rotations are compared as rounded strings, so tiny float differences in the
        // quaternion don't fail the test.
        Assert.Equal(Quaternion.Euler(20, 60, 0).ToString(), CameraView.directionalLight.transform.localRotation.ToString());
        Run("set XShine text abc", "call Config XShine");
        Assert.Equal("数値の取得に失敗しました", MessageText);
        // The failed input keeps the 20 set by the earlier successful call.
        Assert.Equal(20, Config.Instance.shineAngle.x);
    }

    [Fact]
    public void ModelSettingsShowMoveTurnScaleAndMirrorTheModel()
    {
        Open(Cube());
        Run("key X", "set オブジェ isOn true", "call Config MeshSetting");
        Assert.Equal(new Vector3(130, 20, 0), GameObject.Find("ObjSetting").transform.localPosition);
        Assert.Equal("1", Text("XScale"));
        Assert.Equal("0", Text("XAngle"));

        Run("set YPosition text 3", "call Config YPosition", "set XAngle text 15", "call Config XAngle", "set XScale text 2", "call Config XScale", "set ZScale text 4", "call Config ZScale");
        Transform parent = GameObject.Find("MeshParent").transform;
        Assert.Equal(3, parent.position.y);
        // Euler angles are read back from a rotation, so this comparison uses 3 decimal places.
        Assert.Equal(15, parent.localEulerAngles.x, 3);
        // The entered scale (2, 1, 4) shows up as (-2, 1, 4): x is mirrored by default.
        Assert.Equal(new Vector3(-2, 1, 4), parent.localScale);

        Run("call Config ReverseSetting");
        // ReverseSetting flips the mirror, so x goes from -2 back to 2.
        Assert.Equal(2, parent.localScale.x);

        // A fractional angle is refused with the numeric error, and so is empty position text
        // below. Neither the angle nor the position moves.
        Run("set XAngle text 12.5", "call Config XAngle");
        Assert.Equal("数値の取得に失敗しました", MessageText);
        Run("call Message OKButton", "set YPosition text", "call Config YPosition");
        Assert.True(MessageShown);
        Assert.Equal(15, parent.localEulerAngles.x, 3);
        Assert.Equal(3, parent.position.y);
    }

    [Fact]
    public void ModelGammaAppliesOnYesAndPutsTheToggleBackOnNo()
    {
        // One triangle whose only material is a 0.5 grey diffuse.
        Open(Model("grey", "v 0 0 0\nv 1 0 0\nv 1 1 0\nusemtl G\nf 1 2 3\n", "newmtl G\nKd 0.5 0.5 0.5\n"));
        Run("key X", "set オブジェ isOn true", "call Config MeshSetting");
        // With the gamma toggle on, 0.5 grey reads as 186. With it off, it reads as 127, from 0.5
        // × 255 = 127.5.
        Assert.Contains("first pixel (186, 186, 186, 255)", Run("show MeshObject"));

        // Turning gamma off asks for confirmation. NoButton puts the toggle back on and leaves the
        // pixels unchanged.
        Run("set Ganma isOn false", "call Config GanmaTog", "call Message NoButton");
        Assert.True(Get<Toggle>("Ganma").isOn);
        Assert.Contains("first pixel (186, 186, 186, 255)", Run("show MeshObject"));

        Run("set Ganma isOn false", "call Config GanmaTog", "call Message YesButton");
        Assert.Contains("first pixel (127, 127, 127, 255)", Run("show MeshObject"));
        Assert.False(MessageShown);
    }

    [Fact]
    public void GroundSettingsMoveTheGroundSetItsTilingPatternAndDisplay()
    {
        Open(Cube());
        // The ground panel is opened through the same MeshSetting call, but with the ground tab
        // toggled.
        Run("key X", "set 地面 isOn true", "call Config MeshSetting");
        Assert.Equal(new Vector3(130, 20, 0), GameObject.Find("GroSetting").transform.localPosition);
        Assert.Equal("1", Text("UScale"));

        // With the ground tab active, the shared position and angle handlers move GroundParent and
        // leave MeshParent alone.
        Run("set XPosition text 2", "call Config XPosition", "set YAngle text 90", "call Config YAngle");
        Assert.Equal(2, GameObject.Find("GroundParent").transform.position.x);
        Assert.Equal(90, GameObject.Find("GroundParent").transform.localEulerAngles.y, 3);
        Assert.NotEqual(2, GameObject.Find("MeshParent").transform.position.x);

        Run("set UScale text 3", "call Ground UScale", "set VScale text 2", "call Ground VScale");
        // U = 3 and V = 2 scale the ground's UV corners, so entries become (3, 2), (3, 0) and (0,
        // 2).
        Assert.Equal(new Vector2(3, 2).ToString(), Ground.Instance.uvMap[0].ToString());
        Assert.Equal(new Vector2(3, 0).ToString(), Ground.Instance.uvMap[1].ToString());
        Assert.Equal(new Vector2(0, 2).ToString(), Ground.Instance.uvMap[5].ToString());
        Run("set VScale text x", "call Ground VScale");
        Assert.Equal("UV値の取得に失敗しました", MessageText);
        // Invalid V text keeps the earlier 2.
        Assert.Equal(2, Ground.Instance.groV);
        Run("call Message OKButton");

        // Dropdown value 2 picks the Grass texture, and the dropdown then snaps back to 0. Value 7
        // points at User.png in StreamingAssets. Paths use backslashes.
        Run("set 柄 value 2", "call Ground PatternAndColor");
        Assert.Equal("Grass", Get<TMP_Text>("Pattern").text);
        Assert.EndsWith(@"\Grass.png", Ground.Instance.texPath);
        Assert.Equal(0, Get<TMP_Dropdown>("柄").value);
        Run("set 柄 value 7", "call Ground PatternAndColor");
        Assert.EndsWith(@"StreamingAssets\User.png", Ground.Instance.texPath);

        // Clearing the display toggle and leaving the screen hides only the ground; the model
        // stays visible.
        Run("set 地面表示 isOn false", "call Config ConExit");
        Assert.False(Ground.Instance.meshRenderer.enabled);
        Assert.True(MeshManager.Instance.meshRenderer.enabled);
    }
}
