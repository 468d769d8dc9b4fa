// Stand-in for the game engine's (UnityEngine) scene objects: Object, GameObject, Component, MonoBehaviour, Transform, renderers, colliders, Camera, audio.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool bDestroyed;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.bDestroyed;
			bool bn = (object)b == null || b.bDestroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object o) { if ((object)o != null) Engine.PendingDestroy.Add(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
			if (go != null) go.bKeepOnLoad = true;
		}

		/// <summary>Copies a game object with its children and components (fields copied shallowly), at the original's world position and rotation.</summary>
		public static Object Instantiate(Object o)
		{
			GameObject go = o as GameObject;
			// Anything other than a game object comes back as the same instance in this stub,
			// whereas Unity's Instantiate returns a copy of it.
			if (go == null) return o;
			// The copy keeps the original's name in this stub, whereas Unity appends "(Clone)" to
			// it.
			GameObject copy = go.Clone(null);
			copy.transform.position = go.transform.position;
			copy.transform.rotation = go.transform.rotation;
			return copy;
		}

		internal virtual void OnDestroyed() { }
	}

	public class GameObject : Object
	{
		internal List<Component> Components = new List<Component>();
		internal bool bActive = true;
		internal bool bKeepOnLoad;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			Components.Add(transform);
			Engine.Objects.Add(this);
		}

		public bool activeSelf { get { return bActive; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.bActive) return false;
				return !bDestroyed;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		/// <summary>
		/// Only the flag changes in this stub, whereas Unity runs OnEnable or OnDisable on the
		/// object's scripts at once. A script added while its object was inactive gets Awake from
		/// the frame loop on the first frame it runs.
		/// </summary>
		public void SetActive(bool value) { bActive = value; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			Components.Add(c);
			c.OnAdded();
			return c;
		}
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type type)
		{
			foreach (Component c in Components)
				if (!c.bDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : class
		{
			return Components.Where(c => !c.bDestroyed).OfType<T>().ToArray();
		}

		/// <summary>The first active object with this name ("a/b" looks for child b of a).</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.Objects.ToArray())
			{
				if (go.bDestroyed || !go.activeInHierarchy || go.name != path[0]) continue;
				Transform t = go.transform;
				for (int i = 1; i < path.Length && t != null; i++) t = t.Find(path[i]);
				if (t != null) return t.gameObject;
			}
			return null;
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.tag = tag;
			copy.layer = layer;
			copy.bActive = bActive;
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in Components)
			{
				if (c is Transform || c.bDestroyed) continue;
				Component cc = c.CloneFor(copy);
				copy.Components.Add(cc);
				cc.OnAdded();
			}
			foreach (Transform child in transform.Children.ToArray())
				child.gameObject.Clone(copy.transform);
			return copy;
		}

		internal override void OnDestroyed()
		{
			foreach (Transform child in transform.Children.ToArray()) Engine.DestroyNow(child.gameObject);
			foreach (Component c in Components.ToArray()) Engine.DestroyNow(c);
			if (transform.parent != null) transform.parent.Children.Remove(transform);
			Engine.Objects.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Camera camera { get { return gameObject.camera; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

		internal virtual void OnAdded() { }
		internal virtual Component CloneFor(GameObject owner)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = owner;
			return c;
		}
		internal override void OnDestroyed() { gameObject.Components.Remove(this); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field in this stub, so setting it runs no OnEnable or OnDisable as
		/// Unity's property does. The frame loop simply skips disabled scripts.
		/// </summary>
		public bool enabled = true;
	}

	/// <summary>
	/// A game script. Awake runs when it is added, Start before its first Update, then Update and LateUpdate each
	/// frame while its object is active and it is enabled; coroutines run once a frame after Update.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool bStarted;
		internal bool bAwoken;

		internal override void OnAdded()
		{
			Engine.Behaviours.Add(this);
			if (gameObject.activeInHierarchy) Engine.Awake(this);
		}
		internal override Component CloneFor(GameObject owner)
		{
			MonoBehaviour c = (MonoBehaviour)base.CloneFor(owner);
			c.bStarted = false;
			c.bAwoken = false;
			return c;
		}
		internal override void OnDestroyed()
		{
			// OnDestroy runs here even for a script that was never awoken, whereas Unity calls it
			// only for objects that have been active.
			Engine.Call(this, "OnDestroy");
			Engine.Behaviours.Remove(this);
			Engine.Coroutines.RemoveAll(c => c.Owner == this);
			base.OnDestroyed();
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			Engine.Coroutines.Add(c);
			c.Step();
			return c;
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal List<Transform> Children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the world position, as in the engine.</summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 pos = position;
				Vector3 scale = lossyScale;
				Quaternion rot = rotation;
				if (_parent != null) _parent.Children.Remove(this);
				_parent = value;
				if (_parent != null) _parent.Children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Inverse(_parent.rotation) * value; }
		}
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}
		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space space)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (space == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 euler, Space space)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void RotateAroundLocal(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis); }

		public Transform GetChild(int i) { return Children[i]; }
		/// <summary>
		/// This searches only direct children, by exact name, whereas Unity's Transform.Find also
		/// takes a path such as "a/b" down the hierarchy.
		/// </summary>
		public Transform Find(string name) { return Children.FirstOrDefault(c => c.name == name); }
		public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }

		internal override Component CloneFor(GameObject owner) { throw new InvalidOperationException(); }
		internal override void OnDestroyed() { }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material _material;
		/// <summary>
		/// This gives a blank material created on first use, whereas Unity returns the renderer's
		/// own copy of its shared material.
		/// </summary>
		public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh = new Mesh(); }

	public class LineRenderer : Renderer
	{
		public Vector3[] Positions = new Vector3[0];
		public float StartWidth, EndWidth;
		public Color StartColor = Color.white, EndColor = Color.white;
		public void SetWidth(float start, float end) { StartWidth = start; EndWidth = end; }
		public void SetColors(Color start, Color end) { StartColor = start; EndColor = end; }
		public void SetVertexCount(int count) { Array.Resize(ref Positions, count); }
		public void SetPosition(int index, Vector3 position) { Positions[index] = position; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		/// <summary>The world-space box the collider covers (min and max corners).</summary>
		internal virtual bool Box(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
		internal bool BoxFrom(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = Vector3.Scale(size, transform.lossyScale) / 2;
			s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			min = c - s;
			max = c + s;
			return true;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override bool Box(out Vector3 min, out Vector3 max) { return BoxFrom(center, size, out min, out max); }
	}
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override bool Box(out Vector3 min, out Vector3 max)
		{
			min = max = Vector3.zero;
			if (sharedMesh == null || sharedMesh.vertices == null || sharedMesh.vertices.Length == 0) return false;
			Vector3 lo = sharedMesh.vertices[0], hi = lo;
			foreach (Vector3 v in sharedMesh.vertices)
			{
				lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
				hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
			}
			// Ray hits use the mesh's bounding box, made at least one unit deep, whereas Unity
			// tests the mesh's triangles. A flat mesh is hit anywhere inside that box.
			return BoxFrom((lo + hi) / 2, new Vector3(hi.x - lo.x, hi.y - lo.y, Math.Max(hi.z - lo.z, 1)), out min, out max);
		}
	}

	/// <summary>An orthographic camera looking along +z; the screen is Screen.width x Screen.height pixels.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5;
		public float depth;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// This always maps as an orthographic camera facing +z, ignoring the orthographic field
		/// and the camera's rotation, both of which Unity honours.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			return new Vector3((p.x - c.x) / halfW * Screen.width / 2 + Screen.width / 2f,
				(p.y - c.y) / halfH * Screen.height / 2 + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			return new Vector3((s.x - Screen.width / 2f) / (Screen.width / 2f) * halfW + c.x,
				(s.y - Screen.height / 2f) / (Screen.height / 2f) * halfH + c.y, c.z + s.z);
		}
	}

	/// <summary>Plays nothing: keeps what is set on it, and how long the current clip is "playing".</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, dopplerLevel = 1, maxDistance = 500;
		public bool loop;
		public AudioRolloffMode rolloffMode;
		float EndTime = -1;
		public bool isPlaying { get { return EndTime >= 0 && (loop || Time.time < EndTime); } }
		public void Play() { EndTime = clip == null ? -1 : Time.time + clip.length; }
		public void Stop() { EndTime = -1; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 at) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 at, float v) { }
	}
}
