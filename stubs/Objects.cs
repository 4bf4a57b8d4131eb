// Stand-in for the Unity engine: objects, components, transforms and the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>
		/// Clones a game object with its components and children into the scene; the clones wake
		/// at once and start on the next frame.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject pClone = ((GameObject)original).Clone(null);
			pClone.transform.position = position;
			pClone.transform.rotation = rotation;
			pClone.Wake();
			return pClone;
		}

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj != null)
			{
				Engine.m_Destroyed.Add((GameObject)obj);
			}
		}

		/// <summary>
		/// No scene is ever unloaded here, so every object is kept anyway.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}
	}

	public class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_Prefab;
		public bool active = true;

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			m_Prefab = prefab;
			AddComponent<Transform>();
			if (!prefab)
			{
				Engine.m_Objects.Add(this);
			}
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)m_Components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		internal bool m_ActiveInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.m_ActiveInHierarchy); }
		}

		/// <summary>
		/// Wakes the new component at once unless the object is a prefab.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T pComponent = new T();
			pComponent.gameObject = this;
			m_Components.Add(pComponent);
			if (!m_Prefab)
			{
				Engine.Call(pComponent, "Awake");
			}
			return pComponent;
		}

		public T GetComponent<T>() where T : Component
		{
			return m_Components.Find(c => c is T) as T;
		}

		public Component GetComponent(string type)
		{
			return m_Components.Find(c => c.GetType().Name == type);
		}

		/// <summary>
		/// This object's and its active children's components, depth first.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found) where T : Component
		{
			foreach (Component pComponent in m_Components)
			{
				if (pComponent is T)
				{
					found.Add((T)pComponent);
				}
			}
			foreach (Transform pChild in transform.m_Children)
			{
				if (pChild.gameObject.active)
				{
					pChild.gameObject.Collect(found);
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform pChild in transform.m_Children)
			{
				pChild.gameObject.SetActiveRecursively(state);
			}
		}

		/// <summary>
		/// The first active object in the scene with this name; prefabs are not in the scene.
		/// </summary>
		public static GameObject Find(string name)
		{
			return Engine.m_Objects.Find(o => o.name == name && o.m_ActiveInHierarchy);
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject pClone = new GameObject(name + "(Clone)");
			pClone.active = active;
			pClone.transform.localScale = transform.localScale;
			pClone.transform.rotation = transform.rotation;
			pClone.transform.position = transform.position;
			pClone.transform.parent = parent;
			for (int i = 1; i < m_Components.Count; i++)
			{
				pClone.m_Components.Add(m_Components[i].CloneFor(pClone));
			}
			foreach (Transform pChild in transform.m_Children)
			{
				pChild.gameObject.Clone(pClone.transform);
			}
			return pClone;
		}

		internal void Wake()
		{
			for (int i = 1; i < m_Components.Count; i++)
			{
				Engine.Call(m_Components[i], "Awake");
			}
			foreach (Transform pChild in transform.m_Children)
			{
				pChild.gameObject.Wake();
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Light light { get { return gameObject.light; } }
		public Camera camera { get { return gameObject.camera; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return gameObject.GetComponent(type);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return gameObject.GetComponentsInChildren<T>();
		}

		internal Component CloneFor(GameObject pOwner)
		{
			Component pClone = (Component)MemberwiseClone();
			pClone.gameObject = pOwner;
			return pClone;
		}
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;
	}

	/// <summary>
	/// Positions are world positions: moving a transform moves its children with it.
	/// </summary>
	public class Transform : Component
	{
		Vector3 m_Position;
		Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position
		{
			get { return m_Position; }
			set
			{
				Vector3 delta = value - m_Position;
				m_Position = value;
				foreach (Transform pChild in m_Children)
				{
					pChild.position += delta;
				}
			}
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (m_Parent != null)
				{
					m_Parent.m_Children.Remove(this);
				}
				m_Parent = value;
				if (value != null)
				{
					value.m_Children.Add(this);
				}
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		public void LookAt(Vector3 worldPosition)
		{
			rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
		}

		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, localScale); } }
	}

	/// <summary>
	/// The engine's part that the host plays: scenes, prefabs and the frame loop.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> m_Objects = new List<GameObject>();
		internal static List<GameObject> m_Destroyed = new List<GameObject>();

		/// <summary>
		/// Empties the scene and the engine's per-frame state.
		/// </summary>
		public static void NewScene()
		{
			m_Objects.Clear();
			m_Destroyed.Clear();
			Input.m_Pressed.Clear();
			GUI.Reset();
			Application.loadedLevel = 0;
			RenderSettings.fogColor = Color.black;
			RenderSettings.fogDensity = 0;
		}

		/// <summary>
		/// An object kept out of the scene, for Instantiate to clone: it neither wakes, runs nor
		/// is found.
		/// </summary>
		public static GameObject Prefab(string name)
		{
			return new GameObject(name, true);
		}

		/// <summary>
		/// Each frame: Start for what was not started, then Update, then OnGUI, then the Destroys.
		/// Keys and clicks the host gave count for the first of these frames.
		/// </summary>
		public static void RunFrames(int count, float deltaTime)
		{
			Time.deltaTime = deltaTime;
			for (int frame = 0; frame < count; frame++)
			{
				List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
				foreach (GameObject pObject in m_Objects)
				{
					if (pObject.m_ActiveInHierarchy)
					{
						foreach (Component pComponent in pObject.m_Components)
						{
							if (pComponent is MonoBehaviour)
							{
								behaviours.Add((MonoBehaviour)pComponent);
							}
						}
					}
				}
				foreach (MonoBehaviour pBehaviour in behaviours)
				{
					if (!pBehaviour.m_Started)
					{
						pBehaviour.m_Started = true;
						Call(pBehaviour, "Start");
					}
				}
				foreach (MonoBehaviour pBehaviour in behaviours)
				{
					Call(pBehaviour, "Update");
				}
				GUI.BeginFrame();
				foreach (MonoBehaviour pBehaviour in behaviours)
				{
					Call(pBehaviour, "OnGUI");
				}
				GUI.EndFrame();
				Input.m_Pressed.Clear();
				EndFrame();
			}
		}

		static void EndFrame()
		{
			HashSet<GameObject> gone = new HashSet<GameObject>();
			foreach (GameObject pObject in m_Destroyed)
			{
				pObject.transform.parent = null;
				Forget(pObject, gone);
			}
			m_Destroyed.Clear();
			m_Objects.RemoveAll(gone.Contains);
		}

		static void Forget(GameObject pObject, HashSet<GameObject> gone)
		{
			gone.Add(pObject);
			foreach (Transform pChild in pObject.transform.m_Children)
			{
				Forget(pChild.gameObject, gone);
			}
		}

		static Dictionary<(Type, string), MethodInfo> m_Methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Call(Component pComponent, string message)
		{
			if (!(pComponent is MonoBehaviour))
			{
				return;
			}
			(Type, string) key = (pComponent.GetType(), message);
			if (!m_Methods.TryGetValue(key, out MethodInfo method))
			{
				method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				m_Methods[key] = method;
			}
			try
			{
				method?.Invoke(pComponent, null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException);
			}
		}
	}
}
