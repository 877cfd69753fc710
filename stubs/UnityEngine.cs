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

		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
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

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !gone && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy); }
		public void SetActive(bool value) { active = value; }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { Engine.Send(this, methodName); }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return GetComponents<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray(); }
		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine(string methodName) { Engine.StartCoroutine(this, methodName); }
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal Quaternion localRotation = Quaternion.identity;
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		/// <summary>Setting it keeps the world position and rotation.</summary>
		public Transform parent
		{
			get { return _parent; }
			set { Vector3 p = position; Quaternion r = rotation; Attach(value); position = p; rotation = r; }
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition); }
			set
			{
				if (_parent == null) { localPosition = value; return; }
				Vector3 p = Quaternion.Inverse(_parent.rotation) * (value - _parent.position), s = _parent.lossyScale;
				localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
		Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

		public void Translate(Vector3 translation) { position = position + rotation * translation; }
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }

		internal void Attach(Transform p)
		{
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 up { get { return new Vector2(0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public void Normalize() { this = normalized; }
		public void Scale(Vector2 scale) { x *= scale.x; y *= scale.y; }

		public static float Angle(Vector2 from, Vector2 to)
		{
			float d = from.magnitude * to.magnitude;
			return d < 1e-10f ? 0 : (float)Math.Acos(Mathf.Clamp((from.x * to.x + from.y * to.y) / d, -1, 1)) * Mathf.Rad2Deg;
		}

		public static Vector2 ClampMagnitude(Vector2 vector, float maxLength) { return vector.magnitude > maxLength ? vector.normalized * maxLength : vector; }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return string.Format("({0:F2}, {1:F2})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : new Vector3(); } }

		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double half = angle * Mathf.Deg2Rad / 2;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		/// <summary>Unity's order: z about forward, then x, then y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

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

		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		/// <summary>max is excluded.</summary>
		public static int Range(int min, int max) { return random.Next(min, max); }
		public static float value { get { return (float)random.NextDouble(); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public struct LayerMask
	{
		public int value;

		/// <summary>The stand-in's own: the project's layer names, as its settings hold them; Engine.Reset sets Unity's built-in ones.</summary>
		public static readonly string[] names = new string[32];

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		internal static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
		internal static readonly bool[,] ignoredLayers = new bool[32, 32];

		/// <summary>The nearest collider on a layer in the mask that the segment crosses.</summary>
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			RaycastHit2D hit = new RaycastHit2D();
			float nearest = float.MaxValue;
			foreach (Collider2D c in Engine.Live<Collider2D>())
			{
				float t = (layerMask & 1 << c.gameObject.layer) == 0 ? float.MaxValue : c.Cross(start, end);
				if (t < nearest) { nearest = t; hit.collider = c; }
			}
			return hit;
		}

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
		public static void IgnoreLayerCollision(int layer1, int layer2) { ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = true; }
		internal static bool Ignores(Collider2D a, Collider2D b) { return ignored.Contains((a, b)) || ignoredLayers[a.gameObject.layer, b.gameObject.layer]; }
	}

	/// <summary>A box of the stand-in's own size, centred on its object's position.</summary>
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 size = new Vector2(1, 1);

		/// <summary>The fraction of the segment a-b at which it enters the box, or float.MaxValue.</summary>
		internal float Cross(Vector2 a, Vector2 b)
		{
			Vector2 c = transform.position;
			float enter = 0, exit = 1;
			foreach (var (from, along, half) in new[] { (a.x - c.x, b.x - a.x, size.x / 2), (a.y - c.y, b.y - a.y, size.y / 2) })
			{
				if (along == 0) { if (Math.Abs(from) > half) return float.MaxValue; continue; }
				float t1 = (-half - from) / along, t2 = (half - from) / along;
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			return enter <= exit ? enter : float.MaxValue;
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

		public void AddForce(Vector2 force) { this.force = this.force + force; }
		/// <summary>The stand-in has no rotation: torque is taken and dropped.</summary>
		public void AddTorque(float torque) { }
	}

	/// <summary>Data only: the stand-in solves no joints.</summary>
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

		public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties; }
		public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.textures = block.textures; }
	}

	public class MaterialPropertyBlock
	{
		internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public void AddTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; textures.TryGetValue(name, out t); return t; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		/// <summary>The stand-in's read-back: every clip played, in order.</summary>
		public readonly List<AudioClip> played = new List<AudioClip>();

		public void PlayOneShot(AudioClip clip) { played.Add(clip); }
	}

	public class Animator : Behaviour
	{
		/// <summary>The stand-in's read-back: the state last played.</summary>
		public string played;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void Play(string stateName) { played = stateName; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponentAttribute : Attribute
	{
		public RequireComponentAttribute(Type requiredComponent) { }
	}

	public class HideInInspectorAttribute : Attribute { }

	/// <summary>
	/// The stand-in's own engine loop (not Unity API): the host builds a scene, then calls Step once a frame.
	/// </summary>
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

		/// <summary>An empty scene at time 0 with Unity's built-in layer names.</summary>
		public static void Reset()
		{
			objects.Clear();
			routines.Clear();
			touching.Clear();
			Physics2D.ignored.Clear();
			Array.Clear(Physics2D.ignoredLayers, 0, 32 * 32);
			Array.Clear(LayerMask.names, 0, 32);
			new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }.CopyTo(LayerMask.names, 0);
			Time.time = 0;
			Time.frameCount = 0;
		}

		/// <summary>One frame of 0.02 s: Start, FixedUpdate, physics, Update, coroutines, then the clock.</summary>
		public static void Step()
		{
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

		internal static List<T> Live<T>() where T : Component
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).Where(c => !(c is Behaviour) || (c as Behaviour).enabled).ToList();
		}

		static List<MonoBehaviour> Behaviours(bool started) { return Live<MonoBehaviour>().Where(b => b.started == started).ToList(); }

		static object Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m == null ? null : m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
		}

		/// <summary>A message to every MonoBehaviour on the object.</summary>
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
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
			r.frame = Time.frameCount;
			return true;
		}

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
			foreach (var (a, b) in touching)
				if (!now.Contains((a, b)) && !a.isTrigger && !b.isTrigger)
				{
					Send(a.gameObject, "OnCollisionExit2D", Hit(b));
					Send(b.gameObject, "OnCollisionExit2D", Hit(a));
				}
			touching = now;
		}

		static Collision2D Hit(Collider2D other, params Vector2[] normals)
		{
			return new Collision2D { gameObject = other.gameObject, contacts = normals.Select(n => new ContactPoint2D { normal = n }).ToArray() };
		}

		/// <summary>Copies a GameObject with its children and components; references into the copy point at the copies.</summary>
		internal static Object Instantiate(Object original)
		{
			Component c = original as Component;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = Clone(c == null ? (GameObject)original : c.gameObject, null, map);
			copy.name += "(Clone)";
			foreach (Component k in map.Values.OfType<Component>())
				for (Type t = k.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object v = f.GetValue(k);
						if (v != null && map.ContainsKey(v)) f.SetValue(k, map[v]);
					}
			return c == null ? copy : (Object)map[c];
		}

		static GameObject Clone(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(original.name) { layer = original.layer, isStatic = original.isStatic, active = parent == null || original.active };
			go.transform.Attach(parent);
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			go.transform.localScale = original.transform.localScale;
			map[original] = go;
			map[original.transform] = go.transform;
			foreach (Component c in original.components.Where(c => !(c is Transform)))
			{
				Component k = c.Copy();
				k.gameObject = go;
				go.components.Add(k);
				map[c] = k;
			}
			foreach (Transform child in original.transform.children)
				Clone(child.gameObject, go.transform, map);
			return go;
		}

		internal static void Destroy(Object obj)
		{
			obj.gone = true;
			Component c = obj as Component;
			if (c != null) { c.gameObject.components.Remove(c); return; }
			GameObject go = (GameObject)obj;
			foreach (Transform child in go.transform.children.ToArray())
				Destroy(child.gameObject);
			go.transform.Attach(null);
			foreach (Component k in go.components)
				k.gone = true;
			objects.Remove(go);
		}
	}
}
