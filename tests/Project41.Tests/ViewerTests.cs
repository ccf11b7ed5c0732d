/*
 * Tests the viewer keys after a cube is loaded. It covers camera moves and turns, the light
 * switch, display modes and shading on the model and an added item, and the refusals while the
 * item window is open. It also covers the P screenshot and opening and closing the settings screen
 * with X. Keys are sent as "key" commands with any modifier listed before the key.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ViewerTests : Scene
{
    /// <summary>
    /// Unity's Vector3 == compares approximately, which absorbs float rounding in camera moves.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"expected {expected}, got {actual}");

    [Fact]
    public void KeysMoveAndTurnTheCameraAndSwitchTheLight()
    {
        Open(Cube());
        Transform cam = Camera.main.transform;
        // 0.7^4 = 0.2401. The three moves below end step along x and step below 3.5 in y, with z
        // at 0.
        float step = 0.7f * 0.7f * 0.7f * 0.7f;

        Run("key UpArrow", "key LeftControl RightArrow", "key LeftShift DownArrow");
        AssertNear(new Vector3(step, 3.5f - step, 0), cam.position);
        Run("key Alpha3", "key Keypad8");
        AssertNear(new Vector3(30, 30, 0), cam.localEulerAngles);
        Run("key H");
        // H clears the pitch and keeps the 30° yaw.
        AssertNear(new Vector3(0, 30, 0), cam.localEulerAngles);
        Run("key LeftAlt LeftArrow");
        // The roll of 0.49 is 0.7 × 0.7.
        Assert.Equal(0.49f, cam.localEulerAngles.z, 3);

        Run("key X", "set MoveSpeed value 0.5", "call Config MoveSpeed", "set RotateSpeed value 0.5", "call Config RotateSpeed", "key X");
        Run("key H", "key UpArrow", "key RightArrow");
        // At speed 0.5 a move is 0.5^4 = 0.0625, just as step is 0.7^4, and a turn is 0.5^2 =
        // 0.25, just as the roll was 0.7^2. Facing 30°, the move splits into x = 0.0625 × 0.5 and
        // z = 0.0625 × cos 30°.
        AssertNear(new Vector3(step + 0.0625f * 0.5f, 3.5f - step, 0.0625f * 0.8660254f), cam.position);
        Assert.Equal(30.25f, cam.localEulerAngles.y, 3);

        Run("key L");
        Assert.False(CameraView.directionalLight.enabled);
        Run("key L");
        Assert.True(CameraView.directionalLight.enabled);
    }

    [Fact]
    public void DisplayModeAndShadingApplyToTheModelAndEveryItem()
    {
        Open(Cube());
        AddItem(Cube("item"));

        Run("key B");
        // Only the Blue submesh (index 1) is checked for lines, and submesh 0 for points and
        // triangles. Each holds 18 indices, on the model and on Item0 alike.
        Assert.Contains("submesh 1: 18 indices Lines", Run("show MeshObject"));
        Assert.Contains("submesh 1: 18 indices Lines", Run("show Item0"));
        Run("key V");
        Assert.Contains("submesh 0: 18 indices Points", Run("show MeshObject"));
        Assert.Contains("submesh 0: 18 indices Points", Run("show Item0"));
        Run("key N");
        Assert.Contains("submesh 0: 18 indices Triangles", Run("show MeshObject"));
        Assert.Contains("submesh 0: 18 indices Triangles", Run("show Item0"));

        // D and F switch between Simple Lit and Unlit on the model and the item together.
        Run("key D");
        Assert.Contains("shader Universal Render Pipeline/Simple Lit", Run("show MeshObject"));
        Assert.DoesNotContain("Unlit", Run("show Item0"));
        Run("key F");
        Assert.DoesNotContain("Simple Lit", Run("show MeshObject"));
        Assert.Contains("shader Universal Render Pipeline/Unlit", Run("show Item0"));
    }

    [Fact]
    public void WhileTheItemWindowIsOpenDisplayModesAndTheSettingsScreenAreRefused()
    {
        Open(Cube());
        // Shift+W opens the item window, which blocks the modes below.
        Run("key LeftShift W");

        foreach (string key in new[] { "B", "V", "N" })
        {
            Run("key " + key);
            Assert.StartsWith("編集中のためポリゴン表示モード", MessageText);
            // Each refused key leaves the first submesh as triangles.
            Assert.Equal(MeshTopology.Triangles, MeshManager.Instance.mesh.GetTopology(0));
            Run("call Message OKButton");
        }

        Run("key X");
        Assert.StartsWith("追加データの編集中のため", MessageText);
        // (960, 0, 0) is where the settings screen sits while closed.
        Assert.Equal(new Vector3(960, 0, 0), GameObject.Find("Config").transform.localPosition);
    }

    [Fact]
    public void PWritesAScreenshotAndSaysSo()
    {
        Open(Cube());
        Run("key P");

        // The screenshot lands in the test's own copy of StreamingAssets.
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "StreamingAssets", "ScreenShot.png")));
        Assert.StartsWith("スクリーンショット画像", MessageText);
        // The model stays hidden while the message is up and reappears after OK.
        Assert.False(MeshManager.Instance.meshRenderer.enabled);
        Run("call Message OKButton");
        Assert.False(MessageShown);
        Assert.True(MeshManager.Instance.meshRenderer.enabled);
    }

    [Fact]
    public void XOpensTheSettingsScreenWithASquareThumbnailAndClosesIt()
    {
        Open(Cube());
        AddItem(Cube("item"));

        Run("key X");
        Assert.Equal(Vector3.zero, GameObject.Find("Config").transform.localPosition);
        // The 2×2 size is only a starting size, because LoadImage resizes the texture to the PNG's
        // dimensions.
        Texture2D thumbnail = new Texture2D(2, 2);
        thumbnail.LoadImage(File.ReadAllBytes(Path.Combine(Application.dataPath, "StreamingAssets", "Save", "SaveThumbnail.png")));
        // The thumbnail is square at 1080, matching the 1080 screen height.
        Assert.Equal(1080, thumbnail.width);
        Assert.Equal(1080, thumbnail.height);
        Assert.False(MeshManager.Instance.meshRenderer.enabled);
        Assert.False(Ground.Instance.meshRenderer.enabled);
        Assert.False(Get<MeshRenderer>("Item0").enabled);

        Run("key X");
        Assert.Equal(new Vector3(960, 0, 0), GameObject.Find("Config").transform.localPosition);
        Assert.True(MeshManager.Instance.meshRenderer.enabled);
        Assert.True(Get<MeshRenderer>("Item0").enabled);

        // Leaving through ConExit closes the screen as a second X does, and sets showMesh.
        Run("key X", "call Config ConExit");
        Assert.Equal(new Vector3(960, 0, 0), GameObject.Find("Config").transform.localPosition);
        Assert.True(Message.Instance.showMesh);
    }
}
