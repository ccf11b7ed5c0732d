/*
 * Runs each test against a freshly loaded scene whose Application.dataPath points at a private
 * temporary copy of the Assets folder found next to the test binaries. The scene singletons and
 * Application.dataPath are process-wide, so parallel test runs are switched off for the whole
 * assembly. Tests write model files into the same temporary directory, load them with Open or
 * AddItem, and drive the scene by sending command strings through Run. Dispose deletes the
 * directory afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: a fresh scene from the player, on a temporary copy of StreamingAssets as Application.dataPath.
public abstract class Scene : IDisposable
{
    /// <summary>
    /// The GUID's "N" format gives 32 hex digits without hyphens. xUnit builds a new class instance
    /// for each test, so every test gets its own folder.
    /// </summary>
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "p41-" + Guid.NewGuid().ToString("N"));

    protected Scene()
    {
        string assets = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets");
        foreach (string file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
        {
            // Cutting the source root plus its separator keeps the relative part, so for example
            // Assets/StreamingAssets/a.png is copied to dir/Assets/StreamingAssets/a.png.
            string copy = Path.Combine(dir, "Assets", file.Substring(assets.Length + 1));
            // File.Copy does not create missing folders, so each target folder is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // This is set before the scene loads, so anything resolved against dataPath while loading
        // lands in the copy.
        Application.dataPath = Path.Combine(dir, "Assets");
        Player.LoadScene();
    }

    /// <summary>
    /// The delete is recursive, so generated models, screenshots and thumbnails all go with the
    /// folder.
    /// </summary>
    public void Dispose() => Directory.Delete(dir, true);

    protected static string Run(params string[] commands)
    {
        string output = "";
        // Commands run one after another, and their returned texts are joined in the same order.
        foreach (string command in commands) { output += Player.Command(command); }
        return output;
    }

    /// <summary>
    /// GameObject.Find only sees active objects; a missing name leaves null and throws on
    /// GetComponent.
    /// </summary>
    protected static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// The panel's Image enabled flag serves as the test's signal that a message is on screen.
    /// </summary>
    protected static bool MessageShown => Get<Image>("MessagePanel").enabled;
    protected static string MessageText => Get<TMP_Text>("DialogMessage").text;

    // Writes name.obj (and name.mtl unless mtl is null) into a folder of its own.
    protected string Model(string name, string obj, string mtl)
    {
        // Models go under dir/models, outside the copied Assets tree. Reusing a name overwrites
        // the earlier files.
        string folder = Path.Combine(dir, "models", name);
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, name + ".obj"), obj);
        if (mtl != null) { File.WriteAllText(Path.Combine(folder, name + ".mtl"), mtl); }
        return Path.Combine(folder, name + ".obj");
    }

    /// <summary>
    /// Eight corners of a box with x and z from -1 to 1 and y from 0 to 2, plus six quads with
    /// 1-based indices. Three quads use Red and three use Blue, so each material's submesh holds 3
    /// × 2 triangles × 3 = 18 indices.
    /// </summary>
    protected const string CubeObj = "v -1 0 -1\nv 1 0 -1\nv 1 2 -1\nv -1 2 -1\nv -1 0 1\nv 1 0 1\nv 1 2 1\nv -1 2 1\n" +
        "usemtl Red\nf 1 2 3 4\nf 5 8 7 6\nf 1 5 6 2\nusemtl Blue\nf 4 3 7 8\nf 1 4 8 5\nf 2 6 7 3\n";
    protected const string CubeMtl = "newmtl Red\nKd 1 0 0\n\nnewmtl Blue\nKd 0 0 1\n";

    protected string Cube(string name = "cube") => Model(name, CubeObj, CubeMtl);

    // What Opening.OpenFile does once its file dialog answers (the dialog can't be answered here).
    protected static void Open(string objPath)
    {
        Config.Instance.directory = Path.GetDirectoryName(objPath);
        MeshManager.Instance.MeshCreate(objPath);
        CameraView.Instance.DefaultPoint();
        CameraView.Instance.MoveSpeed = Opening.Instance.OpMoveSlider.value;
        CameraView.Instance.RotateSpeed = Opening.Instance.OpRotateSlider.value;
        // The ground is rebuilt from its own current colour, texture path and tiling, so its
        // settings are left unchanged.
        Ground.Instance.GroundCreate(Ground.Instance.groColor, Ground.Instance.texPath, Ground.Instance.groU, Ground.Instance.groV);
        Opening.Instance.GoSceneView();
    }

    // What AdditionalItems.OpenItemFile does once its file dialog answers.
    protected static void AddItem(string objPath)
    {
        AdditionalItems addItems = Get<AdditionalItems>("AddItems");
        // AddItem is private, so it is reached through reflection. An exception thrown inside it
        // comes back wrapped in TargetInvocationException.
        typeof(AdditionalItems).GetMethod("AddItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(addItems, new object[] { objPath });
    }
}
