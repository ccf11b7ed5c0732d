/*
 * Checks the opening screen. Opening the Cube model is expected to build the model's submeshes,
 * the ground and the camera height and to remove OpenScene. A missing .mtl gives grey textures,
 * and the option panel's sliders and Default button set the camera speeds.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OpeningTests : Scene
{
    [Fact]
    public void OpeningAModelMakesItsSubmeshesTheGroundAndTheCameraAndLeavesTheOpeningScreen()
    {
        Open(Cube());

        string mesh = Run("show MeshObject");
        Assert.Contains("MeshFilter: 24 vertices", mesh);
        Assert.Contains("submesh 0: 18 indices Triangles", mesh);
        Assert.Contains("submesh 1: 18 indices Triangles", mesh);
        Assert.Contains("first pixel (255, 0, 0, 255)", mesh);
        Assert.Contains("first pixel (0, 0, 255, 255)", mesh);
        Assert.Contains("parent MeshParent", mesh);
        Assert.Equal(Vector3.zero, GameObject.Find("MeshParent").transform.position);
        Assert.Contains("MeshFilter: 6 vertices", Run("show Ground"));
        Assert.Equal(0, Ground.Instance.vertMap[0].y);
        Assert.Contains("no such object: OpenScene", Run("show OpenScene"));
        Assert.Equal(MeshManager.Instance.MaxY + 1.5f, Camera.main.transform.position.y);
        Run("key X");
        Assert.Equal(Vector3.zero, GameObject.Find("Config").transform.localPosition);
    }

    [Fact]
    public void AModelWithoutItsMtlGivesAMessageAndComesOutGrey()
    {
        Open(Model("bare", CubeObj, null));

        Assert.True(MessageShown);
        Assert.Contains("bare.mtlファイルがありません", MessageText);
        // Every submesh's material is checked, so each texture must read grey 128 at its corner.
        foreach (Material material in MeshManager.Instance.meshRenderer.materials)
        {
            Assert.Equal(new Color32(128, 128, 128, 255).ToString(), ((Color32)((Texture2D)material.mainTexture).GetPixel(0, 0)).ToString());
        }
    }

    [Fact]
    public void OptionsMoveThePanelAndSetTheCameraSpeeds()
    {
        Run("call Opening Option");
        Assert.Equal(new Vector3(960, 0, 0), GameObject.Find("OpenScene").transform.localPosition);
        Run("call Opening OptionExit");
        Assert.Equal(Vector3.zero, GameObject.Find("OpenScene").transform.localPosition);

        Run("set OpMoveSpeed value 0.5", "call Opening OpMoveSpeed", "set OpRotateSpeed value 0.4", "call Opening OpRotateSpeed");
        // The rotate speeds match the square of the slider value: 0.4² = 0.16 here and, after
        // Default, 0.7² = 0.49.
        Assert.Equal(0.0625f, CameraView.Instance.MoveSpeed, 4);
        Assert.Equal(0.16f, CameraView.Instance.RotateSpeed, 4);

        // OpGroDisplay is turned off first, so the later True check shows that Default turns it
        // back on.
        Run("set OpGroDisplay isOn false", "call Opening Default");
        Assert.Equal(0.7f, Get<Slider>("OpMoveSpeed").value);
        Assert.Equal(0.7f * 0.7f, CameraView.Instance.RotateSpeed, 4);
        Assert.True(Get<Toggle>("OpGroDisplay").isOn);
    }
}
