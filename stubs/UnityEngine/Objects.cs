// Stand-in for the Unity engine (not Unity's code): objects, components, transforms and the
// frame loop that Unity runs on a device. Host.Frame is the one call Unity itself lacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public string name;

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Alive(a) ? ReferenceEquals(a, b) : !Alive(b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static void Destroy(Object obj) { Host.doomed.Add(obj); }
		/// <summary>
		/// Empty body: Host.Reset still kills such an object, whereas in Unity it survives scene
		/// loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Host.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		bool active = true;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Host.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		internal bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		/// <summary>
		/// Only sets the flag, whereas in Unity SetActive also calls OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value) { active = value; }
		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this, name = name };
			components.Add(component);
			Host.Call(component, "Awake");
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return gameObject.collider; } }
		public Collider2D collider2D { get { return gameObject.collider2D; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component
		{
			var found = GetComponent<T>();
			foreach (var child in transform.children)
				if (found == null) found = child.GetComponentInChildren<T>();
			return found;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		// Runs the routine to its first yield at once; every yield waits one frame.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = this, routine = routine };
			if (routine.MoveNext()) Host.coroutines.Add(coroutine);
			return coroutine;
		}
		public void StopAllCoroutines() { Host.coroutines.RemoveAll(c => ReferenceEquals(c.owner, this)); }
		public void Invoke(string methodName, float time) { Host.invokes.Add(Tuple.Create(this, methodName, Host.time + time)); }
	}

	public class Transform : Component
	{
		Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Transform parent
		{
			get { return _parent; }
			// Keeps localPosition, so the world position moves with the new parent. In Unity,
			// assigning parent keeps the world position instead.
			set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
		}
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 position
		{
			// No rotation enters this sum, whereas in Unity a parent's rotation also turns the
			// child's offset.
			get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
			set
			{
				var scale = _parent == null ? Vector3.one : _parent.lossyScale;
				var offset = _parent == null ? value : value - _parent.position;
				localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
			}
		}

		// About the z axis only: the stand-in has no rotation of axes.
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			double radians = angle * Math.PI / 180;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			var offset = position - point;
			position = point + new Vector3(offset.x * cos - offset.y * sin, offset.x * sin + offset.y * cos, offset.z);
			eulerAngles.z += angle;
		}
	}

	/// <summary>
	/// What Unity does on the device: runs frames, and on Reset drops the whole scene and the
	/// engine's and plugin's state, as a fresh start of the app does.
	/// </summary>
	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> doomed = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		internal static float time;

		/// <summary>
		/// Unlike Unity, this loop never calls FixedUpdate, LateUpdate, OnEnable or OnDestroy. A
		/// frame runs Start, Update, the waiting coroutines and any Invokes that are due, then ends
		/// the objects that Destroy marked.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			time += Time.deltaTime;
			var waiting = coroutines.ToArray();
			var behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
			foreach (var behaviour in behaviours.Where(b => !b.started))
			{
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			foreach (var behaviour in behaviours) Call(behaviour, "Update");
			foreach (var coroutine in waiting)
				if (coroutines.Contains(coroutine) && (!coroutine.owner || !coroutine.routine.MoveNext()))
					coroutines.Remove(coroutine);
			foreach (var invoke in invokes.Where(i => i.Item3 <= time).ToArray())
			{
				invokes.Remove(invoke);
				if (invoke.Item1) Call(invoke.Item1, invoke.Item2);
			}
			foreach (var obj in doomed.ToArray()) Kill(obj);
			doomed.Clear();
		}

		public static void Reset()
		{
			foreach (var go in objects.ToArray()) Kill(go);
			doomed.Clear();
			coroutines.Clear();
			invokes.Clear();
			time = 0;
			Time.timeScale = 1;
			Input.touches = new Touch[0];
			PlayerPrefs.values.Clear();
			Application.openedUrls.Clear();
			AndroidJavaObject.Calls.Clear();
			AndroidJavaObject.Answers.Clear();
		}

		static void Kill(Object obj)
		{
			if (obj.destroyed) return;
			obj.destroyed = true;
			if (obj is GameObject go)
			{
				objects.Remove(go);
				foreach (var child in go.transform.children.ToArray()) Kill(child.gameObject);
				foreach (var component in go.components) component.destroyed = true;
				go.transform.parent = null;
			}
			else if (obj is Component component)
				component.gameObject.components.Remove(component);
		}

		// Calls a method by name, private ones too, passing the argument when it takes one.
		internal static void Call(object target, string methodName, string argument = null)
		{
			var method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 1 ? new object[] { argument } : null, null);
		}
	}
}
