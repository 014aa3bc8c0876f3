// Stand-in for the Unity engine (the host program, not rebuilt): objects, components and their life cycle,
// run frame by frame by Host. Only the members that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		/// <summary>
		/// The object is flagged at once, so GetComponent and Find skip it immediately, and it is
		/// removed after OnGUI. In Unity it stays reachable until the current Update loop ends.
		/// </summary>
		public static void Destroy (Object _object)
		{
			_object.destroyed = true;
			Host.toDestroy.Add(_object);
		}

		public static void DontDestroyOnLoad (Object _object)
		{
			// one scene only: nothing is unloaded
		}

		public override string ToString ()
		{
			return name + " (" + GetType().Name + ")";
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();

		public bool activeSelf { get; private set; }
		public Transform transform { get; private set; }

		public GameObject () : this("New Game Object")
		{
		}

		public GameObject (string _name)
		{
			name = _name;
			activeSelf = true;
			Host.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public Component AddComponent (Type _type)
		{
			Component component = (Component)Activator.CreateInstance(_type);
			component.gameObject = this;
			components.Add(component);
			Host.components.Add(component);

			if (activeSelf)
				Host.Awake(component);

			return component;
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent (Type _type)
		{
			return components.Find(_c => !_c.destroyed && _type.IsInstanceOfType(_c));
		}

		public T GetComponent<T> () where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		/// <summary>
		/// Activation only runs Awake for components not yet awoken, and deactivation calls
		/// nothing; Unity also calls OnEnable and OnDisable.
		/// </summary>
		public void SetActive (bool _active)
		{
			activeSelf = _active;

			if (_active)
				components.ForEach(Host.Awake);
		}

		/// <summary>
		/// A method that no component has is skipped silently here, while Unity by default logs an
		/// error when a message has no receiver.
		/// </summary>
		public void SendMessage (string _methodName, object _value = null)
		{
			foreach (Component component in components.ToArray())
				Host.Invoke(component, _methodName, _value);
		}

		public static GameObject Find (string _name)
		{
			return Host.objects.Find(_o => _o.activeSelf && !_o.destroyed && _o.name == _name);
		}
	}

	public class Component : Object
	{
		internal bool awoken;
		internal bool started;

		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Component GetComponent (Type _type)
		{
			return gameObject.GetComponent(_type);
		}

		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine (IEnumerator _routine)
		{
			Host.Coroutine coroutine = new Host.Coroutine { owner = this, routine = _routine };

			if (coroutine.Step())
				Host.coroutines.Add(coroutine);
		}

		public void StopCoroutine (IEnumerator _routine)
		{
			Host.coroutines.RemoveAll(_c => _c.routine == _routine);
		}
	}

	/// <summary>
	/// Translation-only hierarchy: a child's position is its parent's position plus its local position.
	/// </summary>
	public class Transform : Component
	{
		private Transform parentTransform;

		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				parentTransform = value;
				position = world;
			}
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds (float _seconds)
		{
			seconds = _seconds;
		}
	}

	/// <summary>
	/// The engine's player loop: runs the scene's frames and the application's pause and quit.
	/// </summary>
	public static class Host
	{
		internal class Coroutine
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public float resumeAt;

			public bool Step ()
			{
				if (!routine.MoveNext())
					return false;

				WaitForSeconds wait = routine.Current as WaitForSeconds;
				resumeAt = Time.time + (wait != null ? wait.seconds : 0f);
				return true;
			}
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> toDestroy = new List<Object>();
		private static List<Action> posted = new List<Action>();
		private static float fixedTime;

		/// <summary>
		/// Runs the action at the start of the next frame, as messages from the device's Java side arrive.
		/// </summary>
		public static void Post (Action _action)
		{
			posted.Add(_action);
		}

		public static void Frame ()
		{
			Time.deltaTime = 1f / 30f;
			Time.time += Time.deltaTime;

			List<Action> actions = posted;
			posted = new List<Action>();
			actions.ForEach(_a => _a());

			foreach (Component component in Running(false))
			{
				component.started = true;
				Invoke(component, "Start");
			}

			for (; fixedTime + Time.fixedDeltaTime <= Time.time; fixedTime += Time.fixedDeltaTime)
				Send("FixedUpdate");

			Send("Update");

			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (Time.time >= coroutine.resumeAt && coroutines.Contains(coroutine) && !coroutine.Step())
					coroutines.Remove(coroutine);
			}

			GUI.BeginFrame();
			Send("OnGUI");

			foreach (Object destroyed in toDestroy.ToArray())
				Remove(destroyed);
			toDestroy.Clear();

			Input.EndFrame();
		}

		/// <summary>
		/// Runs frames until the given seconds of game time have passed.
		/// </summary>
		public static void Run (float _seconds)
		{
			for (float end = Time.time + _seconds; Time.time < end; )
				Frame();
		}

		public static void Pause (bool _pause)
		{
			Send("OnApplicationPause", _pause);
		}

		public static void Quit ()
		{
			Send("OnApplicationQuit");
		}

		private static Component[] Running (bool _started)
		{
			return components.FindAll(_c => _c.awoken && _c.started == _started && !_c.destroyed && _c.gameObject.activeSelf && !_c.gameObject.destroyed).ToArray();
		}

		private static void Send (string _methodName, object _value = null)
		{
			foreach (Component component in Running(true))
				Invoke(component, _methodName, _value);
		}

		internal static void Awake (Component _component)
		{
			if (_component.awoken)
				return;

			_component.awoken = true;
			Invoke(_component, "Awake");
		}

		private static void Remove (Object _object)
		{
			GameObject gameObject = _object as GameObject;

			if (gameObject != null)
			{
				Array.ForEach(gameObject.components.ToArray(), Remove);
				objects.Remove(gameObject);
				return;
			}

			Component component = (Component)_object;
			if (component.awoken)
				Invoke(component, "OnDestroy");

			component.gameObject.components.Remove(component);
			components.Remove(component);
			coroutines.RemoveAll(_c => _c.owner == component);
		}

		/// <summary>
		/// Calls a script's message method, private ones and those of its base classes included, with the value when it takes one.
		/// </summary>
		internal static void Invoke (Component _component, string _methodName, object _value = null)
		{
			MethodInfo method = null;

			for (Type type = _component.GetType(); method == null && type != null; type = type.BaseType)
				method = type.GetMethod(_methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);

			if (method == null)
				return;

			try
			{
				method.Invoke(_component, method.GetParameters().Length == 0 ? null : new object[] { _value });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
