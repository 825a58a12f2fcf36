// Stand-in for the Unity engine: the host's part (frames, messages, input, prefabs, scenes) and Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// What the Unity player does around the scripts: runs frames and sends the messages. The host
	/// (the start or a test) drives it.
	/// </summary>
	public static class Engine
	{
		private static readonly List<Component> _components = new List<Component>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<(Object obj, float due)> _toDestroy = new List<(Object, float)>();
		private static readonly List<(Action action, int frame)> _events = new List<(Action, int)>();
		private static readonly HashSet<(BoxCollider2D, BoxCollider2D)> _touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
		private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
		internal static int _sceneToLoad = -1;

		/// <summary>
		/// Set by Application.Quit; the host ends its loop.
		/// </summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>
		/// Advances one frame of deltaTime unscaled seconds.
		/// </summary>
		public static void Step(float deltaTime = 1f / 60)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;

			for (int round = 0; round < 8; round++)
			{
				var toStart = Live<MonoBehaviour>().Where(b => !b._started && b.enabled).ToList();
				if (toStart.Count == 0) break;
				foreach (var b in toStart.Where(b => !b._started && IsLive(b) && b.enabled)) { b._started = true; Send(b, "Start"); }
			}

			// Each live Rigidbody2D moves once per frame by velocity times the scaled deltaTime,
			// before Update; Unity instead steps its physics in FixedUpdate at a fixed timestep.
			foreach (var body in Live<Rigidbody2D>().ToList()) body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
			UpdateTriggers();

			ForEachBehaviour("Update");
			RunCoroutines();
			foreach (var e in _events.Where(e => e.frame < Time.frameCount).ToList()) { _events.Remove(e); Guard(e.action); }
			ForEachBehaviour("LateUpdate");

			foreach (var d in _toDestroy.Where(d => d.due <= Time.time).ToList()) { _toDestroy.Remove(d); DestroyNow(d.obj); }
			Input.EndFrame();

			if (_sceneToLoad >= 0)
			{
				int index = _sceneToLoad;
				_sceneToLoad = -1;
				foreach (var root in _components.OfType<Transform>().Where(t => t.parent is null && t.gameObject.InScene).ToList()) DestroyNow(root.gameObject);
				SceneManagement.SceneManager._active = index;
				_scenes[index]();
			}
		}

		public static void Run(int frames, float deltaTime = 1f / 60)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Step(deltaTime);
		}

		public static void SetButton(string name, bool held) => Input.Set(Input._buttons, name, held);
		public static void SetKey(KeyCode key, bool held) => Input.Set(Input._keys, key.ToString(), held);
		public static void SetAxis(string name, float value) => Input._axes[name] = value;

		/// <summary>
		/// Sets a field (or the serialized backing field of a property) by name, as scene loading does.
		/// </summary>
		public static T Set<T>(T target, string field, object value) where T : Object
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, Flags) ?? t.GetField("<" + field + ">k__BackingField", Flags);
				if (f == null) continue;
				f.SetValue(target, value);
				return target;
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>
		/// Takes the object and its children out of the scene; only Instantiate brings copies in.
		/// </summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go._isPrefab = true;
			return go;
		}

		public static void RegisterScene(int buildIndex, Action build) => _scenes[buildIndex] = build;

		/// <summary>
		/// Runs the action in the frame after the trigger is set, as an animation event would.
		/// </summary>
		public static void OnAnimatorTrigger(Animator animator, string trigger, Action action) => animator._events[trigger] = action;

		/// <summary>
		/// Clears every object, time, input, scene and pending action; PlayerPrefs stay.
		/// </summary>
		public static void Reset()
		{
			foreach (var c in _components) c._destroyed = true;
			foreach (var c in _components) c._gameObject._destroyed = true;
			_components.Clear();
			_coroutines.Clear();
			_toDestroy.Clear();
			_events.Clear();
			_touching.Clear();
			_scenes.Clear();
			_sceneToLoad = -1;
			QuitRequested = false;
			Time.Reset();
			Input.Clear();
			SceneManagement.SceneManager._active = 0;
		}

		internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void Register(Component c) => _components.Add(c);

		internal static bool IsLive(Component c) => !c._destroyed && c._gameObject.InScene && c._gameObject.activeInHierarchy;

		internal static IEnumerable<T> Live<T>() where T : Component => _components.OfType<T>().Where(IsLive);

		internal static void Awake(Component c)
		{
			if (c is MonoBehaviour b && !b._awoken) { b._awoken = true; Send(b, "Awake"); }
		}

		internal static void AwakeHierarchy(GameObject go)
		{
			if (!go.activeInHierarchy || !go.InScene) return;
			foreach (var c in go._components.ToList()) Awake(c);
			foreach (Transform child in go.transform) AwakeHierarchy(child.gameObject);
		}

		internal static void Send(MonoBehaviour b, string message, params object[] args)
		{
			var key = (b.GetType(), message);
			if (!_messages.TryGetValue(key, out MethodInfo method))
			{
				for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					method = t.GetMethods(Flags).FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= args.Length);
				}
				_messages[key] = method;
			}
			if (method != null) Guard(() => method.Invoke(b, args.Take(method.GetParameters().Length).ToArray()));
		}

		private static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Console.Error.WriteLine(e is TargetInvocationException t ? t.InnerException : e); }
		}

		private static void ForEachBehaviour(string message)
		{
			foreach (var b in Live<MonoBehaviour>().Where(b => b._started).ToList())
			{
				if (IsLive(b) && b.enabled) Send(b, message);
			}
		}

		private static void UpdateTriggers()
		{
			var colliders = Live<BoxCollider2D>().Where(c => c.enabled).ToList();
			var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			foreach (var a in colliders.Where(c => c.isTrigger))
			{
				foreach (var b in colliders.Where(b => b.gameObject != a.gameObject && Physics2D.Overlaps(a.Bounds, b.Bounds)))
				{
					now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			}
			// In this stub, trigger messages come only from BoxCollider2D pairs, need no
			// Rigidbody2D, and are only Enter and Exit. Unity also needs a Rigidbody2D on one side
			// and sends OnTriggerStay2D every frame while the pair overlaps.
			foreach (var pair in now.Where(p => !_touching.Contains(p)).ToList()) SendPair(pair, "OnTriggerEnter2D");
			foreach (var pair in _touching.Where(p => !now.Contains(p)).ToList()) SendPair(pair, "OnTriggerExit2D");
			_touching.Clear();
			_touching.UnionWith(now);
		}

		private static void SendPair((BoxCollider2D a, BoxCollider2D b) pair, string message)
		{
			foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
			{
				if (self._destroyed || !self.gameObject.activeInHierarchy) continue;
				foreach (var b in self.gameObject._components.OfType<MonoBehaviour>().ToList())
				{
					if (IsLive(b) && b.enabled) Send(b, message, other);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { _owner = owner, _routine = routine };
			co._stack.Push(routine);
			_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var co in _coroutines.Where(c => c._owner == owner && c._routine == routine)) co._done = true;
			_coroutines.RemoveAll(c => c._done);
		}

		private static void RunCoroutines()
		{
			foreach (var co in _coroutines.ToList())
			{
				if (co._done) continue;
				if (!IsLive(co._owner)) { co._done = true; continue; }
				if (co._yieldFrame >= Time.frameCount) continue;
				// A Coroutine or one of these two waits is checked here. Any other yielded value
				// resumes on the next frame, after Update, whereas Unity resumes WaitForEndOfFrame
				// at the end of the same frame.
				bool ready = co._waitFor switch
				{
					WaitForSeconds _ => Time.time >= co._resumeAt,
					WaitForSecondsRealtime _ => Time.unscaledTime >= co._resumeAt,
					Coroutine inner => inner._done,
					_ => true
				};
				if (ready) Advance(co);
			}
			_coroutines.RemoveAll(c => c._done);
		}

		private static void Advance(Coroutine co)
		{
			while (co._stack.Count > 0)
			{
				IEnumerator top = co._stack.Peek();
				bool more = false;
				Guard(() => more = top.MoveNext());
				if (!more) { co._stack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator nested) { co._stack.Push(nested); continue; }
				co._waitFor = current;
				co._yieldFrame = Time.frameCount;
				if (current is WaitForSeconds w) co._resumeAt = Time.time + w._seconds;
				if (current is WaitForSecondsRealtime r) co._resumeAt = Time.unscaledTime + r._seconds;
				return;
			}
			co._done = true;
		}

		internal static void QueueEvent(Action action) => _events.Add((action, Time.frameCount));

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj is not null) _toDestroy.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj._destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				go.transform.parent?._children.Remove(go.transform);
				foreach (var c in go._components) { c._destroyed = true; _components.Remove(c); }
				go._destroyed = true;
			}
			else if (obj is Component c && c is not Transform)
			{
				c._destroyed = true;
				c._gameObject._components.Remove(c);
				_components.Remove(c);
			}
			else if (obj is not Component) obj._destroyed = true;
		}
	}

	/// <summary>
	/// Instantiate's copying: a new hierarchy whose serialized fields are copied, references into the
	/// copied hierarchy pointing at the copies.
	/// </summary>
	internal static class Cloner
	{
		internal static GameObject RootOf(Object o) => o as GameObject ?? ((Component)o).gameObject;

		internal static T Clone<T>(T original, Transform parent, Action<Transform> place, bool keepLocal) where T : Object
		{
			GameObject source = RootOf(original);
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			if (!keepLocal || parent == null) { copy.transform.position = source.transform.position; copy.transform.rotation = source.transform.rotation; }
			place?.Invoke(copy.transform);
			foreach (var pair in map.Where(p => p.Key is Component && p.Key is not Transform))
			{
				CopyFields(pair.Key, pair.Value, pair.Value.GetType(), map);
			}
			copy._isPrefab = false;
			if (parent != null) copy.transform.SetParent(parent, !keepLocal);
			Engine.AwakeHierarchy(copy);
			return (T)map[original];
		}

		private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { layer = source.layer, _isPrefab = true };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.CopyLocal(source.transform);
			Engine.Set(copy, "m_IsActive", source.activeSelf);
			foreach (var c in source._components.Where(c => c is not Transform && !c._destroyed))
			{
				var clone = (Component)Activator.CreateInstance(c.GetType(), true);
				clone._gameObject = copy;
				copy._components.Add(clone);
				Engine.Register(clone);
				map[c] = clone;
			}
			foreach (Transform child in source.transform)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy._isPrefab = false;
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		/// <summary>
		/// Gives a new component's unset serialized arrays, lists, strings and plain classes empty values.
		/// </summary>
		internal static void Defaults(Component component)
		{
			foreach (FieldInfo f in SerializedFields(component.GetType()))
			{
				Type type = f.FieldType;
				if (f.GetValue(component) != null || type.IsValueType || typeof(Object).IsAssignableFrom(type)) continue;
				f.SetValue(component, type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type, true));
			}
		}

		private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(type)) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		/// <summary>
		/// The fields the engine serializes: public or [SerializeField], neither readonly nor
		/// [NonSerialized], of a serializable type; declared below Component.
		/// </summary>
		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Engine.Flags))
				{
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
					if (serialized && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType)) yield return f;
				}
			}
		}

		private static bool Serializable(Type t)
		{
			// The element type is checked recursively, so arrays of arrays and lists of lists pass
			// here, though Unity does not serialize them.
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _: return value;
				case Array array:
					var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
					return newArray;
				case IList list:
					var newList = (IList)Activator.CreateInstance(list.GetType());
					foreach (object item in list) newList.Add(CopyValue(item, map));
					return newList;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum) return value;
			object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
			CopyFields(value, copy, type, map);
			return copy;
		}
	}
}
