// Stand-in for Unity's 2D physics step (Unity 4.3, Box2D rules), top-down and without gravity:
// the scripts zero gravityScale on every body they move and simulate height themselves. Each
// step moves the bodies by velocity, stops dynamic bodies at solid colliders, pushes them out of
// solid colliders they overlap, then sends
// OnTriggerEnter2D/Stay2D/Exit2D. Colliders are axis-aligned boxes and circles in world space
// (position, lossy scale; no rotation). A collider belongs to the Rigidbody2D on its object or
// nearest ancestor (none: static). Two colliders touch only if they belong to different bodies,
// one of which is dynamic (not kinematic), and Physics2D.IgnoreLayerCollision does not ignore
// their layers; a touching pair with a trigger gets the messages, sent to the MonoBehaviours of
// both colliders' objects with the other Collider2D. Objects and components whose Destroy is
// pending are already gone here: the stand-in steps physics at the end of a frame, Unity at the
// start of the next one, after the frame's destroys.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Physics2D
	{
		sealed class Shape
		{
			internal Collider2D c;
			internal GameObject go;
			internal Rigidbody2D body;
			internal bool dynamic, trigger, circle;
			internal float x, y, hx, hy;
		}

		struct Pair : IEquatable<Pair>
		{
			internal Collider2D a, b;
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a); }
			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		// Trigger pairs touching since the last step, in the order they were found.
		static List<Pair> touching = new List<Pair>();
		static HashSet<Pair> touchingSet = new HashSet<Pair>();
		// Objects deactivated while this step's messages go out: their pending messages are dropped.
		static readonly HashSet<GameObject> gone = new HashSet<GameObject>();
		static bool dispatching;
		// Scripts whose Destroy was due before this step: Unity removes them at the end of the
		// frame, before its next physics step, so they get no messages.
		static readonly HashSet<MonoBehaviour> mute = new HashSet<MonoBehaviour>();

		internal static void Simulate(float dt)
		{
			List<Shape> shapes = new List<Shape>();
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			HashSet<Collider2D> present = new HashSet<Collider2D>();
			mute.Clear();
			foreach (GameObject g in Engine.objects.ToArray())
			{
				if (!g.activeInHierarchy || Doomed(g)) continue;
				Rigidbody2D body = null;
				for (Transform t = g.tform; t != null && body == null; t = t.par)
					foreach (Component c in t.gameObject.components)
						if (c is Rigidbody2D && !c.destroyed && !c.destroyPending) { body = (Rigidbody2D)c; break; }
				foreach (Component c in g.components)
				{
					if (c.destroyed) continue;
					if (c.destroyPending)
					{
						if (c is MonoBehaviour) mute.Add((MonoBehaviour)c);
						continue;
					}
					if (c is Rigidbody2D) bodies.Add((Rigidbody2D)c);
					Collider2D col = c as Collider2D;
					if (!(col is BoxCollider2D || col is CircleCollider2D)) continue;
					Shape s = new Shape { c = col, go = g, body = body, dynamic = body != null && !body.isKinematic, trigger = col.isTrigger };
					Place(s);
					shapes.Add(s);
					present.Add(col);
				}
			}
			foreach (Rigidbody2D rb in bodies)
			{
				Move(rb, dt, shapes);
				PushOut(rb, shapes);
			}

			List<Pair> now = new List<Pair>();
			HashSet<Pair> nowSet = new HashSet<Pair>();
			for (int i = 0; i < shapes.Count; i++)
				for (int j = i + 1; j < shapes.Count; j++)
				{
					Shape a = shapes[i], b = shapes[j];
					if (!(a.trigger || b.trigger) || !(a.dynamic || b.dynamic) || ReferenceEquals(a.body, b.body)
						|| ignored[a.go.layer, b.go.layer] || !Touch(a, b, 0f, 0f)) continue;
					Pair p = new Pair { a = a.c, b = b.c };
					now.Add(p);
					nowSet.Add(p);
				}

			List<Pair> before = touching;
			HashSet<Pair> beforeSet = touchingSet;
			touching = new List<Pair>(now);
			touchingSet = new HashSet<Pair>(now);
			gone.Clear();
			dispatching = true;
			try
			{
				// Exits first: a collider leaving one collider of a zone and entering another in the
				// same step ends inside.
				foreach (Pair p in before)
					if (!nowSet.Contains(p) && present.Contains(p.a) && present.Contains(p.b)) Send(p, "OnTriggerExit2D");
				foreach (Pair p in now) Send(p, beforeSet.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			}
			finally
			{
				dispatching = false;
				gone.Clear();
			}
		}

		/// <summary>An object became inactive (its contacts end silently, so it enters again when
		/// reactivated), lost a collider or is being destroyed (its gone colliders are missing from
		/// the next step, which drops their contacts silently).</summary>
		internal static void Forget(GameObject g)
		{
			if (g.activeInHierarchy) return;
			touching.RemoveAll(p => ReferenceEquals(p.a.go, g) || ReferenceEquals(p.b.go, g));
			touchingSet.RemoveWhere(p => ReferenceEquals(p.a.go, g) || ReferenceEquals(p.b.go, g));
			if (dispatching) gone.Add(g);
		}

		static void Send(Pair p, string message)
		{
			Deliver(p.a, p.b, message);
			Deliver(p.b, p.a, message);
		}

		static void Deliver(Collider2D self, Collider2D other, string message)
		{
			foreach (Component c in self.go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed || mute.Contains(mb)) continue;
				if (!Live(self) || !Live(other)) return;
				Engine.Call(mb, message, other);
			}
		}

		static bool Doomed(GameObject g)
		{
			for (Transform t = g.tform; t != null; t = t.par)
				if (t.gameObject.destroyPending) return true;
			return false;
		}

		static bool Live(Collider2D c) { return !c.destroyed && c.go.activeInHierarchy && !gone.Contains(c.go); }

		/// <summary>World bounds of a collider: centre flipped by a negative scale, box half sizes,
		/// circle radius scaled by the larger of |scale.x| and |scale.y|.</summary>
		static void Place(Shape s)
		{
			Vector3 p = s.go.tform.position, k = s.go.tform.lossyScale;
			BoxCollider2D box = s.c as BoxCollider2D;
			if (box != null)
			{
				s.circle = false;
				s.x = p.x + k.x * box.center.x;
				s.y = p.y + k.y * box.center.y;
				s.hx = Math.Abs(box.size.x * k.x) / 2f;
				s.hy = Math.Abs(box.size.y * k.y) / 2f;
				return;
			}
			CircleCollider2D circle = (CircleCollider2D)s.c;
			s.circle = true;
			s.x = p.x + k.x * circle.center.x;
			s.y = p.y + k.y * circle.center.y;
			s.hx = s.hy = Math.Abs(circle.radius) * Math.Max(Math.Abs(k.x), Math.Abs(k.y));
		}

		/// <summary>Whether a, shifted by (dx, dy), overlaps b; touching edges do not count.</summary>
		static bool Touch(Shape a, Shape b, float dx, float dy)
		{
			float x = a.x + dx - b.x, y = a.y + dy - b.y;
			if (Math.Abs(x) >= a.hx + b.hx || Math.Abs(y) >= a.hy + b.hy) return false;
			if (!a.circle && !b.circle) return true;
			if (a.circle && b.circle) return x * x + y * y < (a.hx + b.hx) * (a.hx + b.hx);
			Shape box = a.circle ? b : a;
			float r = a.circle ? a.hx : b.hx;
			x = Math.Max(Math.Abs(x) - box.hx, 0f);
			y = Math.Max(Math.Abs(y) - box.hy, 0f);
			return x * x + y * y < r * r;
		}

		/// <summary>Moves a body by velocity * dt. A kinematic body or one without solid
		/// colliders goes anywhere; a dynamic one moves per axis (so it slides along walls) up to
		/// the first solid collider in its way, and loses its velocity on a blocked axis.</summary>
		static void Move(Rigidbody2D rb, float dt, List<Shape> shapes)
		{
			Vector2 v = rb.velocity;
			if (v.x == 0f && v.y == 0f) return;
			List<Shape> own = new List<Shape>();
			if (!rb.isKinematic)
				foreach (Shape s in shapes)
					if (!s.trigger && ReferenceEquals(s.body, rb)) own.Add(s);
			float wx = v.x * dt, wy = v.y * dt;
			float dx = Reach(own, shapes, wx, true);
			Shift(rb, dx, 0f, shapes);
			float dy = Reach(own, shapes, wy, false);
			Shift(rb, 0f, dy, shapes);
			if (dx != wx || dy != wy) rb.velocity = new Vector2(dx != wx ? 0f : v.x, dy != wy ? 0f : v.y);
		}

		// Overlaps up to this depth count as touching, so rounding never lets a body into a wall.
		const float Slop = 0.0001f;

		/// <summary>How far the colliders in own can go by d along x (or y) before touching a solid
		/// collider in front of them. A collider they already overlap deeper than Slop does not
		/// hold them; one they merely graze across the axis neither.</summary>
		static float Reach(List<Shape> own, List<Shape> shapes, float d, bool alongX)
		{
			if (d == 0f || own.Count == 0) return d;
			float far = Math.Abs(d);
			foreach (Shape a in own)
				foreach (Shape b in shapes)
				{
					if (b.trigger || ReferenceEquals(b.body, a.body) || ignored[a.go.layer, b.go.layer]) continue;
					// The two shapes' sum: a box (hx, hy) with corners rounded by r.
					float hx = 0f, hy = 0f, r = 0f;
					if (!a.circle) { hx += a.hx; hy += a.hy; } else r += a.hx;
					if (!b.circle) { hx += b.hx; hy += b.hy; } else r += b.hx;
					float along = alongX ? b.x - a.x : b.y - a.y, across = Math.Abs(alongX ? b.y - a.y : b.x - a.x);
					float reach = alongX ? hx : hy, side = alongX ? hy : hx;
					if (across >= side + r - Slop) continue;
					if (across > side) reach += (float)Math.Sqrt(r * r - (across - side) * (across - side));
					else reach += r;
					float gap = (d > 0f ? along : -along) - reach;
					if (gap >= -Slop && gap < far) far = Math.Max(gap, 0f);
				}
			return far == Math.Abs(d) ? d : Math.Sign(d) * far;
		}

		/// <summary>Pushes a dynamic body out of each solid collider that one of its solid colliders
		/// overlaps deeper than Slop, the shortest way along x or y (a circle by its bounds).</summary>
		static void PushOut(Rigidbody2D rb, List<Shape> shapes)
		{
			if (rb.isKinematic) return;
			foreach (Shape a in shapes)
			{
				if (a.trigger || !ReferenceEquals(a.body, rb)) continue;
				foreach (Shape b in shapes)
				{
					if (b.trigger || ReferenceEquals(b.body, rb) || ignored[a.go.layer, b.go.layer] || !Touch(a, b, 0f, 0f)) continue;
					float dx = a.x - b.x, dy = a.y - b.y;
					float px = a.hx + b.hx - Math.Abs(dx), py = a.hy + b.hy - Math.Abs(dy);
					if (Math.Min(px, py) <= Slop) continue;
					if (px < py) Shift(rb, dx < 0f ? -px : px, 0f, shapes);
					else Shift(rb, 0f, dy < 0f ? -py : py, shapes);
				}
			}
		}

		static void Shift(Rigidbody2D rb, float dx, float dy, List<Shape> shapes)
		{
			if (dx == 0f && dy == 0f) return;
			Transform t = rb.go.tform;
			Vector3 p = t.position;
			t.position = new Vector3(p.x + dx, p.y + dy, p.z);
			foreach (Shape s in shapes)
				for (Transform u = s.go.tform; u != null; u = u.par)
					if (ReferenceEquals(u, t)) { Place(s); break; }
		}
	}
}
