// Stand-in for the engine's runtime (UnityEngine): the frame loop with simulated time, the life cycle
// (Awake, Start, Update, LateUpdate, OnDestroy called by name), coroutines, hierarchy copies, and the
// asset table from which the host builds scenes and prefabs. There is no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances time by exactly this step, scaled by Time.timeScale for Time.time.
		/// Unity's delta time follows the real length of each frame.
		/// </summary>
		public const float frameTime = 1f / 60f;

		/// <summary>Frames run so far.</summary>
		public static int frameCount;
		/// <summary>Every exception thrown by the game's callbacks, as the engine logs and survives them.</summary>
		public static List<Exception> errors = new List<Exception>();

		internal static int building;
		internal static List<GameObject> all = new List<GameObject>();
		internal static List<Component> startQueue = new List<Component>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Object> destroyQueue = new List<Object>();
		static List<Action> later = new List<Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();

		/// <summary>Runs the action during the next frame, never inside the current call.</summary>
		public static void Later(Action action) { later.Add(action); }

		/// <summary>Runs one frame: starts, updates, coroutines, tweens, late updates, end of frame, destroys.</summary>
		public static void Frame()
		{
			frameCount++;
			Time.unscaledDeltaTime = frameTime;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.unscaledTime += Time.unscaledDeltaTime;
			Time.time += Time.deltaTime;
			Input.NextFrame();

			Action[] actions = later.ToArray();
			later.Clear();
			foreach (Action action in actions) Guard(action);

			RunStarts();
			CallAll("Update");
			foreach (Coroutine c in routines.ToArray()) if (Ready(c, false)) Advance(c);
			Guard(DG.Tweening.DOTween.Tick);
			CallAll("LateUpdate");
			foreach (Coroutine c in routines.ToArray()) if (Ready(c, true)) Advance(c);

			Object[] doomed = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (Object obj in doomed) DestroyNow(obj);
			routines.RemoveAll(c => c.done);
		}

		/// <summary>Runs frames for the given seconds of unscaled time, or until Application.Quit.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / frameTime);
			for (int i = 0; i < frames && !Application.isQuitting; i++) Frame();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10 && startQueue.Count > 0; pass++)
			{
				Component[] pending = startQueue.ToArray();
				startQueue.Clear();
				foreach (Component c in pending)
				{
					if (c.destroyed || c.owner.destroyed) continue;
					if (!c.owner.activeInHierarchy) { startQueue.Add(c); continue; }
					c.started = true;
					Call(c, "Start");
				}
				if (startQueue.Count == pending.Length) break;
			}
		}

		static void CallAll(string method)
		{
			foreach (GameObject go in all.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b != null && b.enabled && b.started && !b.destroyed && go.activeInHierarchy) Call(c, method);
				}
			}
		}

		/// <summary>Calls a life-cycle method by name on its most derived declaration, if the type has one.</summary>
		public static void Call(Component c, string method, params object[] args)
		{
			string key = c.GetType().FullName + ":" + method;
			MethodInfo info;
			if (!methods.TryGetValue(key, out info))
			{
				for (Type t = c.GetType(); info == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == method && m.GetParameters().Length == args.Length) info = m;
				}
				methods[key] = info;
			}
			if (info == null) return;
			try { info.Invoke(c, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			errors.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		internal static Component Attach(GameObject go, Component c)
		{
			c.owner = go;
			c.name = go.name;
			go.components.Add(c);
			return c;
		}

		internal static void MakeLive(GameObject go)
		{
			go.live = true;
			all.Add(go);
			foreach (Transform child in go.transform.children) MakeLive(child.gameObject);
		}

		/// <summary>Calls Awake on every component not yet awake in the active part of the tree and queues its Start.</summary>
		internal static void Awaken(GameObject go)
		{
			if (!go.live || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c.awoken || c.destroyed || go.destroyed) continue;
				c.awoken = true;
				Call(c, "Awake");
				startQueue.Add(c);
			}
			foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
		}

		internal static void StopRoutines(GameObject go)
		{
			foreach (Coroutine c in routines) if (c.owner.owner == go) c.done = true;
			foreach (Transform child in go.transform.children) StopRoutines(child.gameObject);
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				if (c.awoken) Call(c, "OnDestroy");
				c.destroyed = true;
				c.owner.components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray()) if (c.awoken) Call(c, "OnDestroy");
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			StopRoutines(go);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			all.Remove(go);
		}

		/// <summary>Destroys every live root object that was not kept with DontDestroyOnLoad.</summary>
		internal static void ClearScene()
		{
			foreach (GameObject go in all.ToArray())
				if (go.transform.parent == null && !go.persistent) DestroyNow(go);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.stack.Push(routine);
			routines.Add(c);
			Advance(c);
			return c;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.done) return false;
			if (c.owner.destroyed || !c.owner.owner.activeInHierarchy) { c.done = true; return false; }
			if (c.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || frameCount <= c.yieldFrame) return false;
			if (c.wait is WaitForSeconds) return Time.time >= c.until;
			if (c.wait is WaitForSecondsRealtime) return Time.unscaledTime >= c.until;
			if (c.wait is WWW) return ((WWW)c.wait).isDone;
			if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
			return true;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Report(e); c.done = true; return; }
				if (c.done) return;
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator) { c.stack.Push((IEnumerator)current); continue; }
				c.wait = current;
				c.yieldFrame = frameCount;
				if (current is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)current).seconds;
				if (current is WaitForSecondsRealtime) c.until = Time.unscaledTime + ((WaitForSecondsRealtime)current).seconds;
				return;
			}
		}

		/// <summary>Copies a hierarchy with its components and serialized fields; references into the copied tree point at the copies.</summary>
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			building++;
			GameObject copy;
			try { copy = CopyTree(original, map); }
			finally { building--; }
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				foreach (FieldInfo f in Serialized(pair.Key.GetType()))
					f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			}
			MakeLive(copy);
			Awaken(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			// The copy keeps the source's name, whereas Unity's Instantiate adds "(Clone)" to the
			// root's name.
			GameObject copy = new GameObject(source.name);
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
			map[from] = to;
			to.localPosition = from.localPosition;
			to.localScale = from.localScale;
			to.localEulerAngles = from.localEulerAngles;
			to.sizeDelta = from.sizeDelta;
			to.anchorMin = from.anchorMin;
			to.anchorMax = from.anchorMax;
			for (int i = 1; i < source.components.Count; i++)
				map[source.components[i]] = Attach(copy, (Component)Activator.CreateInstance(source.components[i].GetType(), true));
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(to, false);
			return copy;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if ((object)obj != null) { Object mapped; return map.TryGetValue(obj, out mapped) ? mapped : obj; }
			Array array = value as Array;
			if (array != null)
			{
				Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array.GetValue(i), map), i);
				return result;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList result = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) result.Add(Remap(item, map));
				return result;
			}
			return value;
		}

		/// <summary>The fields the engine would serialize: public or [SerializeField], of a serializable type.</summary>
		internal static List<FieldInfo> Serialized(Type type)
		{
			List<FieldInfo> fields;
			if (serialized.TryGetValue(type, out fields)) return fields;
			fields = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Public fields marked [NonSerialized] are still taken here, whereas Unity
					// leaves them out.
					if (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
					if (IsSerializable(f.FieldType)) fields.Add(f);
				}
			}
			serialized[type] = fields;
			return fields;
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray) return IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			// Plain classes marked [Serializable] are neither copied nor filled here, whereas
			// Unity serializes their fields.
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		}

		static bool IsReference(Type t)
		{
			return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
		}

		/// <summary>Fills a built component's serialized reference fields as a scene file would.</summary>
		internal static void Fill(Component c, int depth)
		{
			if (depth > 8) return;
			foreach (FieldInfo f in Serialized(c.GetType()))
			{
				Type t = f.FieldType;
				object current = f.GetValue(c);
				if (t == typeof(string)) { if (current == null) f.SetValue(c, string.Empty); continue; }
				if (current != null) continue;
				if (t.IsArray && IsReference(t.GetElementType())) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && IsReference(t.GetGenericArguments()[0])) f.SetValue(c, Activator.CreateInstance(t));
				else if (t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
				{
					GameObject child = new GameObject(f.Name);
					child.transform.SetParent(c.transform, false);
					Type[] extra;
					if (typeof(Transform).IsAssignableFrom(t)) { }
					else if (t != typeof(GameObject)) Attach(child, (Component)Activator.CreateInstance(t, true));
					else if (Assets.fieldComponents.TryGetValue(f.Name, out extra))
						foreach (Type e in extra) Attach(child, (Component)Activator.CreateInstance(e, true));
					if ((f.Name == "background" || f.Name == "fill") && child.GetComponent<UI.Image>() == null) Attach(child, new UI.Image());
					for (int i = 1; i < child.components.Count; i++) Fill(child.components[i], depth + 1);
					f.SetValue(c, t == typeof(GameObject) ? (object)child : typeof(Transform).IsAssignableFrom(t) ? child.transform : child.components[1]);
				}
			}
		}
	}

	/// <summary>
	/// What the scene and prefab files would hold, given by the host: scene builders, the prefab source
	/// and the components that template fields carry.
	/// </summary>
	public static class Assets
	{
		public static Dictionary<string, Func<GameObject[]>> scenes = new Dictionary<string, Func<GameObject[]>>();
		public static Func<string, GameObject> prefab;
		public static Dictionary<string, Type[]> fieldComponents = new Dictionary<string, Type[]>();

		/// <summary>Builds an object (not yet live) with the given components, their reference fields filled.</summary>
		public static GameObject Build(string name, params Type[] components)
		{
			Engine.building++;
			try
			{
				GameObject go = new GameObject(name);
				foreach (Type t in components) Engine.Attach(go, (Component)Activator.CreateInstance(t, true));
				for (int i = 1; i < go.components.Count; i++) Engine.Fill(go.components[i], 0);
				return go;
			}
			finally { Engine.building--; }
		}

		/// <summary>Puts built objects into the world: they become live, then wake.</summary>
		public static void Place(params GameObject[] roots)
		{
			foreach (GameObject go in roots) Engine.MakeLive(go);
			foreach (GameObject go in roots) Engine.Awaken(go);
		}
	}
}
