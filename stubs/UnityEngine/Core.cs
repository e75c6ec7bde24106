// Stand-in for the game engine's core types (Debug, Application, Object, components, game
// objects, attributes). Plain C# so that the project's scripts can run without the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace AOT
{
	/// <summary>Marks a static method that native code calls back; the stand-in only carries it.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) {}
	}
}

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void Break() { Console.Error.WriteLine("Debug.Break"); }
	}

	public static class Application
	{
		public static void Quit() { Console.Out.WriteLine("Application.Quit"); }
		public static void OpenURL(string url) { Console.Out.WriteLine("Application.OpenURL " + url); }
	}

	public class Object
	{
		public string name;
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {}

	public class Transform : Component {}

	public class GameObject : Object
	{
		readonly List<Component> components_ = new List<Component>();

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components_.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach(Component component in components_)
			{
				if(component is T found)
					return found;
			}
			return null;
		}

		/// <summary>Calls the named method, private ones too, on every component that has it.</summary>
		public void SendMessage(string methodName)
		{
			foreach(Component component in components_.ToArray())
			{
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if(method != null)
					method.Invoke(component, null);
			}
		}
	}
}
