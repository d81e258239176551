// The stand-in's host side: what Unity's player does around the scripts. It keeps the scene,
// sends the engine messages (Awake, OnEnable, Start, Update, LateUpdate, triggers), runs
// coroutines, feeds input and steps simulated time by a fixed 1/60 s per frame. The start and
// the tests drive it; the scripts never call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		internal static double Now;
		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; set; }
		/// <summary>Lines the game printed, in order; the host takes them out.</summary>
		public static readonly List<string> Printed = new List<string>();
		/// <summary>Exceptions thrown by the scripts' messages; the engine logs them and goes on.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static Camera mainCam;

		/// <summary>Empties the scene and starts time, input and random numbers anew.</summary>
		public static void Reset(int seed)
		{
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); toDestroy.Clear();
			Printed.Clear(); Errors.Clear();
			mainCam = null; Now = 0; FrameCount = 0; QuitRequested = false;
			Random.rng = new System.Random(seed);
			Input.held.Clear(); Input.last.Clear(); Input.axes.Clear();
			Physics2D.ignored = new bool[32, 32];
			PlayerPrefs.Reload();
		}

		/// <summary>A blank placeholder asset (sprite, clip, font, material).</summary>
		public static T Blank<T>(string name) where T : Object
		{
			T a = (T)Activator.CreateInstance(typeof(T), true);
			a.name = name;
			return a;
		}

		public static void SetAxis(string name, float value) { Input.axes[name] = value; }

		/// <summary>Runs one frame with these keys held: input, Update, coroutines, LateUpdate,
		/// physics step with trigger messages, then the deferred destroys.</summary>
		public static void Step(IEnumerable<string> keys)
		{
			HashSet<string> t = Input.last; Input.last = Input.held; Input.held = t;
			Input.held.Clear();
			if (keys != null) Input.held.UnionWith(keys);
			FrameCount++;
			Now = FrameCount * (double)FrameTime;
			RunStarts();
			// No FixedUpdate message is sent by this stub, unlike Unity, which calls FixedUpdate
			// on scripts at a fixed timestep.
			Send("Update");
			RunCoroutines();
			RunStarts();
			Send("LateUpdate");
			RunStarts();
			Physics2D.Simulate(FrameTime);
			DestroyPending();
		}

		/// <summary>The visible screen texts: active GUITexts, top to bottom, left to right.</summary>
		public static List<GUIText> VisibleTexts()
		{
			List<GUIText> l = new List<GUIText>();
			foreach (GameObject g in objects)
			{
				GUIText t = g.GetComponent<GUIText>();
				if (t && g.activeInHierarchy) l.Add(t);
			}
			l.Sort((a, b) =>
			{
				Vector3 p = a.transform.position, q = b.transform.position;
				int c = Math.Round(q.y, 3).CompareTo(Math.Round(p.y, 3));
				return c != 0 ? c : p.x.CompareTo(q.x);
			});
			return l;
		}

		internal static void Print(object message) { Printed.Add(message == null ? "Null" : message.ToString()); }

		internal static Camera MainCamera()
		{
			// Only the object's activity and tag are checked, because the stub's cameras have no
			// enabled flag; Unity's Camera.main also passes over disabled cameras.
			if (mainCam && mainCam.gameObject.activeInHierarchy && mainCam.gameObject.tag == "MainCamera") return mainCam;
			mainCam = null;
			foreach (GameObject g in objects)
			{
				Camera c = g.GetComponent<Camera>();
				if (c && g.tag == "MainCamera" && g.activeInHierarchy) return mainCam = c;
			}
			return null;
		}

		internal static void Register(GameObject g)
		{
			g.inScene = true;
			objects.Add(g);
			foreach (Component c in g.components)
				if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
		}

		internal static Component AddComponent(GameObject g, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = g;
			Prefab.SerializedDefaults(c);
			g.components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && g.inScene)
			{
				behaviours.Add(mb);
				if (g.activeInHierarchy) Wake(mb);
			}
			return c;
		}

		/// <summary>After an object's active state or parent changed: wakes what became active,
		/// stops the coroutines of what became inactive.</summary>
		internal static void ActiveChanged(GameObject g, bool was)
		{
			if (!g.inScene) return;
			bool now = g.activeInHierarchy;
			if (now && !was) Activate(g);
			else if (was && !now) Deactivate(g);
		}

		static void Activate(GameObject g)
		{
			if (!g.active) return;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour && g.activeInHierarchy) Wake((MonoBehaviour)c);
			foreach (Transform t in g.tform.children.ToArray())
				if (t.gameObject.activeInHierarchy) Activate(t.gameObject);
		}

		/// <summary>
		/// No OnDisable message is sent here, unlike Unity, which calls OnDisable on each enabled
		/// script of an object that becomes inactive; this stub only drops the object's coroutines
		/// and physics contacts.
		/// </summary>
		static void Deactivate(GameObject g)
		{
			coroutines.RemoveAll(co => co.owner.go == g);
			Physics2D.Forget(g);
			foreach (Transform t in g.tform.children.ToArray())
				if (t.gameObject.active) Deactivate(t.gameObject);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.go.activeInHierarchy) Call(mb, "OnEnable");
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started || !mb.awoken || mb.destroyed || mb.destroyPending || !mb.go.activeInHierarchy) continue;
				mb.started = true;
				Call(mb, "Start");
			}
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, message);
		}

		internal static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name) { m = mi; break; }
			methods[key] = m;
			return m;
		}

		internal static object Call(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo m = Method(mb.GetType(), message);
			if (m == null) return null;
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Errors.Add(e.InnerException);
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, string name)
		{
			// On an inactive object this stub silently returns null, unlike Unity, which also
			// refuses to start the coroutine but logs an error.
			if (!mb.go.activeInHierarchy) return null;
			IEnumerator routine = Call(mb, name) as IEnumerator;
			if (routine == null) return null;
			Coroutine co = new Coroutine { owner = mb, routine = routine };
			if (Advance(co)) coroutines.Add(co);
			return co;
		}

		/// <summary>Runs a coroutine to its next yield; false when it has ended.</summary>
		static bool Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) return false;
			}
			catch (Exception e)
			{
				Errors.Add(e);
				return false;
			}
			// Any yielded value other than WaitForSeconds waits one frame in this stub, unlike
			// Unity, which waits for a yielded Coroutine to finish before resuming.
			WaitForSeconds w = co.routine.Current as WaitForSeconds;
			co.wake = Now + (w == null ? 0.0 : w.seconds) - 1e-6;
			if (w == null) co.wake = Now + FrameTime / 2;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.wake > Now || !coroutines.Contains(co)) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy || !Advance(co)) coroutines.Remove(co);
			}
		}

		internal static void Destroy(Object obj)
		{
			if (!obj || obj.destroyPending) return;
			obj.destroyPending = true;
			toDestroy.Add(obj);
		}

		static void DestroyPending()
		{
			while (toDestroy.Count > 0)
			{
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				GameObject g = o as GameObject;
				if (g != null)
				{
					bool was = g.activeInHierarchy;
					if (g.tform.par != null) g.tform.par.children.Remove(g.tform);
					g.tform.par = null;
					Kill(g, was);
				}
				else if (o is Component && !o.destroyed)
				{
					Component c = (Component)o;
					c.destroyed = true;
					c.go.components.Remove(c);
					behaviours.Remove(c as MonoBehaviour);
					coroutines.RemoveAll(co => co.owner == c);
					if (c is Collider2D) Physics2D.Forget(c.go);
				}
			}
		}

		/// <summary>
		/// Destroyed scripts get no OnDisable or OnDestroy message in this stub, unlike Unity,
		/// which sends OnDestroy to scripts that had been awoken.
		/// </summary>
		static void Kill(GameObject g, bool wasActive)
		{
			if (wasActive) Deactivate(g);
			g.destroyed = true;
			objects.Remove(g);
			foreach (Component c in g.components)
			{
				c.destroyed = true;
				if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
			}
			foreach (Transform t in g.tform.children.ToArray()) Kill(t.gameObject, false);
		}
	}
}
