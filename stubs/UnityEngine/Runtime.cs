// Stand-in for UnityEngine's runtime services (Input, KeyCode, Application, Screen, Debug, JsonUtility):
// the keys are those the player presses this frame; JsonUtility hands on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Only these names exist, numbered from zero rather than with Unity's key codes, so
        /// parsing any other key name fails.
        /// </summary>
        A, B, D, F, H, L, N, P, V, W, X,
        Alpha1, Alpha2, Alpha3, Alpha4, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad1, Keypad2, Keypad3, Keypad4, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public static class Input
    {
        // このフレームで押されたキー(押し続けと押し下げ)
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => pressed.Contains(key);
        /// <summary>
        /// This is the same as GetKey here. In Unity, GetKeyDown is true only in the frame the key
        /// went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    }

    public static class Application
    {
        // <exeのフォルダ>/Assets: テストが置き換える
        public static string dataPath { get; set; } = Path.Combine(Path.GetDirectoryName(typeof(Application).Assembly.Location), "Assets");
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// This writes to standard output, so log lines land among the player's show output.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class JsonUtility
    {
        // Unityと同じく、publicなフィールドだけを読み書きする
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json)
        {
            T result = JsonConvert.DeserializeObject<T>(json, settings);
            FillNulls(result);
            return result;
        }

        // Unityと同じく、リスト・配列・文字列・[Serializable]クラスのフィールドはnullにならない
        static void FillNulls(object obj)
        {
            foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = field.FieldType;
                object value = field.GetValue(obj);
                if (value == null)
                {
                    if (type == typeof(string)) { value = ""; }
                    else if (type.IsArray) { value = Array.CreateInstance(type.GetElementType(), 0); }
                    else if (type.IsClass && (type.IsSerializable || typeof(IList).IsAssignableFrom(type))) { value = Activator.CreateInstance(type); }
                    field.SetValue(obj, value);
                }
                if (value is IEnumerable elements && !(value is string))
                {
                    foreach (object element in elements.Cast<object>().Where(e => e != null && e.GetType().IsClass)) { FillNulls(element); }
                }
                else if (value != null && type.IsClass && type.IsSerializable && !(value is string)) { FillNulls(value); }
            }
        }
    }
}
