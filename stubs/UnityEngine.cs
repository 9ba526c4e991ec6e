// Stand-in for the engine's core (UnityEngine), which these machines lack. It holds only the
// members that src/, the example and the tests call. The host plays the engine's part: it sets
// Time.deltaTime before each frame and calls the components' callbacks that physics would call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Base of everything the engine owns. Tests true while the reference is set.
	/// </summary>
	public class Object
	{
		public string name { get; set; }

		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null);
		}
	}

	/// <summary>
	/// Holds components and a Transform. AddComponent sends Awake, then OnEnable when the object
	/// is active; SetActive sends OnEnable or OnDisable where the active state changes.
	/// </summary>
	public class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
		}

		public Transform transform { get; }

		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public bool CompareTag(string otherTag)
		{
			return tag == otherTag;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			component.SendMessage("Awake");

			if (activeInHierarchy)
			{
				component.SendMessage("OnEnable");
			}

			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T) components.Find(component => component is T);
		}

		/// <summary>
		/// Looks at this object first, then up its parents.
		/// </summary>
		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform current = transform; current != null; current = current.parent)
			{
				T component = current.gameObject.GetComponent<T>();

				if (component != null)
				{
					return component;
				}
			}

			return null;
		}

		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			activeSelf = value;

			if (activeInHierarchy != wasActive)
			{
				SendActivation(wasActive ? "OnDisable" : "OnEnable");
			}
		}

		private void SendActivation(string message)
		{
			foreach (Component component in components)
			{
				component.SendMessage(message);
			}

			foreach (Transform child in transform.children)
			{
				if (child.gameObject.activeSelf)
				{
					child.gameObject.SendActivation(message);
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		/// <summary>
		/// Calls the parameterless method of that name, public or private, as the engine does.
		/// </summary>
		internal void SendMessage(string methodName)
		{
			for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);

				if (method != null)
				{
					method.Invoke(this, null);

					return;
				}
			}
		}
	}

	public class Behaviour : Component
	{
		public bool isActiveAndEnabled => gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	/// <summary>
	/// Position only adds up the parents' positions; rotation is not modelled.
	/// </summary>
	public class Transform : Component
	{
		private Transform parentTransform;

		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Vector3 position => parent == null ? localPosition : parent.position + localPosition;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				parentTransform?.children.Add(this);
			}
		}
	}

	public class Collider : Component
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial { get; set; }
	}

	public class Mesh : Object
	{
	}

	public class Material : Object
	{
	}

	public class Sprite : Object
	{
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		/// <summary>
		/// t is clamped to 0..1.
		/// </summary>
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Math.Max(0, Math.Min(1, t));

			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public override string ToString()
		{
			return $"({x}, {y}, {z})";
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black => new Color(0, 0, 0);

		public static Color white => new Color(1, 1, 1);

		public static Color yellow => new Color(1, 1, 0);
	}

	/// <summary>
	/// The host sets deltaTime before each frame.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get; set; }
	}

	public static class Debug
	{
		public static void LogWarning(object message)
		{
			Console.WriteLine($"Warning: {message}");
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}
}

namespace UnityEngine.Serialization
{
	/// <summary>
	/// Lets the namespace resolve; nothing reads it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName)
		{
		}
	}
}
