// Stand-in for the game engine's renderers, materials, shaders and textures. A texture keeps its
// RGBA pixels in native memory behind GetNativeTexturePtr, laid out as
// {int32 width; int32 height; uint8_t* rgba}, which the device stand-in reads and writes. As in the
// engine, a texture's native memory is not freed by the garbage collector.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material[] sharedMaterials = new Material[0];
	}

	public class SkinnedMeshRenderer : Renderer {}

	public static class Shader
	{
		static readonly Dictionary<string, int> ids_ = new Dictionary<string, int>();

		public static int PropertyToID(string name)
		{
			if(!ids_.TryGetValue(name, out int id))
			{
				id = ids_.Count + 1;
				ids_.Add(name, id);
			}
			return id;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> texture_offsets_ = new Dictionary<string, Vector2>();

		/// <summary>A material whose shader has the given texture properties.</summary>
		public Material(params string[] texture_properties)
		{
			foreach(string property in texture_properties)
				texture_offsets_[property] = new Vector2(0, 0);
		}

		public bool HasProperty(string name) { return texture_offsets_.ContainsKey(name); }

		public void SetTextureOffset(string name, Vector2 offset)
		{
			if(!HasProperty(name))
				throw new ArgumentException("Material has no property " + name);
			texture_offsets_[name] = offset;
		}

		public Vector2 GetTextureOffset(string name) { return texture_offsets_[name]; }
	}

	public class Texture2D : Object
	{
		readonly IntPtr native_;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			native_ = Marshal.AllocHGlobal(16);
			IntPtr pixels = Marshal.AllocHGlobal(Math.Max(1, width * height * 4));
			Marshal.Copy(new byte[width * height * 4], 0, pixels, width * height * 4);
			Marshal.WriteInt32(native_, 0, width);
			Marshal.WriteInt32(native_, 4, height);
			Marshal.WriteIntPtr(native_, 8, pixels);
		}

		public int width { get; }
		public int height { get; }

		public IntPtr GetNativeTexturePtr() { return native_; }

		public Color32[] GetPixels32()
		{
			byte[] rgba = new byte[width * height * 4];
			Marshal.Copy(Marshal.ReadIntPtr(native_, 8), rgba, 0, rgba.Length);
			Color32[] pixels = new Color32[width * height];
			for(int i = 0; i < pixels.Length; ++i)
				pixels[i] = new Color32(rgba[i * 4], rgba[i * 4 + 1], rgba[i * 4 + 2], rgba[i * 4 + 3]);
			return pixels;
		}

		public void SetPixels32(Color32[] pixels)
		{
			byte[] rgba = new byte[width * height * 4];
			for(int i = 0; i < pixels.Length && i < width * height; ++i)
			{
				rgba[i * 4] = pixels[i].r;
				rgba[i * 4 + 1] = pixels[i].g;
				rgba[i * 4 + 2] = pixels[i].b;
				rgba[i * 4 + 3] = pixels[i].a;
			}
			Marshal.Copy(rgba, 0, Marshal.ReadIntPtr(native_, 8), rgba.Length);
		}
	}
}
