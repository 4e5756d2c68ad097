// Stand-in for Unity's engine (UnityEngine): the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal string objName;
		internal bool destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.objName : objName; }
			set { if (this is Component c) c.gameObject.objName = value; else objName = value; }
		}

		// Unity's fake null: a destroyed object equals null.
		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		/// <summary>
		/// This uses only reference equality, so a destroyed object does not equal null through
		/// Equals here, whereas Unity's Equals treats it as null just as the == operator does.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, true, position, rotation); }
		public static void Destroy(Object obj) { if (!Dead(obj)) Engine.toDestroy.Add(obj); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll<T>().ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { List<T> all = Engine.FindAll<T>(); return all.Count > 0 ? all[0] : null; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool act = true, prefab, fromBuilder;
		readonly Transform tr;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			objName = name;
			fromBuilder = Engine.building;
			Engine.objects.Add(this);
			tr = new Transform();
			Attach(tr);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return act; } }
		public bool activeInHierarchy { get { return act && (ReferenceEquals(tr.parentT, null) || tr.parentT.gameObject.activeInHierarchy); } }
		internal bool IsPrefab { get { return prefab || (!ReferenceEquals(tr.parentT, null) && tr.parentT.gameObject.IsPrefab); } }

		internal void Attach(Component c)
		{
			c.go = this;
			c.id = Engine.nextId++;
			components.Add(c);
			Engine.components.Add(c);
		}

		public void SetActive(bool value)
		{
			if (act == value) return;
			act = value;
			if (value) Engine.AwakeTree(this);
			else Engine.StopInactiveCoroutines();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			// Only m_Type0 of each RequireComponent is added, whereas Unity also adds the
			// attribute's second and third required types.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.AwakeIfReady(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> r = new List<T>();
			foreach (Component c in components) if (c is T t) r.Add(t);
			return r.ToArray();
		}
		public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(false); return all.Length > 0 ? all[0] : default(T); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> r = new List<T>();
			Collect(this, includeInactive, r);
			return r.ToArray();
		}
		static void Collect<T>(GameObject g, bool includeInactive, List<T> r)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			foreach (Component c in g.components) if (c is T t) r.Add(t);
			foreach (Transform ch in g.tr.children) Collect(ch.gameObject, includeInactive, r);
		}
		public T GetComponentInParent<T>()
		{
			// Inactive objects on the way up are searched too, unlike Unity, whose default
			// GetComponentInParent returns components on active objects only.
			for (Transform t = tr; !ReferenceEquals(t, null); t = t.parentT)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// Calls the method on every MonoBehaviour of this object (disabled ones too, like Unity); the value is passed when it takes one.
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) Engine.Call(b, methodName, new object[] { value });
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal int id;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		/// <summary>
		/// Setting the flag calls no OnEnable or OnDisable, which Unity calls when a script's
		/// enabled state changes.
		/// </summary>
		public bool enabled { get { return on; } set { on = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, awakeQueued;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		Vector3 hint;
		Quaternion hintRot;
		bool hasHint;

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		/// <summary>
		/// Parent scales are multiplied componentwise and rotations are ignored, whereas Unity
		/// derives lossyScale from the full world matrix, so the two differ under rotated
		/// non-uniform scaling.
		/// </summary>
		public Vector3 lossyScale { get { return ReferenceEquals(parentT, null) ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

		public Vector3 position
		{
			get { return ReferenceEquals(parentT, null) ? lp : parentT.TransformPoint(lp); }
			set { lp = ReferenceEquals(parentT, null) ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return ReferenceEquals(parentT, null) ? lr : parentT.rotation * lr; }
			set { lr = ReferenceEquals(parentT, null) ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		// Like Unity, the angles last set are given back while the rotation is unchanged.
		public Vector3 localEulerAngles
		{
			get { return hasHint && hintRot.x == lr.x && hintRot.y == lr.y && hintRot.z == lr.z && hintRot.w == lr.w ? hint : lr.eulerAngles; }
			set
			{
				lr = Quaternion.Euler(value);
				hint = new Vector3(Quaternion.Wrap(value.x), Quaternion.Wrap(value.y), Quaternion.Wrap(value.z));
				hintRot = lr;
				hasHint = true;
			}
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return ReferenceEquals(parentT, null) ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(lr) * ((ReferenceEquals(parentT, null) ? p : parentT.InverseTransformPoint(p)) - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public Transform root { get { return ReferenceEquals(parentT, null) ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.gameObject.objName == part);
				if (t == null) return null;
			}
			return t;
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == null) p = null;
			Vector3 pos = position, sc = lossyScale;
			Quaternion rot = rotation;
			if (!ReferenceEquals(parentT, null)) parentT.children.Remove(this);
			parentT = p;
			if (!ReferenceEquals(p, null)) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
			}
			if (gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
			else Engine.StopInactiveCoroutines();
		}

		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }
	}
}
