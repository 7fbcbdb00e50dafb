// Stand-in for the Unity 4 engine (UnityEngine.dll): objects, game objects, components, behaviours and
// transforms, with Unity's null for destroyed objects, messages by name and Instantiate copying a tree.
// Plain C# written from the game scripts' use; no part of Unity's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && Dead(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object o) => Host.DestroyAfter(o, 0);
        public static void Destroy(Object o, float t) => Host.DestroyAfter(o, t);
        public static void DestroyImmediate(Object o) => Host.DestroyNow(o);
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            // This stub marks the root of whatever hierarchy the object is in, whereas Unity
            // honours DontDestroyOnLoad only for root objects and warns about the rest.
            if (go) go.transform.Root().gameObject.keep = true;
        }
        public static Object Instantiate(Object o) => Host.Copy(o, null, null);
        public static Object Instantiate(Object o, Vector3 position, Quaternion rotation) => Host.Copy(o, position, rotation);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true, prefab, keep;
        /// <summary>
        /// This constructor is internal in this stub, while Unity lets scripts create objects with
        /// a public new GameObject(name).
        /// </summary>
        internal GameObject(string name) { this.name = name; Host.objects.Add(this); Host.Attach<Transform>(this); }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
        internal bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set { activeSelf = value; if (value) Host.AwakeTree(this); } }
        public void SetActiveRecursively(bool state) { activeSelf = state; foreach (Transform t in transform) t.gameObject.SetActiveRecursively(state); if (state) Host.AwakeTree(this); }

        public Component GetComponent(Type type) => components.Find(c => !c.destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.Find(c => !c.destroyed && c.GetType().Name == type);

        public void SendMessage(string methodName) => Send(methodName, null, false, true);
        public void SendMessage(string methodName, object value) => Send(methodName, value, true, true);
        public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options == SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options == SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName) => Broadcast(methodName, null, false, true);
        public void BroadcastMessage(string methodName, object value) => Broadcast(methodName, value, true, true);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Broadcast(methodName, null, false, options == SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => Broadcast(methodName, value, true, options == SendMessageOptions.RequireReceiver);

        void Broadcast(string methodName, object value, bool hasValue, bool require)
        {
            var targets = new List<GameObject>();
            Collect(targets);
            bool any = false;
            foreach (var go in targets) any |= go.Send(methodName, value, hasValue, false);
            if (!any && require) Host.Error("BroadcastMessage " + methodName + " has no receiver!");
        }

        void Collect(List<GameObject> into)
        {
            if (!activeInHierarchy) return;
            into.Add(this);
            foreach (Transform t in transform) t.gameObject.Collect(into);
        }

        internal bool Send(string methodName, object value, bool hasValue, bool require)
        {
            bool any = false;
            if (!destroyed && !transform.Root().gameObject.prefab)
                foreach (var c in components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && Host.Call(mb, methodName, value, hasValue)) any = true;
            if (!any && require) Host.Error("SendMessage " + methodName + " has no receiver!");
            return any;
        }

        /// <summary>
        /// Find here matches the whole name exactly, so a path such as Parent/Child finds nothing,
        /// while Unity's GameObject.Find also accepts slash-separated paths.
        /// </summary>
        public static GameObject Find(string name) => Host.objects.Find(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public Renderer renderer => owner.renderer;
        public AudioSource audio => (AudioSource)owner.GetComponent(typeof(AudioSource));
        public override string name { get => owner.name; set => owner.name = value; }
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public Component GetComponent(string type) => owner.GetComponent(type);
        public T GetComponent<T>() where T : Component => (T)owner.GetComponent(typeof(T));
        public void SendMessage(string methodName) => owner.SendMessage(methodName);
        public void BroadcastMessage(string methodName) => owner.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object value) => owner.BroadcastMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        /// <summary>
        /// Setting enabled only stores the flag in this stub, whereas Unity also calls the script's
        /// OnEnable or OnDisable when the value changes.
        /// </summary>
        public bool enabled { get => isEnabled; set => isEnabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => Host.StartRoutine(this, routine);
        public void Invoke(string methodName, float time) => Host.Later(this, methodName, time);
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos, scale = new Vector3(1, 1, 1);
        internal Quaternion localRot = Quaternion.identity;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform Root() => parentT == null ? this : parentT.Root();
        internal Vector3 TransformPoint(Vector3 p)
        {
            var local = localPos + localRot * Vector3.Scale(scale, p);
            return parentT == null ? local : parentT.TransformPoint(local);
        }
        Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Vector3.Unscale(localRot.Inverse() * (p - localPos), scale);
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Vector3 lossyScale => parentT == null ? scale : Vector3.Scale(parentT.lossyScale, scale);
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : parentT.rotation.Inverse() * value;
        }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        /// <summary>
        /// eulerAngles can only be set in this stub, while Unity's Transform.eulerAngles can also
        /// be read.
        /// </summary>
        public Vector3 eulerAngles { set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Transform parent
        {
            get => parentT;
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
                position = p; rotation = r;
                scale = value == null ? s : Vector3.Unscale(s, value.lossyScale);
            }
        }
        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Translate(Vector3 translation) => position = position + rotation * translation;
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
