// Plain stand-in for the Unity engine: objects, components, game objects, transforms and the
// script lifecycle hooks. It holds state and runs scripts; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Objects, components and game objects keep their state in plain fields and pass lifecycle
	/// work to Engine. The GameObject constructor registers the object, AddComponent tracks and
	/// awakens the new component, and Destroy hands the object to Engine.ScheduleDestroy. Equality
	/// treats a destroyed object as equal to null, and the GetComponent lookups skip destroyed
	/// components. Transforms cache their world matrix, rotation and scale, and each change clears
	/// that cache for them and their children. Instantiate goes through Cloner, which builds every
	/// clone before copying any fields, so references inside the hierarchy can be pointed at the
	/// copies.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.All)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	public class Object
	{
		static int lastId;
		[NonSerialized] internal int id = ++lastId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!ReferenceEquals(obj, null)) Engine.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only the constructor runs here. Unity's CreateInstance also calls Awake and OnEnable on
		/// the new instance.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public Renderer renderer { get { return go.renderer; } }
		public Collider collider { get { return go.collider; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Light light { get { return go.light; } }
		public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, null, options); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && go.activeInHierarchy && this is MonoBehaviour mb) Engine.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
		internal bool isActiveAndEnabled { get { return isEnabled && !destroyed && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;
		[NonSerialized] public bool useGUILayout = true;

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool persistent, template;
		internal bool activeSelf = true;
		string goName;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			goName = name;
			var t = new Transform();
			t.go = this;
			components.Add(t);
			Engine.Register(this);
		}

		public override string name { get { return goName; } set { goName = value; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentTransform)
					if (!t.go.activeSelf) return false;
				return true;
			}
		}
		public bool active
		{
			get { return activeInHierarchy; }
			set
			{
				if (activeSelf == value) return;
				bool was = activeInHierarchy;
				activeSelf = value;
				if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.Track(c);
			Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (!c.destroyed && c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return activeInHierarchy ? FindInChildren<T>() : default(T); }
		T FindInChildren<T>()
		{
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (var child in transform.children)
			{
				if (!child.go.activeSelf) continue;
				found = child.go.FindInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}
		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			if (activeInHierarchy) CollectInChildren(list);
			return list.ToArray();
		}
		void CollectInChildren<T>(List<T> list)
		{
			foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
			foreach (var child in transform.children) if (child.go.activeSelf) child.go.CollectInChildren(list);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool any = Engine.Send(this, methodName, value);
			foreach (Transform child in transform) any |= child.go.Broadcast(methodName, value);
			return any;
		}

		public static GameObject Find(string name)
		{
			foreach (var go in Engine.objects)
				if (!go.destroyed && go.goName == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;
		// World pose, cached until this transform or one above it changes.
		bool cached;
		Matrix4x4 world, worldInverse;
		Quaternion worldRot;
		Vector3 worldScale;
		bool inverseCached;

		void Changed()
		{
			if (!cached) return;
			cached = inverseCached = false;
			foreach (var c in children) c.Changed();
		}

		void Cache()
		{
			if (cached) return;
			Matrix4x4 m = Matrix4x4.TRS(localPos, localRot, localScl);
			if (parentTransform != null)
			{
				parentTransform.Cache();
				world = parentTransform.world * m;
				worldRot = parentTransform.worldRot * localRot;
				Vector3 p = parentTransform.worldScale;
				// World scale here is the parent's scale multiplied by the local scale axis by
				// axis, with rotation ignored. Unity derives lossyScale from the whole world
				// matrix, so the two differ under a rotated parent that has non-uniform scale.
				worldScale = new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
			}
			else { world = m; worldRot = localRot; worldScale = localScl; }
			cached = true;
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (value == parentTransform) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				Changed();
				if (value != null)
				{
					value.children.Add(this);
					if (value.go.template) Engine.MakeTemplate(go);
				}
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (!c.go.destroyed && c.go.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Matrix4x4 localToWorldMatrix { get { Cache(); return world; } }
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Cache();
				if (!inverseCached) { worldInverse = world.inverse; inverseCached = true; }
				return worldInverse;
			}
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; Changed(); } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; Changed(); } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; Changed(); } }

		public Vector3 position
		{
			get { Cache(); return new Vector3(world.m03, world.m13, world.m23); }
			set { localPosition = parentTransform != null ? parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value) : value; }
		}
		public Quaternion rotation
		{
			get { Cache(); return worldRot; }
			set { localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { Cache(); return worldScale; } }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 TransformPoint(Vector3 point) { return localToWorldMatrix.MultiplyPoint3x4(point); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = localRot * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}
	}

	/// Clones a hierarchy the way Unity's Instantiate does: every component is made new (its field
	/// initialisers run), then its public and [SerializeField] fields are copied, references into
	/// the cloned hierarchy pointing at the clones and [Serializable] class values copied deep.
	static class Cloner
	{
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject cloneRoot = CloneObjects(root, null, map);
			cloneRoot.name = root.name + "(Clone)";
			cloneRoot.transform.position = position ?? root.transform.position;
			cloneRoot.transform.rotation = rotation ?? root.transform.rotation;
			foreach (var pair in map)
				if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
			Engine.Awaken(cloneRoot);
			return map[original];
		}

		static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.activeSelf = src.activeSelf;
			if (parent != null) { dst.transform.parentTransform = parent; parent.children.Add(dst.transform); }
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = dst;
				dst.components.Add(nc);
				Engine.Track(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform) CloneObjects(child.go, dst.transform, map);
			return dst;
		}

		static List<FieldInfo> Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Copyable(f.FieldType)) continue;
					list.Add(f);
				}
			fieldCache[type] = list;
			return list;
		}

		static bool Copyable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			if (t.IsValueType) return t.Namespace == "UnityEngine";
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
			if (value is Array arr)
			{
				var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			var obj = Activator.CreateInstance(t, true);
			CopyFields(value, obj, map);
			return obj;
		}
	}
}
