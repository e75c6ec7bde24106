// Stand-in for the game engine's value types and animation clips. An AnimationClip records each
// SetCurve it receives so that a host can read the result.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}

	public class AnimationCurve
	{
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		/// <summary>
		/// Unity's AnimationCurve.keys can also be set and hands back a copy; here it is read-only
		/// and returns the very array given.
		/// </summary>
		public Keyframe[] keys { get; }
	}

	public class AnimationClip : Object
	{
		public class Binding
		{
			public string path;
			public Type type;
			public string property;
			public AnimationCurve curve;
		}

		public bool legacy;
		public readonly List<Binding> curves = new List<Binding>();

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves.Add(new Binding { path = relativePath, type = type, property = propertyName, curve = curve });
		}
	}
}
