// Stand-in for the Unity player and its scene (the host's part): it makes the objects that the scripts find by name,
// with the components they ask of them and the state a scene holds at start, hands over the prefabs, calls every Start,
// then reads commands from standard input, one a line, and runs one frame (every live script's Update) after each:
//   key K1 K2 …              these KeyCodes are held and pressed down in this frame
//   set OBJECT MEMBER VALUE   sets text, isOn or value of that object's component
//   call SCRIPT METHOD        a click on a button bound to that public method of that script
//   show OBJECT               prints what a person would see of it (nothing is rendered)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    [STAThread]
    static void Main()
    {
        StreamReader input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true });
        LoadScene();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            try
            {
                Console.Write(Command(line));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }

    // シーンを読み込み、すべてのStartを呼ぶ
    public static void LoadScene()
    {
        GameObject.scene.Clear();
        Input.pressed.Clear();
        Screen.SetResolution(1920, 1080, false);

        Make("Canvas", typeof(Opening), typeof(Config), typeof(Message), typeof(AddItemConfig));
        Make("EventSystem", typeof(EventSystem));
        EventSystem.current = Find<EventSystem>("EventSystem");
        Make("Main Camera", typeof(Camera), typeof(CameraView)).tag = "MainCamera";
        Make("Directional Light", typeof(Light));
        Make("MeshObject", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshManager));
        Make("Ground", typeof(MeshFilter), typeof(MeshRenderer), typeof(Ground));
        Make("SaveManager", typeof(SaveManager));
        Make("AddItems", typeof(AdditionalItems));

        // オープニング画面とその操作
        Transform openScene = Make("OpenScene").transform;
        Make("OpenFile", typeof(Button)).transform.parent = openScene;
        Make("OpMoveSpeed", typeof(Slider)).transform.parent = openScene;
        Make("OpRotateSpeed", typeof(Slider)).transform.parent = openScene;
        Make("OpGroDisplay", typeof(Toggle)).transform.parent = openScene;

        foreach (string name in new[] { "MeshParent", "GroundParent", "Config", "SaveList", "ViewSetting", "MeshSetting", "GroSetting", "ObjSetting", "ItemConfig" })
        {
            Make(name);
        }
        foreach (string name in new[] { "MessagePanel", "SelectBox", "NoItem" })
        {
            Make(name, typeof(Image));
        }
        foreach (string name in new[] { "Yes", "No", "OK" })
        {
            Make(name + "Text", typeof(TMP_Text)).transform.parent = Make(name, typeof(Image), typeof(Button)).transform;
        }
        for (int i = 0; i < 12; i++)
        {
            Make($"Data{i}Image", typeof(RawImage)).transform.parent = Make($"Data{i}", typeof(Toggle)).transform;
        }
        foreach (string name in new[] { "Save", "Load", "ビュー", "オブジェ", "地面", "Ganma", "形状反転", "地面表示", "ItemGanma" })
        {
            Make(name, typeof(Toggle));
        }
        foreach (string name in new[] { "MoveSpeed", "RotateSpeed" })
        {
            Make(name, typeof(Slider));
        }
        foreach (string name in new[] { "柄", "ItemSelect" })
        {
            Make(name, typeof(TMP_Dropdown));
        }
        foreach (string name in new[] { "横画面", "縦画面", "XShine", "YShine", "UScale", "VScale", "Rename" })
        {
            Make(name, typeof(TMP_InputField));
        }
        foreach (string name in new[] { "DialogMessage", "yoko", "tate", "XShineTX", "YShineTX", "Pattern", "USclTX", "VSclTX", "RenameTX" })
        {
            Make(name, typeof(TMP_Text));
        }
        string[] kinds = { "Pos", "Ang", "Scl" };
        string[] fieldKinds = { "Position", "Angle", "Scale" };
        for (int k = 0; k < 3; k++)
        {
            foreach (string axis in new[] { "X", "Y", "Z" })
            {
                Make(axis + fieldKinds[k], typeof(TMP_InputField));
                Make(axis + kinds[k] + "TX", typeof(TMP_Text));
                Make("Item" + axis + kinds[k], typeof(TMP_InputField));
                Make("Item" + axis + kinds[k] + "TX", typeof(TMP_Text));
            }
        }
        Find<TMP_Dropdown>("柄").AddOptions(new List<string> { "カラー", "Color", "Grass", "Sand", "Rock", "Check", "Renga", "User" });

        // プレファブ(シーンの外)
        GameObject item = new GameObject("Item", false);
        item.AddComponent<MeshFilter>();
        item.AddComponent<MeshRenderer>();
        item.AddComponent<AdditionalItems>();
        GameObject itemP = new GameObject("ItemP", false);
        Find<AdditionalItems>("AddItems").addObj = item;
        Find<AdditionalItems>("AddItems").addParent = itemP;
        Find<SaveManager>("SaveManager").item = item;
        Find<SaveManager>("SaveManager").itemP = itemP;

        // 開始時の状態
        GameObject.Find("Config").transform.localPosition = new Vector3(960, 0, 0);
        foreach (string name in new[] { "SaveList", "ViewSetting", "MeshSetting", "GroSetting", "ObjSetting" })
        {
            GameObject.Find(name).transform.localPosition = new Vector3(1090, 20, 0);
        }
        GameObject.Find("ItemConfig").transform.localPosition = new Vector3(-700, 100, 0);
        foreach (string name in new[] { "MessagePanel", "SelectBox", "DialogMessage", "Yes", "No", "OK", "YesText", "NoText", "OKText", "NoItem" })
        {
            foreach (Behaviour behaviour in GameObject.Find(name).components.OfType<Behaviour>())
            {
                behaviour.enabled = false;
            }
        }
        foreach (string name in new[] { "Ganma", "形状反転", "地面表示", "OpGroDisplay" })
        {
            Find<Toggle>(name).isOn = true;
        }
        foreach (string name in new[] { "MoveSpeed", "RotateSpeed", "OpMoveSpeed", "OpRotateSpeed" })
        {
            Find<Slider>(name).value = 0.7f;
        }

        // Start runs here for every script in the scene, enabled or not, and each is marked
        // started first. Unity calls Awake and OnEnable before Start, and it holds back Start for
        // a disabled script until that script is enabled.
        foreach (MonoBehaviour script in Scripts())
        {
            script.started = true;
            Invoke(script, "Start");
        }
    }

    static GameObject Make(string name, params Type[] components)
    {
        GameObject gameObject = new GameObject(name);
        foreach (Type type in components)
        {
            gameObject.Add((Component)Activator.CreateInstance(type));
        }
        return gameObject;
    }

    static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    static List<MonoBehaviour> Scripts() => GameObject.scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

    static void Invoke(object target, string methodName)
    {
        MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        try
        {
            method?.Invoke(target, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    // 1フレーム: 新しいスクリプトはStartを、生きているスクリプトはUpdateを呼ぶ
    static void Frame()
    {
        try
        {
            // Only membership in the scene is checked, so disabled scripts still get Start and
            // Update. Unity calls Update only on enabled scripts of active objects.
            foreach (MonoBehaviour script in Scripts().Where(s => s.gameObject.InScene))
            {
                if (!script.started)
                {
                    script.started = true;
                    Invoke(script, "Start");
                }
                Invoke(script, "Update");
            }
        }
        finally
        {
            // Clearing after every frame makes each key count for one frame only. A held key does
            // not keep GetKey true from frame to frame, as it does in Unity.
            Input.pressed.Clear();
        }
    }

    // コマンドを1つ実行し、1フレーム進める。showの出力を返す
    public static string Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1] : "";
        try
        {
            switch (words[0])
            {
                case "key":
                    foreach (string key in rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Input.pressed.Add((KeyCode)Enum.Parse(typeof(KeyCode), key));
                    }
                    return "";
                case "set":
                    Set(rest.Split(new[] { ' ' }, 3));
                    return "";
                case "call":
                    string[] call = rest.Split(' ');
                    MonoBehaviour script = Scripts().FirstOrDefault(s => s.GetType().Name == call[0]);
                    if (script == null || script.GetType().GetMethod(call[1], Type.EmptyTypes) == null)
                    {
                        return $"no such script or method: {rest}\n";
                    }
                    Invoke(script, call[1]);
                    return "";
                case "show":
                    return Show(rest);
                default:
                    return "commands: key K1 K2 …, set OBJECT MEMBER VALUE, call SCRIPT METHOD, show OBJECT\n";
            }
        }
        finally
        {
            Frame();
        }
    }

    static void Set(string[] words)
    {
        GameObject target = GameObject.Find(words[0]);
        string value = words.Length > 2 ? words[2] : "";
        foreach (Component component in target?.components ?? new List<Component>())
        {
            FieldInfo field = component.GetType().GetField(words.Length > 1 ? words[1] : "");
            if (field != null && !(component is Transform))
            {
                field.SetValue(component, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
                return;
            }
        }
        throw new ArgumentException($"nothing to set: {string.Join(" ", words)}");
    }

    static string Show(string name)
    {
        GameObject o = GameObject.Find(name);
        if (o == null)
        {
            return $"no such object: {name}\n";
        }
        StringBuilder s = new StringBuilder();
        Transform t = o.transform;
        s.AppendLine($"{o.name} [{o.tag}]: position {t.position} angles {t.localEulerAngles} scale {t.localScale} parent {t.parent?.gameObject.name ?? "none"}");
        foreach (Component c in o.components)
        {
            string enabled = c is Behaviour b ? $" enabled {b.enabled}" : "";
            switch (c)
            {
                case MeshRenderer renderer:
                    s.AppendLine($"  MeshRenderer{enabled}");
                    for (int i = 0; i < renderer.materials.Length; i++)
                    {
                        Material m = renderer.materials[i];
                        string texture = m.mainTexture is Texture2D tex ? $"texture {tex.width}x{tex.height} first pixel {(tex.pixels.Length > 0 ? tex.pixels[0].ToString() : "none")}" : "no texture";
                        string colour = m.colors.TryGetValue(Shader.PropertyToID("_BaseColor"), out Color col) ? $" colour {col}" : "";
                        s.AppendLine($"    material {i}: shader {m.shader?.name ?? "none"}, {texture}{colour}");
                    }
                    break;
                case MeshFilter filter:
                    Mesh mesh = filter.sharedMesh;
                    s.AppendLine(mesh == null ? "  MeshFilter: no mesh" : $"  MeshFilter: {mesh.vertexList.Count} vertices");
                    for (int i = 0; i < (mesh?.subMeshCount ?? 0); i++)
                    {
                        s.AppendLine($"    submesh {i}: {mesh.subMeshes[i].Key.Count} indices {mesh.subMeshes[i].Value}");
                    }
                    break;
                case TMP_Text text:
                    s.AppendLine($"  TMP_Text{enabled} text \"{text.text}\"");
                    break;
                case TMP_InputField field:
                    s.AppendLine($"  TMP_InputField text \"{field.text}\"");
                    break;
                case TMP_Dropdown dropdown:
                    s.AppendLine($"  TMP_Dropdown value {dropdown.value} options [{string.Join(", ", dropdown.options.Select(d => d.text))}]");
                    break;
                case Toggle toggle:
                    s.AppendLine($"  Toggle isOn {toggle.isOn}");
                    break;
                case Slider slider:
                    s.AppendLine($"  Slider value {slider.value}");
                    break;
                case RawImage raw:
                    s.AppendLine($"  RawImage texture {(raw.texture == null ? "none" : $"{raw.texture.width}x{raw.texture.height}")}");
                    break;
                case Transform _:
                    break;
                default:
                    s.AppendLine($"  {c.GetType().Name}{enabled}");
                    break;
            }
        }
        foreach (Transform child in t.children)
        {
            s.AppendLine($"  child {child.gameObject.name}");
        }
        return s.ToString();
    }
}
