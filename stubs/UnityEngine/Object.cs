// Stand-in for Unity's object model: Object, GameObject, Component, Transform and MonoBehaviour,
// with the lifecycle the scripts rely on (see Engine.cs for the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed, destroyPending;
		public string name { get; set; }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object exists) { return !Dead(exists); }
		public static bool operator ==(Object x, Object y)
		{
			if (Dead(x) || Dead(y)) return Dead(x) && Dead(y);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// This stub returns only the name, unlike Unity, whose ToString adds the type in brackets,
		/// as in Player (UnityEngine.GameObject).
		/// </summary>
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return Prefab.Instantiate(original); }
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tform;
		internal bool active = true, inScene;
		internal Prefab prefab;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			tform = new Transform();
			tform.gameObject = this;
			components.Add(tform);
			tag = "Untagged";
			if (inScene) Engine.Register(this);
		}

		public Transform transform { get { return tform; } }
		public string tag { get; set; }
		public int layer { get; set; }
		public bool activeSelf { get { return active; } }
		internal bool activeInHierarchy { get { return active && !destroyed && (tform.parent == null || tform.parent.gameObject.activeInHierarchy); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }
		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed) return (T)c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			List<T> l = new List<T>();
			foreach (Component c in components)
				if (c is T && !c.destroyed) l.Add((T)c);
			return l.ToArray();
		}
		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Engine.ActiveChanged(this, was);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } internal set { go = value; } }
		public Transform transform { get { return go.tform; } }
		public string tag { get { return go.tag; } }
		public Rigidbody2D rigidbody2D { get { return go.GetComponent<Rigidbody2D>(); } }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform par;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		Vector3 scale = new Vector3(1f, 1f, 1f);

		public Vector3 localScale { get { return scale; } set { scale = value; } }
		internal Vector3 lossyScale
		{
			get
			{
				if (par == null) return scale;
				Vector3 p = par.lossyScale;
				return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
			}
		}
		public Vector3 position
		{
			get
			{
				if (par == null) return localPosition;
				Vector3 p = par.position, s = par.lossyScale;
				return new Vector3(p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + s.z * localPosition.z);
			}
			set
			{
				if (par == null) { localPosition = value; return; }
				Vector3 p = par.position, s = par.lossyScale;
				localPosition = new Vector3(Div(value.x - p.x, s.x), Div(value.y - p.y, s.y), Div(value.z - p.z, s.z));
			}
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		/// <summary>Setting the parent keeps the world position and scale, as in the engine.</summary>
		public Transform parent
		{
			get { return par; }
			set
			{
				if (value == par) return;
				Vector3 pos = position, world = lossyScale;
				bool was = gameObject.activeInHierarchy;
				if (par != null) par.children.Remove(this);
				par = value;
				if (par != null) par.children.Add(this);
				Vector3 ps = par == null ? new Vector3(1f, 1f, 1f) : par.lossyScale;
				scale = new Vector3(ps.x == 0f ? scale.x : world.x / ps.x, ps.y == 0f ? scale.y : world.y / ps.y, ps.z == 0f ? scale.z : world.z / ps.z);
				position = pos;
				Engine.ActiveChanged(gameObject, was);
			}
		}
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}

	/// <summary>
	/// Behaviour has no enabled property in this stub, so a script cannot be switched off by
	/// itself; in Unity a disabled Behaviour gets no Start, Update or OnEnable.
	/// </summary>
	public class Behaviour : Component { }

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double wake;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(string methodName) { return Engine.StartCoroutine(this, methodName); }
		/// <summary>
		/// This stub stores the message in Engine.Printed for the host to take out, unlike Unity,
		/// where print writes it to the log.
		/// </summary>
		public static void print(object message) { Engine.Print(message); }
	}
}
