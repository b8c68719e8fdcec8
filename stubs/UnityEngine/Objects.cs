// Stand-in for the Unity engine (UnityEngine.dll): objects, game objects, components, the
// transform hierarchy, behaviours and coroutines, doing the engine's plain work in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>Destroys at the end of the current frame, as the engine does.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject) return ((GameObject)original).Clone();
            if (original is Component)
            {
                Component c = (Component)original;
                return c.gameObject.Clone().GetComponent(c.GetType());
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        /// <summary>The active scene objects that carry a component of the type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.objects)
                if (go.activeInHierarchy) found.AddRange(go.GetComponents(type));
            return found.ToArray();
        }
    }

    /// <summary>Marks a private field that the engine serializes, as it does the public ones.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfValue = true;
        private readonly Transform transformValue;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transformValue = new Transform();
            Attach(transformValue);
            Engine.objects.Add(this);
        }

        /// <summary>An object that an asset bundle holds: outside the scene until instantiated.</summary>
        internal static GameObject Asset(string name)
        {
            GameObject asset = new GameObject(name);
            Engine.objects.Remove(asset);
            return asset;
        }

        /// <summary>The prefab an asset bundle's text describes, one object a line: its path below
        /// the root ("" for the root itself), a colon and the full names of the components it
        /// carries, separated by commas. A component's name may be followed by the values of its
        /// public fields in parentheses, "Name(Field=value; Other=value)", as the engine
        /// serializes them with the prefab: a reference to an object of the prefab is its path
        /// (a component: the one of the field's type on that object), the items of an array or
        /// list are separated by "|", a serializable class gives its fields in parentheses, a UI
        /// event's delegate is "path#Method" (that object's behaviour with the method), and
        /// anything else is parsed as the field's type. As with the engine's prefabs, no Awake
        /// runs until it is instantiated.</summary>
        internal static GameObject Asset(string name, string text)
        {
            GameObject root = Asset(name);
            List<KeyValuePair<Component, string>> values = new List<KeyValuePair<Component, string>>();
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int colon = line.IndexOf(':');
                GameObject go = root;
                foreach (string part in line.Substring(0, colon).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Transform child = go.transform.children.Find(t => t.name == part);
                    if (child == null)
                    {
                        child = Asset(part).transform;
                        child.parent = go.transform;
                    }
                    go = child.gameObject;
                }
                foreach (string spec in SplitOutside(line.Substring(colon + 1), ','))
                {
                    int open = spec.IndexOf('(');
                    string typeName = (open < 0 ? spec : spec.Substring(0, open)).Trim();
                    if (typeName.Length == 0) continue;
                    Type type = ComponentType(typeName);
                    if (type == null) throw new UnityException("The asset " + name + " names an unknown component " + typeName + ".");
                    Component c = (Component)Activator.CreateInstance(type, true);
                    Serialize(c, 0);
                    go.Attach(c);
                    if (open >= 0) values.Add(new KeyValuePair<Component, string>(c, spec.Substring(open + 1, spec.LastIndexOf(')') - open - 1)));
                }
            }
            // References may name objects of later lines, so the values are set once all exist.
            foreach (KeyValuePair<Component, string> value in values)
            {
                foreach (string assignment in SplitOutside(value.Value, ';'))
                {
                    int equals = assignment.IndexOf('=');
                    if (equals < 0) continue;
                    string fieldName = assignment.Substring(0, equals).Trim();
                    FieldInfo field = value.Key.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
                    if (field == null) throw new UnityException("The asset " + name + " sets an unknown field " + fieldName + " of " + value.Key.GetType().Name + ".");
                    field.SetValue(value.Key, Parse(root, field.FieldType, assignment.Substring(equals + 1).Trim()));
                }
            }
            return root;
        }

        /// <summary>A component's class by its full name, in the player's assemblies (those
        /// loaded and those they use).</summary>
        private static Type ComponentType(string typeName)
        {
            List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            for (int i = 0; i < assemblies.Count; i++)
            {
                Type type = assemblies[i].GetType(typeName);
                if (type != null) return type;
                foreach (AssemblyName used in assemblies[i].GetReferencedAssemblies())
                {
                    if (assemblies.Exists(a => a.GetName().Name == used.Name)) continue;
                    try
                    {
                        assemblies.Add(Assembly.Load(used));
                    }
                    catch (System.IO.IOException)
                    {
                        // A reference that is not beside the player is none of its components'.
                    }
                }
            }
            return null;
        }

        private static List<string> SplitOutside(string text, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')') depth--;
                else if (text[i] == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        private static object Parse(GameObject root, Type type, string text)
        {
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<string> items = text.Length == 0 ? new List<string>() : SplitOutside(text, '|');
                IList list = type.IsArray ? Array.CreateInstance(itemType, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = Parse(root, itemType, items[i].Trim());
                    if (type.IsArray) list[i] = item;
                    else list.Add(item);
                }
                return list;
            }
            // A material is an asset of its own, not an object of the prefab; its art is not
            // here, so it is a blank one of that name, with a blank texture.
            if (type == typeof(Material)) return new Material(null) { name = text, mainTexture = new Texture2D(0, 0) { name = text } };
            if (typeof(Object).IsAssignableFrom(type))
            {
                GameObject go = At(root, text);
                return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
            }
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
            // A call of a behaviour's method, "path#Method", for a class made from the behaviour
            // and the method's name (a UI event's delegate).
            int hash = text.IndexOf('#');
            ConstructorInfo call = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(MonoBehaviour), typeof(string) }, null);
            if (hash >= 0 && call != null)
            {
                string method = text.Substring(hash + 1).Trim();
                foreach (Component c in At(root, text.Substring(0, hash)).components)
                    if (c is MonoBehaviour && FindMethod(c.GetType(), method)) return call.Invoke(new object[] { c, method });
                throw new UnityException("No behaviour of " + text.Substring(0, hash) + " has a method " + method + ".");
            }
            // Any other serializable class: its fields in parentheses, "(Field=value; Other=value)".
            object value = Activator.CreateInstance(type, true);
            string fields = text.Trim();
            if (fields.StartsWith("(")) fields = fields.Substring(1, fields.LastIndexOf(')') - 1);
            foreach (string assignment in SplitOutside(fields, ';'))
            {
                int equals = assignment.IndexOf('=');
                if (equals < 0) continue;
                FieldInfo field = type.GetField(assignment.Substring(0, equals).Trim(), BindingFlags.Instance | BindingFlags.Public);
                field.SetValue(value, Parse(root, field.FieldType, assignment.Substring(equals + 1).Trim()));
            }
            return value;
        }

        private static GameObject At(GameObject root, string path)
        {
            GameObject go = root;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Transform child = go.transform.children.Find(t => t.name == part);
                if (child == null) throw new UnityException("The asset " + root.name + " has no object " + path + ".");
                go = child.gameObject;
            }
            return go;
        }

        private static bool FindMethod(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null) return true;
            return false;
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>The player tags its main camera "MainCamera", which Camera.main looks for.</summary>
        public string tag { get; set; }
        public bool activeSelf { get { return activeSelfValue; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!wasActive && activeInHierarchy) Engine.Activate(this);
            else if (wasActive && !activeInHierarchy) Engine.Deactivate(this);
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Serialize(c, 0);
            Attach(c);
            if (c is Behaviour && activeInHierarchy) Engine.Awaken((Behaviour)c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>As the engine's serializer does for a new component: a null public field of an
        /// array, list, string or serializable class gets an empty value.</summary>
        private static void Serialize(object target, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.IsInitOnly || f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(t);
                    f.SetValue(target, value);
                    Serialize(value, depth + 1);
                }
            }
        }

        private void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            object c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        internal Component[] GetComponents(Type type)
        {
            return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            Component[] all = GetComponentsInChildren(type, false);
            return all.Length > 0 ? all[0] : null;
        }

        public T GetComponentInChildren<T>()
        {
            object c = GetComponentInChildren(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(this, type, includeInactive, found);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents(type));
            foreach (Transform child in go.transform.children)
                CollectInChildren(child.gameObject, type, includeInactive, found);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    found.AddRange(Array.ConvertAll(t.gameObject.GetComponents(typeof(T)), c => (T)(object)c));
            return found.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour) received |= Engine.Invoke(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            for (Transform t = transform; t != null; t = t.parent)
                t.gameObject.SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.BroadcastMessage(methodName, options);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>Copies this object and its children as the engine's Instantiate does: each
        /// component is made anew (its field initializers run) and takes the fields the engine
        /// serializes; references inside the copied hierarchy are pointed at the copies.</summary>
        internal GameObject Clone()
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) CopySerialized((Component)pair.Key, (Component)pair.Value, map);
            copy.RunAwake();
            return copy;
        }

        private GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.activeSelfValue = activeSelfValue;
            copy.layer = layer;
            copy.tag = tag;
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyLocal(transform);
            copy.transform.parent = parent;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children)
                child.gameObject.CloneTree(copy.transform, map);
            return copy;
        }

        /// <summary>The fields the engine serializes: all of its own components' state, and of a
        /// script's, the public fields not marked NonSerialized and the private ones marked
        /// SerializeField, of a type it serializes.</summary>
        private static void CopySerialized(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !Serialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
            }
        }

        private static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return false;
            Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly
                || (t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            Object mapped;
            if (value is Object) return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            if (value == null || value is string || value is Delegate || value.GetType().IsPrimitive || value.GetType().IsEnum || depth > 7) return value;
            if (value is Array)
            {
                Array copy = (Array)((Array)value).Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (!type.IsSerializable) return value;
            object plain = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(plain, CopyValue(f.GetValue(value), map, depth + 1));
            return plain;
        }

        private void RunAwake()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                if (c is Behaviour) Engine.Awaken((Behaviour)c);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.RunAwake();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        /// <summary>0 new, 1 awake, 2 started.</summary>
        internal int state;

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner != null ? owner.transform : null; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                if (owner != null && owner.activeInHierarchy && state > 0)
                    Engine.Invoke(this, value ? "OnEnable" : "OnDisable", null);
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal object waitingFor;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines)
                if (c.owner == this) c.done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentValue;
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        /// <summary>Setting the parent keeps the world position, as the engine does; a parent
        /// that is this transform or one of its children is refused, since a tree has no cycles.</summary>
        public Transform parent
        {
            get { return parentValue; }
            set
            {
                for (Transform t = value; t != null; t = t.parentValue)
                {
                    if (t != this) continue;
                    Debug.LogError("Cannot make " + name + " a child of its own child " + value.name + ".");
                    return;
                }
                Vector3 pos = position;
                if (parentValue != null) parentValue.children.Remove(this);
                parentValue = value;
                if (value != null) value.children.Add(this);
                position = pos;
            }
        }

        internal void CopyLocal(Transform other)
        {
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        internal Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localRotationValue * Vector3.Scale(localScaleValue, point) + localPositionValue;
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentValue == null ? point : parentValue.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return new Vector3(Divide(unrotated.x, localScaleValue.x), Divide(unrotated.y, localScaleValue.y), Divide(unrotated.z, localScaleValue.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }
}
