// Stand-in for Unity's object tree: GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        /// <summary>A new object goes to the active scene as a root (nowhere, without lifecycle, before any scene loaded).</summary>
        public GameObject(string name = "New Game Object", params Type[] types)
        {
            this.name = name;
            scene = SceneManager.active;
            Engine.objects.Add(this);
            transform = (Transform)Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var t in types)
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public Scene scene { get; internal set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent != null ? transform.parent.gameObject.activeInHierarchy : scene != null);

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            Engine.SyncTree(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
                Engine.Add(b);
            return c;
        }

        internal void SetScene(Scene s)
        {
            scene = s;
            foreach (var child in transform.children)
                child.gameObject.SetScene(s);
        }

        /// <summary>Adds the [RequireComponent] types first; Awake/OnEnable run at once when the object is active.</summary>
        public Component AddComponent(Type type)
        {
            // Only the first required type is read, though Unity's RequireComponent can name up to
            // three.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(r.m_Type0.IsInstanceOfType))
                    AddComponent(r.m_Type0);
            var c = Attach((Component)Activator.CreateInstance(type, true));
            if (c is MonoBehaviour b)
                Engine.Sync(b);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                if (this is MonoBehaviour b)
                    Engine.Sync(b);
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    /// <summary>Engine messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are found by reflection, private ones too.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        [field: SerializeField] public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            // A position here is the sum of the parents' local positions and ignores rotation and
            // scale, both of which Unity's Transform applies.
            get => parent != null ? parent.position + localPosition : localPosition;
            set => localPosition = parent != null ? value - parent.position : value;
        }

        public Transform parent => parentTransform;
        public Transform root => parent != null ? parent.root : this;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>Moves the subtree under p (and into p's scene), then runs the activation changes this causes.</summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var world = position;
            Link(p);
            if (worldPositionStays)
                position = world;
            Engine.SyncTree(gameObject);
        }

        internal void Link(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            if (p == null)
                return;
            p.children.Add(this);
            gameObject.SetScene(p.gameObject.scene);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, where Unity would move it among the scene's root
            // objects.
            if (parent == null)
                return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }

        /// <summary>Child by name or by a '/'-separated path of names (inactive children too).</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null)
                    return null;
            return t;
        }
    }

    /// <summary>
    /// It has none of Unity's layout members, such as anchors, pivot or size, and only marks the
    /// object's transform type.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
