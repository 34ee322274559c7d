// Stand-in for the Unity engine's own loop (UnityEngine is not rebuilt here), kept small: the scene's
// objects, Start once, then per frame FixedUpdate, a physics step, Update, the due Invoke calls,
// and Destroy with OnDestroy at the end of the frame. One frame is one fixed step, or a share of one
// where the host renders FramesPerFixedStep frames a step.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		class InvokeCall
		{
			public MonoBehaviour m_Behaviour;
			public string m_Method;
			public float m_Time;
			public float m_Rate;
		}

		static List<GameObject> s_Objects = new List<GameObject>();
		static List<InvokeCall> s_Invokes = new List<InvokeCall>();
		static List<Object> s_ToDestroy = new List<Object>();
		static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static int s_Frame = 0;

		/// <summary>Frames run for each fixed step; FixedUpdate and physics run on the first of them.</summary>
		public static int FramesPerFixedStep = 1;

		/// <summary>Starts a new empty scene: no objects, assets, saved values or time.</summary>
		public static void Reset()
		{
			s_Objects.Clear();
			s_Invokes.Clear();
			s_ToDestroy.Clear();
			Resources.Clear();
			PlayerPrefs.DeleteAll();
			Time.time = 0f;
			Time.timeScale = 1f;
			Application.loadedLevelName = string.Empty;
			FramesPerFixedStep = 1;
			s_Frame = 0;
		}

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			StartNew();
			float fixedStep = Time.fixedDeltaTime * Time.timeScale;
			Time.time += fixedStep / FramesPerFixedStep;
			if(s_Frame++ % FramesPerFixedStep == 0) {
				Time.deltaTime = fixedStep;
				CallAll("FixedUpdate");
				Physics.Simulate(fixedStep);
			}
			Time.deltaTime = fixedStep / FramesPerFixedStep;
			CallAll("Update");
			foreach(InvokeCall call in s_Invokes.ToArray()) {
				if(s_Invokes.Contains(call) == false || call.m_Time > Time.time + 1e-4f)
					continue;
				if(call.m_Rate > 0f)
					call.m_Time += call.m_Rate;
				else
					s_Invokes.Remove(call);
				Call(call.m_Behaviour, call.m_Method, null);
			}
			while(s_ToDestroy.Count > 0) {
				Object obj = s_ToDestroy[0];
				s_ToDestroy.RemoveAt(0);
				if(obj is GameObject)
					DestroyNow((GameObject)obj);
				else if(obj)
					DestroyNow((Component)obj);
			}
		}

		/// <summary>Runs frames for that many seconds of game time.</summary>
		public static void Run(float seconds)
		{
			float end = Time.time + seconds - 1e-4f;
			while(Time.time < end)
				Step();
		}

		/// <summary>Takes an object and all below it out of the scene, as a prefab.</summary>
		public static GameObject MakePrefab(GameObject prefab)
		{
			prefab.m_InScene = false;
			s_Objects.Remove(prefab);
			foreach(Transform child in prefab.transform.m_Children)
				MakePrefab(child.gameObject);
			return prefab;
		}

		internal static void AddToScene(GameObject gameObject)
		{
			gameObject.m_InScene = true;
			s_Objects.Add(gameObject);
		}

		internal static GameObject[] SceneObjects() { return s_Objects.ToArray(); }

		internal static void AddInvoke(MonoBehaviour behaviour, string methodName, float time, float repeatRate)
		{
			InvokeCall call = new InvokeCall();
			call.m_Behaviour = behaviour;
			call.m_Method = methodName;
			call.m_Time = Time.time + time;
			call.m_Rate = repeatRate;
			s_Invokes.Add(call);
		}

		internal static void CancelInvoke(MonoBehaviour behaviour, string methodName)
		{
			s_Invokes.RemoveAll(call => call.m_Behaviour == behaviour && call.m_Method == methodName);
		}

		internal static void Destroy(Object obj)
		{
			if(obj && s_ToDestroy.Contains(obj) == false)
				s_ToDestroy.Add(obj);
		}

		/// <summary>Calls the method of that name, private ones included, with no parameter or with
		/// the value; false when the target has no such method.</summary>
		internal static bool Call(Component target, string methodName, object value)
		{
			string key = target.GetType().FullName + "." + methodName;
			MethodInfo method;
			if(s_Methods.TryGetValue(key, out method) == false) {
				for(Type type = target.GetType(); method == null && type != null; type = type.BaseType) {
					foreach(MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if(candidate.Name == methodName && candidate.GetParameters().Length <= 1)
							method = candidate;
					}
				}
				s_Methods[key] = method;
			}
			if(method == null)
				return false;
			object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { value };
			method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
			return true;
		}

		static void StartNew()
		{
			bool started = true;
			while(started) {
				started = false;
				foreach(MonoBehaviour behaviour in Behaviours(false)) {
					behaviour.m_Started = true;
					started = true;
					Call(behaviour, "Start", null);
				}
			}
		}

		static void CallAll(string methodName)
		{
			foreach(MonoBehaviour behaviour in Behaviours(true)) {
				if(behaviour)
					Call(behaviour, methodName, null);
			}
		}

		static List<MonoBehaviour> Behaviours(bool started)
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach(GameObject gameObject in s_Objects) {
				foreach(Component component in gameObject.m_Components) {
					MonoBehaviour behaviour = component as MonoBehaviour;
					if(behaviour && behaviour.m_Started == started)
						behaviours.Add(behaviour);
				}
			}
			return behaviours;
		}

		static void DestroyNow(GameObject gameObject)
		{
			foreach(Transform child in gameObject.transform.m_Children.ToArray())
				DestroyNow(child.gameObject);
			foreach(Component component in gameObject.m_Components.ToArray())
				DestroyNow(component);
			if(gameObject.transform.parent != null)
				gameObject.transform.parent.m_Children.Remove(gameObject.transform);
			gameObject.m_Destroyed = true;
			s_Objects.Remove(gameObject);
		}

		static void DestroyNow(Component component)
		{
			if(component is MonoBehaviour) {
				Call(component, "OnDestroy", null);
				s_Invokes.RemoveAll(call => call.m_Behaviour == component);
			}
			component.m_Destroyed = true;
			if(component is Transform == false)
				component.gameObject.m_Components.Remove(component);
		}
	}
}
