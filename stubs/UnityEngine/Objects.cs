// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Base of everything the engine owns; a destroyed object compares equal to null.
	/// </summary>
	public class Object
	{
		private static int _nextId;
		private readonly int _id = ++_nextId;
		internal bool _destroyed;
		[SerializeField] private string m_Name = "";

		public virtual string name { get => m_Name; set => m_Name = value; }

		public int GetInstanceID() => _id;

		private static bool IsNull(Object o) => o is null || o._destroyed;

		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => _id;
		/// <summary>
		/// Gives the bare name, while Unity's ToString also adds the type in parentheses.
		/// </summary>
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null, false);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
			=> Cloner.Clone(original, null, t => { t.position = position; t.rotation = rotation; }, false);

		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
			Cloner.Clone(original, parent, null, !instantiateInWorldSpace);

		/// <summary>
		/// Takes effect at the end of the frame (or after t seconds).
		/// </summary>
		public static void Destroy(Object obj, float t = 0) => Engine.QueueDestroy(obj, t);

		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
	}

	/// <summary>
	/// Makes a private field serialized (and so copied by Instantiate and set by scene loading).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	/// <summary>
	/// Components that AddComponent adds first.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type m_Type0;
		/// <summary>
		/// Takes one required type only; Unity also has constructors for two and three.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	/// <summary>
	/// An inspector range; no effect at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		/// <summary>
		/// The bounds are dropped here; Unity keeps them as public min and max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	/// <summary>
	/// An object in the scene (or in a prefab) holding components and a transform.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		[SerializeField] private bool m_IsActive = true;
		internal bool _isPrefab;
		public int layer;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform { _gameObject = this };
			_components.Add(transform);
			Engine.Register(transform);
		}

		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeSelf => m_IsActive;
		public bool activeInHierarchy => m_IsActive && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		internal bool InScene => !_destroyed && !Root._isPrefab;
		internal GameObject Root => transform.parent is null ? this : transform.parent.gameObject.Root;

		public void SetActive(bool value)
		{
			m_IsActive = value;
			if (value) Engine.AwakeHierarchy(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
			}
			var component = (Component)Activator.CreateInstance(type, true);
			component._gameObject = this;
			Cloner.Defaults(component);
			_components.Add(component);
			Engine.Register(component);
			if (activeInHierarchy && InScene) Engine.Awake(component);
			return component;
		}

		internal Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		/// <summary>
		/// Searches children whether they are active or not, whereas Unity's default skips
		/// components on inactive objects.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in transform)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default;
		}

		public T GetComponentInParent<T>()
		{
			T found = GetComponent<T>();
			return found != null || transform.parent is null ? found : transform.parent.gameObject.GetComponentInParent<T>();
		}
	}

	/// <summary>
	/// A part of a game object.
	/// </summary>
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject.transform;
		public override string name { get => _gameObject.name; set => _gameObject.name = value; }

		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
		public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
	}

	/// <summary>
	/// A component that can be switched off.
	/// </summary>
	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isActiveAndEnabled => m_Enabled && !_destroyed && _gameObject.activeInHierarchy;
	}

	/// <summary>
	/// A script: receives the engine's messages and runs coroutines.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine?._routine);
	}

	/// <summary>
	/// A running coroutine.
	/// </summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _waitFor;
		internal int _yieldFrame;
		internal float _resumeAt;
		internal bool _done;
	}

	/// <summary>
	/// Suspends a coroutine for seconds of scaled time.
	/// </summary>
	public class WaitForSeconds
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	/// <summary>
	/// Suspends a coroutine for seconds of unscaled time.
	/// </summary>
	public class WaitForSecondsRealtime
	{
		internal readonly float _seconds;
		public WaitForSecondsRealtime(float time) { _seconds = time; }
	}

	/// <summary>
	/// Position, z-rotation and scale, local to the parent; enumerates its children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		private Vector3 _localPosition;
		/// <summary>
		/// Only a z angle is kept, so rotations about x or y that Unity would keep are lost.
		/// </summary>
		private float _localAngle;
		private Vector3 _localScale = Vector3.one;
		private Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Vector3 localScale { get => _localScale; set => _localScale = value; }

		public Transform parent
		{
			get => _parent;
			set => SetParent(value, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			float angle = WorldAngle;
			_parent?._children.Remove(this);
			_parent = newParent;
			_parent?._children.Add(this);
			if (worldPositionStays) { position = pos; rotation = Quaternion.Euler(0, 0, angle); }
			if (gameObject.activeInHierarchy) Engine.AwakeHierarchy(gameObject);
		}

		private float WorldAngle => (_parent is null ? 0 : _parent.WorldAngle) + _localAngle;

		public Vector3 lossyScale
		{
			get
			{
				Vector3 p = _parent is null ? Vector3.one : _parent.lossyScale;
				return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
			}
		}

		public Vector3 position
		{
			get
			{
				if (_parent is null) return _localPosition;
				Vector3 s = _parent.lossyScale;
				Vector3 scaled = new Vector3(_localPosition.x * s.x, _localPosition.y * s.y, _localPosition.z * s.z);
				return _parent.position + Quaternion.Euler(0, 0, _parent.WorldAngle) * scaled;
			}
			set
			{
				if (_parent is null) { _localPosition = value; return; }
				Vector3 s = _parent.lossyScale;
				Vector3 p = Quaternion.Euler(0, 0, -_parent.WorldAngle) * (value - _parent.position);
				_localPosition = new Vector3(s.x != 0 ? p.x / s.x : p.x, s.y != 0 ? p.y / s.y : p.y, s.z != 0 ? p.z / s.z : p.z);
			}
		}

		public Quaternion rotation
		{
			get => Quaternion.Euler(0, 0, WorldAngle);
			set => _localAngle = value.eulerAngles.z - (_parent is null ? 0 : _parent.WorldAngle);
		}

		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 up => rotation * Vector3.up;
		/// <summary>
		/// Fixed whatever the rotation; in Unity it turns with the transform.
		/// </summary>
		public Vector3 forward => Vector3.forward;
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];

		/// <summary>
		/// Finds a child by name, or by a path of names split by '/'.
		/// </summary>
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				current = current._children.FirstOrDefault(c => c.name == part);
				if (current is null) return null;
			}
			return current;
		}

		public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

		internal void CopyLocal(Transform from)
		{
			_localPosition = from._localPosition;
			_localAngle = from._localAngle;
			_localScale = from._localScale;
		}
	}
}
