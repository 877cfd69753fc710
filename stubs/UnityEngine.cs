// Stand-in for the Unity engine (UnityEngine, Unity 4 API): only the members that src/, example/ and tests/
// call, plus Engine, the frame loop that the host runs. No gravity, joints, collision response, rendering,
// animation clips or sound output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		internal bool gone;

		public static Object Instantiate(Object original) => Engine.Instantiate(original);
		public static void Destroy(Object obj) => Engine.Destroy(obj);
		public static void DestroyObject(Object obj) => Destroy(obj);
	}

	public class GameObject : Object
	{
		public int layer;
		public bool isStatic;
		internal bool active = true;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !gone && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Collider2D collider2D => GetComponent<Collider2D>();
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();

		/// <summary>
		/// Compares whole names only; Unity's Find also reads a '/' in the name as a path.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		/// <summary>
		/// Only sets the flag: no OnEnable or OnDisable is called, where Unity calls them.
		/// </summary>
		public void SetActive(bool value) => active = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();
		/// <summary>
		/// A method that no component has is ignored, where Unity's default logs an error.
		/// </summary>
		public void SendMessage(string methodName) => Engine.Send(this, methodName);

		/// <summary>
		/// Calls no Awake, unlike Unity, which runs Awake on a MonoBehaviour added to an active
		/// object before returning it.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public Collider2D collider2D => GetComponent<Collider2D>();
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
		public AudioSource audio => GetComponent<AudioSource>();

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		/// <summary>
		/// Includes components of inactive children, unlike Unity's default, which skips them.
		/// </summary>
		public T[] GetComponentsInChildren<T>() => GetComponents<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
		internal Component Copy() => (Component)MemberwiseClone();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine(string methodName) => Engine.StartCoroutine(this, methodName);
	}

	// Position and rotation go through the parent chain; scale is the object's own.
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal Quaternion localRotation = Quaternion.identity;
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
			set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
		}

		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		// Setting it keeps the world position and rotation.
		public Transform parent
		{
			get => _parent;
			set { Vector3 p = position; Quaternion r = rotation; Attach(value); position = p; rotation = r; }
		}

		public Vector3 eulerAngles { set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
		public void Translate(Vector3 translation) => position = position + rotation * translation;
		public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

		internal void Attach(Transform p)
		{
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 up => new Vector2(0, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

		public void Normalize() => this = normalized;
		public void Scale(Vector2 scale) { x *= scale.x; y *= scale.y; }
		public static float Angle(Vector2 from, Vector2 to) =>
			from.magnitude * to.magnitude < 1e-10f ? 0 : (float)Math.Acos(Mathf.Clamp((from.x * to.x + from.y * to.y) / (from.magnitude * to.magnitude), -1, 1)) * Mathf.Rad2Deg;
		public static Vector2 ClampMagnitude(Vector2 vector, float maxLength) => vector.magnitude > maxLength ? vector.normalized * maxLength : vector;

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => $"({x:F2}, {y:F2})";
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector3();

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized * (float)Math.Sin(angle * Mathf.Deg2Rad / 2);
			return new Quaternion(n.x, n.y, n.z, (float)Math.Cos(angle * Mathf.Deg2Rad / 2));
		}

		// Unity's order: z about forward, then x, then y.
		public static Quaternion Euler(float x, float y, float z) =>
			AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);
		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator *(Quaternion a, Quaternion b) =>
			new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public static class Mathf
	{
		public const float Rad2Deg = 57.29578f;
		public const float Deg2Rad = 0.01745329f;

		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Abs(float f) => Math.Abs(f);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static int Range(int min, int max) => random.Next(min, max); // max is excluded
		/// <summary>
		/// Never 1 here, while Unity's can be 1.
		/// </summary>
		public static float value => (float)random.NextDouble();
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public struct LayerMask
	{
		public int value;
		// The stand-in's own: the layer names that the project's settings hold; Engine.Reset sets Unity's built-in ones.
		public static readonly string[] names = new string[32];

		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		internal static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
		internal static readonly bool[,] ignoredLayers = new bool[32, 32];

		// The nearest collider on a layer in the mask that the segment crosses.
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) => new RaycastHit2D
		{
			collider = Engine.Live<Collider2D>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0)
				.Select(c => (c, at: c.Cross(start, end))).Where(h => h.at <= 1).OrderBy(h => h.at).FirstOrDefault().c
		};

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
		public static void IgnoreLayerCollision(int layer1, int layer2) => ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = true;
		internal static bool Ignores(Collider2D a, Collider2D b) => ignored.Contains((a, b)) || ignoredLayers[a.gameObject.layer, b.gameObject.layer];
	}

	// A box of the stand-in's own size, centred on its object's position.
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 size = new Vector2(1, 1);

		// The fraction of the segment a-b at which it enters the box; past 1 when it misses.
		internal float Cross(Vector2 a, Vector2 b)
		{
			// Only the object's position places the box; its rotation and scale neither turn nor
			// stretch it, unlike a Unity box collider.
			Vector2 c = transform.position;
			float enter = 0, exit = 1;
			foreach (var (from, along, half) in new[] { (a.x - c.x, b.x - a.x, size.x / 2), (a.y - c.y, b.y - a.y, size.y / 2) })
			{
				if (along == 0) { if (Math.Abs(from) > half) return 2; continue; }
				float t1 = (-half - from) / along, t2 = (half - from) / along;
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			return enter <= exit ? enter : 2;
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 normal;
	}

	public class Collision2D
	{
		public GameObject gameObject;
		public ContactPoint2D[] contacts;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularDrag;
		public float mass = 1;
		internal Vector2 force;

		public void AddForce(Vector2 force) => this.force = this.force + force;
		public void AddTorque(float torque) { } // the stand-in does not rotate bodies
	}

	// Data only: the stand-in solves no joints.
	public class HingeJoint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public Vector2 anchor;
		public Vector2 connectedAnchor;
	}

	public struct Bounds
	{
		public Vector3 size;
	}

	public class SpriteRenderer : Component
	{
		public Bounds bounds;
		MaterialPropertyBlock block = new MaterialPropertyBlock();

		public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties;
		public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.textures = block.textures;
	}

	public class MaterialPropertyBlock
	{
		internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public void AddTexture(string name, Texture value) => textures[name] = value;
		public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public readonly List<AudioClip> played = new List<AudioClip>(); // the stand-in's read-back

		public void PlayOneShot(AudioClip clip) => played.Add(clip);
	}

	public class Animator : Behaviour
	{
		public string played; // the stand-in's read-back: the state last played
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void Play(string stateName) => played = stateName;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public void SetBool(string name, bool value) => parameters[name] = value;
		/// <summary>
		/// A parameter never set reads as 0 or false, where Unity warns that it does not exist.
		/// </summary>
		public float GetFloat(string name) => (float)parameters.GetValueOrDefault(name, 0f);
		public bool GetBool(string name) => (bool)parameters.GetValueOrDefault(name, false);
	}

	public class RequireComponentAttribute : Attribute
	{
		public RequireComponentAttribute(Type requiredComponent) { }
	}

	public class HideInInspectorAttribute : Attribute { }

	// The stand-in's own engine loop (not Unity API): the host builds a scene, then calls Step once a frame.
	public static class Engine
	{
		public const float step = 0.02f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float resumeAt;
			public int frame;
		}

		// An empty scene at time 0 with Unity's built-in layer names.
		public static void Reset()
		{
			objects.Clear();
			routines.Clear();
			touching.Clear();
			Physics2D.ignored.Clear();
			Array.Clear(Physics2D.ignoredLayers);
			Array.Clear(LayerMask.names);
			new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }.CopyTo(LayerMask.names, 0);
			Time.time = 0;
			Time.frameCount = 0;
		}

		// One frame of 0.02 s: Start, FixedUpdate, physics, Update, coroutines, then the clock.
		public static void Step()
		{
			// FixedUpdate and physics run exactly once a frame, where Unity may run them zero or
			// several times; LateUpdate is never called.
			foreach (MonoBehaviour b in Behaviours(false))
				if (!b.gone) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in Behaviours(true))
				if (!b.gone) Call(b, "FixedUpdate");
			Physics();
			foreach (MonoBehaviour b in Behaviours(true))
				if (!b.gone) Call(b, "Update");
			foreach (Routine r in routines.ToArray())
				if (r.owner.gone || r.frame < Time.frameCount && r.resumeAt <= Time.time && !Advance(r))
					routines.Remove(r);
			Time.time += step;
			Time.frameCount++;
		}

		internal static List<T> Live<T>() where T : Component =>
			objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).Where(c => (c as Behaviour)?.enabled != false).ToList();

		static List<MonoBehaviour> Behaviours(bool started) => Live<MonoBehaviour>().Where(b => b.started == started).ToList();

		static object Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m?.Invoke(b, m.GetParameters().Length == 0 ? null : args);
		}

		// A message to every MonoBehaviour on the object.
		internal static void Send(GameObject go, string name, params object[] args)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
				if (!b.gone && b.enabled) Call(b, name, args);
		}

		internal static void StartCoroutine(MonoBehaviour owner, string methodName)
		{
			Routine r = new Routine { owner = owner, body = (IEnumerator)Call(owner, methodName) };
			if (Advance(r)) routines.Add(r);
		}

		static bool Advance(Routine r)
		{
			if (!r.body.MoveNext()) return false;
			r.resumeAt = Time.time + ((r.body.Current as WaitForSeconds)?.seconds ?? 0);
			r.frame = Time.frameCount;
			return true;
		}

		// Velocities, then box overlaps: a pair that starts to overlap gets OnTriggerEnter2D, or else
		// OnCollisionEnter2D; a colliding pair that stops, or whose other side is gone, gets OnCollisionExit2D.
		static void Physics()
		{
			foreach (Rigidbody2D rb in Live<Rigidbody2D>())
			{
				rb.velocity = rb.velocity + rb.force * (step / rb.mass);
				rb.force = Vector2.zero;
				rb.transform.position = rb.transform.position + (Vector3)(rb.velocity * step);
			}
			List<Collider2D> cs = Live<Collider2D>();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cs.Count; i++)
				for (int j = i + 1; j < cs.Count; j++)
				{
					Collider2D a = cs[i], b = cs[j];
					if (a.gameObject == b.gameObject || a.rigidbody2D == null && b.rigidbody2D == null || Physics2D.Ignores(a, b)) continue;
					Vector2 d = a.transform.position - b.transform.position;
					float ox = (a.size.x + b.size.x) / 2 - Math.Abs(d.x), oy = (a.size.y + b.size.y) / 2 - Math.Abs(d.y);
					if (ox <= 0 || oy <= 0 || !now.Add((a, b)) || touching.Contains((a, b)) || a.gone || b.gone) continue;
					if (a.isTrigger || b.isTrigger)
					{
						Send(a.gameObject, "OnTriggerEnter2D", b);
						Send(b.gameObject, "OnTriggerEnter2D", a);
						continue;
					}
					// One contact, its normal along the axis of least overlap, pointing toward the receiver.
					Vector2 n = ox < oy ? new Vector2(Math.Sign(d.x), 0) : new Vector2(0, Math.Sign(d.y));
					Send(a.gameObject, "OnCollisionEnter2D", Hit(b, n));
					Send(b.gameObject, "OnCollisionEnter2D", Hit(a, -n));
				}
			// Triggers get no OnTriggerExit2D and no pair gets Stay messages, both of which Unity
			// sends.
			foreach (var (a, b) in touching.Where(p => !now.Contains(p) && !p.Item1.isTrigger && !p.Item2.isTrigger))
			{
				Send(a.gameObject, "OnCollisionExit2D", Hit(b));
				Send(b.gameObject, "OnCollisionExit2D", Hit(a));
			}
			touching = now;
		}

		static Collision2D Hit(Collider2D other, params Vector2[] normals) =>
			new Collision2D { gameObject = other.gameObject, contacts = normals.Select(n => new ContactPoint2D { normal = n }).ToArray() };

		// A copy of a GameObject with its children and components, field values copied; references into the
		// copied hierarchy point at the copies. For a component, the copy's component.
		internal static Object Instantiate(Object original)
		{
			Component c = original as Component;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = Clone(c == null ? (GameObject)original : c.gameObject, null, map);
			copy.name += "(Clone)";
			// Only references held directly in fields are redirected to the copies; elements of
			// arrays and lists still point at the originals, where Unity remaps those too.
			foreach (Component k in map.Values.OfType<Component>())
				for (Type t = k.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(k) is object v && map.ContainsKey(v)) f.SetValue(k, map[v]);
			return c == null ? copy : (Object)map[c];
		}

		static GameObject Clone(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			// A copied root is always active, unlike Unity, whose copy keeps the original's active
			// state.
			GameObject go = new GameObject(original.name) { layer = original.layer, isStatic = original.isStatic, active = parent == null || original.active };
			go.transform.Attach(parent);
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			go.transform.localScale = original.transform.localScale;
			map[original] = go;
			map[original.transform] = go.transform;
			foreach (Component c in original.components.Where(c => !(c is Transform)))
			{
				// MemberwiseClone copies every field, private and unserialized ones too, and the
				// copy shares the original's lists; Unity copies only serialized fields.
				Component k = c.Copy();
				map[c] = k;
				k.gameObject = go;
				go.components.Add(k);
			}
			foreach (Transform child in original.transform.children)
				Clone(child.gameObject, go.transform, map);
			return go;
		}

		// Takes an object with its children, or a component, out of the scene at once.
		internal static void Destroy(Object obj)
		{
			// Unity instead delays destruction until after the current update loop.
			obj.gone = true;
			if (obj is Component c) { c.gameObject.components.Remove(c); return; }
			GameObject go = (GameObject)obj;
			foreach (Transform child in go.transform.children.ToArray())
				Destroy(child.gameObject);
			go.transform.Attach(null);
			go.components.ForEach(k => k.gone = true);
			objects.Remove(go);
		}
	}
}
