// Stand-in for UnityEngine's objects (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// Camera, Light, WaitForEndOfFrame): no registry serves Unity, and the engine is not rebuilt.
// It keeps the scene (the objects that Find sees), the hierarchy, the components and the scripts' coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Destroy: ゲームオブジェクトなら子ごとシーンから外す。それ以外は何もしない
        public static void Destroy(Object obj)
        {
            // Removal is immediate, so Find and later code stop seeing the object at once. Unity
            // delays Destroy to the end of the current frame and removes a component passed to it.
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToList())
                {
                    Destroy(child.gameObject);
                }
                GameObject.scene.Remove(gameObject);
            }
        }

        // プレファブと同じ型のコンポーネントを新しく持つクローンをシーンに置く
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = new GameObject(original.name + "(Clone)");
            // Only component types carry over. Field values and child objects of the original are
            // not copied, unlike Unity's Instantiate, which clones both.
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                clone.Add((Component)Activator.CreateInstance(component.GetType()));
            }
            clone.transform.position = position;
            clone.transform.localRotation = rotation;
            return clone;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public string name;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        // inScene = false: プレファブ(Findには見えない)
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = Add(new Transform());
            if (inScene) { scene.Add(this); }
        }

        internal T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal bool InScene => scene.Contains(this);

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        // 自分を先に、次に子を調べる
        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public T AddComponent<T>() where T : Component, new() => Add(new T());

        public static GameObject Find(string name) => scene.FirstOrDefault(o => o.name == name);

        public static GameObject FindGameObjectWithTag(string tag) => scene.FirstOrDefault(o => o.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so setting it calls no OnEnable or OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // コルーチンを最後まで進める(WaitForEndOfFrameはそのまま進む)
        public void StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            IEnumerator routine = (IEnumerator)method.Invoke(this, null);
            // The caller waits for the whole routine, and whatever it yields is ignored. Unity
            // runs a coroutine only up to its first yield and resumes it in later frames.
            while (routine.MoveNext()) { }
        }
    }

    public class WaitForEndOfFrame { }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        // 階層の計算はしない: positionとlocalPositionは同じ値
        public Vector3 position;
        public Vector3 localPosition { get => position; set => position = value; }
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
            }
        }

        // 自分の軸に沿って動かす
        public void Translate(float x, float y, float z) => position += localRotation * new Vector3(x, y, z);

        // 自分の軸のまわりに回す
        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void LookAt(Vector3 worldPosition) => localRotation = Quaternion.LookRotation(worldPosition - position, new Vector3(0, 1, 0));
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Light : Behaviour { }
}
