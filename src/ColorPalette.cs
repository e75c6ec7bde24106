/*
 * Holds colour adjustment settings and passes them to a native colour palette library to recolour
 * textures. Status stores a shadow threshold plus base and shadow Common values, and each setter
 * clamps its value into range. Every public conversion follows the same steps: DllHslSet turns the
 * Status into native HSL parameters, native device data is created, the shadow or the plain native
 * call is chosen by whether the threshold is above zero, and the device data is deleted before
 * returning. Pixel input is an array of 4 bytes per pixel, read from a texture either natively or
 * through GetPixels32.
 */
using UnityEngine;
using System;

public class ColorPalette
{
	public const int hueMaxNumber = 255;
	public const int chromaMaxNumber = 255;
	/// <summary>
	/// Brightness runs from 0 to 510, so the default midpoint of 255 maps to 0 once DllHslSet
	/// subtracts half the range.
	/// </summary>
	public const int brightnessMaxNumber = 255 * 2;
	public const int contrastMaxNumber = 200;
	public const int shadowRateMaxNumber = 255;

	public class Status
	{
		public Status()
		{
			shadow_threshold = 0;
		}

		int shadow_threshold_;
		/// <summary>
		/// Clamped to 0..255, so -5 is stored as 0 and 300 as 255. Any value above 0 turns on the
		/// shadow path in every conversion.
		/// </summary>
		public int shadow_threshold {get{return shadow_threshold_;} set{shadow_threshold_ = Math.Min(Math.Max(0, value), shadowRateMaxNumber);}}

		#region 通常色
		public class Common
		{
			public Common()
			{
				SetDefault();
			}

			int hue_;
			int sat_;
			int brightness_;
			int contrast_;

			public int hue {get{return hue_;} set{hue_ = Math.Min(Math.Max(0, value), hueMaxNumber);}}
			public int sat {get{return sat_;} set{sat_ = Math.Min(Math.Max(0, value), chromaMaxNumber);}}
			public int brightness {get{return brightness_;} set{brightness_ = Math.Min(Math.Max(0, value), brightnessMaxNumber);}}
			public int contrast {get{return contrast_;} set{contrast_ = Math.Min(Math.Max(0, value), contrastMaxNumber);}}

			/// <summary>
			/// After DllHslSet, the default brightness of 255 becomes 0 and the default contrast of
			/// 0 becomes -100, the low end of its range.
			/// </summary>
			public void SetDefault()
			{
				hue = 0;
				sat = 0;
				brightness = 255;
				contrast = 0;
			}
		}

		Common base_color_ = new Common();
		public Common base_color {get{return base_color_;}}

		Common shadow_color_ = new Common();
		public Common shadow_color {get{return shadow_color_;}}
		#endregion 通常色

		public bool IsShadow()
		{
			return (0 < shadow_threshold);
		}
	};

	/// <summary>
	/// Throws ArgumentNullException when either argument is null. It writes into dest_tex through
	/// its native texture pointer.
	/// </summary>
	public static void WriteColorTableTexture(Status status, ref UnityEngine.Texture2D dest_tex)
	{
		if(status == null || dest_tex == null)
		{
			throw new System.ArgumentNullException();
		}

		DLLColorPalette.DllHslParam normal = new DLLColorPalette.DllHslParam();
		DLLColorPalette.DllHslParam shadow = new DLLColorPalette.DllHslParam();
		DllHslSet(status, ref normal, ref shadow);

		IntPtr dev_data = DLLColorPalette.CreateDeviceData();
		if(0 < status.shadow_threshold)
		{
			DLLColorPalette.WriteColorShadowTableToTexture(dev_data, ref normal, ref shadow, status.shadow_threshold, dest_tex.GetNativeTexturePtr());
		}
		else
		{
			DLLColorPalette.WriteColorTableToTexture(dev_data, ref normal, dest_tex.GetNativeTexturePtr());
		}
		DLLColorPalette.DeleteDeviceData(dev_data);
	}

	public static void ConvertColor(Status status, Texture2D src, ref Texture2D dest)
	{
		byte[] pixel_data = GetPixelArrayNativeFromRGBA8(src);
		ConvertColor(status, pixel_data, ref dest);
	}

	public static unsafe void ConvertColor(Status status, byte[] pixel_data, ref Texture2D dest)
	{
		if(status == null)
		{
			throw new System.ArgumentNullException();
		}

		DLLColorPalette.DllHslParam normal = new DLLColorPalette.DllHslParam();
		DLLColorPalette.DllHslParam shadow = new DLLColorPalette.DllHslParam();
		DllHslSet(status, ref normal, ref shadow);

		IntPtr dev_data = DLLColorPalette.CreateDeviceData();
		// pixel_data stays pinned for both native branches, and the device data is deleted only
		// after the block ends.
		fixed(byte* ptr = pixel_data)
		{
			if(!status.IsShadow()) {
				DLLColorPalette.ConvertColor(dev_data, ref normal, (IntPtr)ptr, dest.GetNativeTexturePtr());
			}
			else
			{
				DLLColorPalette.ConvertColorShadow(dev_data, ref normal, ref shadow, status.shadow_threshold, (IntPtr)ptr, dest.GetNativeTexturePtr());
			}
		}
		DLLColorPalette.DeleteDeviceData(dev_data);
	}

	public struct Rect
	{
		public Int32 left;
		public Int32 top;
		public Int32 right;
		public Int32 bottom;
	};
	public static void ConvertColorRect(Status status, Texture2D src, Rect rect, ref Texture2D dest)
	{
		byte[] pixel_data = GetPixelArrayNativeFromRGBA8(src);
		ConvertColorRect(status, pixel_data, rect, ref dest);
	}

	public static unsafe void ConvertColorRect(Status status, byte[] pixel_data, Rect rect, ref Texture2D dest)
	{
		if(status == null)
		{
			throw new System.ArgumentNullException();
		}

		// The managed Rect is copied field by field into the native layout. Its bounds are passed
		// as given, with no clamping to the texture size.
		DLLColorPalette.Rect native_rect = new DLLColorPalette.Rect();
		native_rect.left = rect.left;
		native_rect.top = rect.top;
		native_rect.right = rect.right;
		native_rect.bottom = rect.bottom;

		DLLColorPalette.DllHslParam normal = new DLLColorPalette.DllHslParam();
		DLLColorPalette.DllHslParam shadow = new DLLColorPalette.DllHslParam();
		DllHslSet(status, ref normal, ref shadow);

		IntPtr dev_data = DLLColorPalette.CreateDeviceData();
		fixed(byte* ptr = pixel_data)
		{
			if(!status.IsShadow()) {
				DLLColorPalette.ConvertColorRect(dev_data, ref normal, (IntPtr)ptr, ref native_rect, dest.GetNativeTexturePtr());
			}
			else
			{
				DLLColorPalette.ConvertColorShadowRect(dev_data, ref normal, ref shadow, status.shadow_threshold, (IntPtr)ptr, ref native_rect, dest.GetNativeTexturePtr());
			}
		}
		DLLColorPalette.DeleteDeviceData(dev_data);
	}

	/// <summary>
	/// Brightness and contrast become signed offsets around their midpoints: brightness 300 gives
	/// 300 - 255 = 45, and contrast 50 gives 50 - 100 = -50. Hue and saturation pass through
	/// unchanged. The shadow parameters are filled only when IsShadow() is true, and only in that
	/// case does a shadow native call receive them.
	/// </summary>
	private static void DllHslSet(Status src, ref DLLColorPalette.DllHslParam normal, ref DLLColorPalette.DllHslParam shadow)
	{
		normal.brightness = src.base_color.brightness - brightnessMaxNumber / 2;
		normal.contrast   = src.base_color.contrast   - contrastMaxNumber / 2;
		normal.hue        = src.base_color.hue;
		normal.sat        = src.base_color.sat;
		if (src.IsShadow()) {
			shadow.brightness = src.shadow_color.brightness - brightnessMaxNumber / 2;
			shadow.contrast   = src.shadow_color.contrast   - contrastMaxNumber / 2;
			shadow.hue        = src.shadow_color.hue;
			shadow.sat        = src.shadow_color.sat;
		}
	}

	/// <summary>
	/// byte配列(sizeを保持しているもの)のポインタ取得
	/// 色変換に渡せる配列は32bit RGBA形式なので注意
	/// </summary>
	public static unsafe byte[] GetPixelArrayNativeFromRGBA8(Texture2D tex)
	{
		if(tex == null)
		{
			throw new System.ArgumentNullException();
		}
		// Sized as width × height × 4, so a 256×128 texture needs 131072 bytes. The native call
		// fills the array from the native texture pointer.
		int source_byte = tex.width * tex.height * 4;
		IntPtr dev_data = DLLColorPalette.CreateDeviceData();
		byte[] native_data = new byte[source_byte];
		fixed(byte* ptr = native_data)
		{
			DLLColorPalette.CreateByteDataFromTexture(dev_data, tex.GetNativeTexturePtr(), (IntPtr)ptr);
		}
		DLLColorPalette.DeleteDeviceData(dev_data);

		return native_data;
	}

	/// <summary>
	/// byte配列(sizeを保持しているもの)のポインタ取得
	/// 色変換に渡せる配列は32bit RGBA形式なので注意
	/// </summary>
	public static byte[] GetPixelArrayFromAllFormat(Texture2D tex)
	{
		if(tex == null)
		{
			throw new System.ArgumentNullException();
		}
		int source_byte = tex.width * tex.height * 4;
		byte[] native_data = new byte[source_byte];

		// GetPixels32 returns pixels in order, so one running source index and a target index
		// stepping by 4 copy them as R, G, B, A. The two loops together count width × height
		// pixels.
		Color32[] pixels = tex.GetPixels32();
		int target_pos = 0;
		int source_pos = 0;
		for(int i = 0; i < tex.height; ++i)
		{
			for(int ii = 0; ii < tex.width; ++ii)
			{
				native_data[target_pos] = pixels[source_pos].r;
				native_data[target_pos + 1] = pixels[source_pos].g;
				native_data[target_pos + 2] = pixels[source_pos].b;
				native_data[target_pos + 3] = pixels[source_pos].a;
				target_pos += 4;
				++source_pos;
			}
		}

		return native_data;
	}
}
