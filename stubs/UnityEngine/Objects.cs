// Stand-in for the Unity engine's objects and components (UnityEngine is not rebuilt here): only
// what the game's scripts and the host use. The frame loop that drives them is in EngineLoop.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool m_Destroyed;
		public string name;

		/// <summary>True while the object is alive: not null and not destroyed.</summary>
		public static implicit operator bool(Object obj) { return !ReferenceEquals(obj, null) && !obj.m_Destroyed; }

		/// <summary>Clones a GameObject, or the GameObject of a component, with its components and
		/// children into the scene; returns the clone of what was given.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if(!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject clone = source.Clone();
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			if(original is GameObject)
				return clone;
			return clone.GetComponent(original.GetType());
		}

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj) { EngineLoop.Destroy(obj); }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_InScene;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			EngineLoop.AddToScene(this);
			AddComponent<Transform>();
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			return component;
		}

		void Attach(Component component)
		{
			component.m_GameObject = this;
			m_Components.Add(component);
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach(Component component in m_Components) {
				if(type.IsInstanceOfType(component) && component)
					return component;
			}
			return null;
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		/// <summary>Calls the method of that name, private ones included, on every MonoBehaviour of
		/// this object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach(Component component in m_Components.ToArray()) {
				if(component is MonoBehaviour && component)
					received |= EngineLoop.Call(component, methodName, value);
			}
			if(received == false && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// A tag that no object carries gives null in this stub, unlike Unity, which throws for a
		/// tag not defined in the project.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach(GameObject gameObject in EngineLoop.SceneObjects()) {
				if(gameObject.tag == tag)
					return gameObject;
			}
			return null;
		}

		internal GameObject Clone()
		{
			GameObject clone = new GameObject(name + "(Clone)");
			clone.tag = tag;
			clone.layer = layer;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			foreach(Component component in m_Components) {
				if(component is Transform == false)
					clone.Attach(component.Copy());
			}
			foreach(Transform child in transform.m_Children)
				child.gameObject.Clone().transform.SetParent(clone.transform, false);
			return clone;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public string tag { get { return m_GameObject.tag; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

		/// <summary>The components of type T on this object and all below it.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach(Component component in m_GameObject.m_Components) {
				if(component is T && component)
					found.Add((T)component);
			}
			foreach(Transform child in transform.m_Children)
				found.AddRange(child.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

		/// <summary>
		/// MemberwiseClone copies fields shallowly. A clone therefore shares arrays and lists with
		/// the original, and its object references still point into the original's hierarchy.
		/// Unity's Instantiate copies serialized arrays and remaps references inside the copied
		/// hierarchy.
		/// </summary>
		internal virtual Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Transform : Component
	{
		Vector3 m_LocalPosition;
		internal Quaternion localRotation = Quaternion.identity;
		Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

		public Vector3 position {
			// No scale is kept: world positions here use only the parent's position and rotation,
			// while Unity's also apply the parent's scale.
			get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_Parent.rotation * m_LocalPosition; }
			set { m_LocalPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position); }
		}

		public Quaternion rotation {
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

		internal void SetParent(Transform parent, bool keepWorld)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			if(m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = parent;
			if(m_Parent != null)
				m_Parent.m_Children.Add(this);
			if(keepWorld) {
				position = worldPosition;
				rotation = worldRotation;
			}
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool m_Started;

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
		/// <summary>Cancels this behaviour's pending calls of that method.</summary>
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }

		internal override Component Copy()
		{
			MonoBehaviour copy = (MonoBehaviour)base.Copy();
			copy.m_Started = false;
			return copy;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class TrailRenderer : Renderer
	{
		public float time;
	}

	public class ParticleSystem : Component
	{
		bool m_Playing;
		public Color startColor = Color.white;

		public bool isPlaying { get { return m_Playing; } }
		/// <summary>
		/// Play only sets this object's flag; Unity's Play also plays child particle systems by
		/// default.
		/// </summary>
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
	}

	public class ParticleEmitter : Component
	{
		public float minEmission;
		public float maxEmission;
	}

	public static class Resources
	{
		static Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if(s_Assets.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset))
				return asset;
			return null;
		}

		/// <summary>The host's part: the scene registers an asset under its path; a GameObject
		/// becomes a prefab, out of the scene.</summary>
		public static void Register(string path, Object asset)
		{
			if(asset is GameObject)
				EngineLoop.MakePrefab((GameObject)asset);
			s_Assets[path] = asset;
		}

		internal static void Clear() { s_Assets.Clear(); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime = .02f;
		public static float timeScale = 1f;
	}

	/// <summary>Saved choices and scores, kept in memory.</summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this dictionary and are gone when the process ends, unlike Unity,
		/// which keeps PlayerPrefs on disk.
		/// </summary>
		static Dictionary<string, object> s_Values = new Dictionary<string, object>();

		public static string GetString(string key)
		{
			object value;
			return s_Values.TryGetValue(key, out value) && value is string ? (string)value : string.Empty;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			return s_Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
		}

		public static void SetString(string key, string value) { s_Values[key] = value; }
		public static void SetFloat(string key, float value) { s_Values[key] = value; }
		public static void DeleteAll() { s_Values.Clear(); }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }

		/// <summary>Ends the current scene: every object in it is destroyed at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			// No scene is loaded. The old objects are destroyed at frame end and only the name
			// changes, at once, whereas Unity loads the named scene's objects.
			foreach(GameObject gameObject in EngineLoop.SceneObjects())
				Object.Destroy(gameObject);
			loadedLevelName = name;
		}
	}
}
