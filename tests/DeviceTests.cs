/*
 * ColorPalette is checked on single-row textures whose pixels are compared after each change to
 * the Status, and monitor enumeration and desktop duplication are checked against the X server's
 * screen. The X connection is opened once, and the root window is painted orange so that a
 * captured pixel can be compared with a known colour.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

public class DeviceTests
{
	/// <summary>
	/// Builds a texture one pixel high and as wide as the number of pixels given.
	/// </summary>
	static Texture2D Texture(params Color32[] pixels)
	{
		Texture2D texture = new Texture2D(pixels.Length, 1);
		texture.SetPixels32(pixels);
		return texture;
	}

	/// <summary>
	/// Four pixels with different colours and alphas, including fully transparent and nearly
	/// transparent ones.
	/// </summary>
	static readonly Color32[] source = {
		new Color32(200, 100, 50, 77), new Color32(40, 60, 50, 255), new Color32(255, 255, 255, 9), new Color32(128, 128, 128, 0) };

	[Fact]
	public void ColorPaletteConvertsTexturesThroughTheColourTable()
	{
		Texture2D src = Texture(source);
		Texture2D dest = new Texture2D(4, 1);
		ColorPalette.Status status = new ColorPalette.Status();
		ColorPalette.ConvertColor(status, src, ref dest);
		// The default status gives a grey at HSL lightness (max+min)/2: 200 and 50 give 125, 60
		// and 40 give 50, and alpha is copied.
		Assert.Equal(new Color32(125, 125, 125, 77), dest.GetPixels32()[0]);
		Assert.Equal(new Color32(50, 50, 50, 255), dest.GetPixels32()[1]);

		status.base_color.brightness = ColorPalette.brightnessMaxNumber;
		ColorPalette.ConvertColor(status, src, ref dest);
		// At maximum brightness each pixel comes out white.
		Assert.All(dest.GetPixels32(), p => Assert.Equal((255, 255, 255), (p.r, p.g, p.b)));

		status.base_color.SetDefault();
		// With saturation 255 and the default hue, the grey (128,128,128) comes out almost pure
		// red.
		status.base_color.sat = 255;
		ColorPalette.ConvertColor(status, src, ref dest);
		Color32 red = dest.GetPixels32()[3];
		Assert.True(red.r > 250 && red.g < 5 && red.b < 5);

		status.base_color.SetDefault();
		// With threshold 100 and a black shadow, the pixel of lightness 50 turns black while the
		// one of lightness 125 keeps its grey.
		status.shadow_threshold = 100;
		status.shadow_color.brightness = 0;
		ColorPalette.ConvertColor(status, src, ref dest);
		Assert.Equal(new Color32(0, 0, 0, 255), dest.GetPixels32()[1]);
		Assert.Equal(new Color32(125, 125, 125, 77), dest.GetPixels32()[0]);

		Texture2D marked = Texture(new Color32(1, 2, 3, 4), new Color32(1, 2, 3, 4), new Color32(1, 2, 3, 4), new Color32(1, 2, 3, 4));
		// Left 1 and right 2 cover only column 1, so only that pixel is converted and the others
		// keep their marker colour.
		ColorPalette.ConvertColorRect(status, src, new ColorPalette.Rect { left = 1, top = 0, right = 2, bottom = 1 }, ref marked);
		Assert.Equal(new[] { new Color32(1, 2, 3, 4), new Color32(0, 0, 0, 255), new Color32(1, 2, 3, 4), new Color32(1, 2, 3, 4) }, marked.GetPixels32());

		// A null status throws ArgumentNullException.
		Assert.Throws<ArgumentNullException>(() => ColorPalette.ConvertColor(null, src, ref dest));
	}

	[Fact]
	public void ColorPaletteWritesTheTableAndReadsTexturesBack()
	{
		// The table texture is 256 wide, one entry per lightness level.
		Texture2D table = new Texture2D(256, 1);
		ColorPalette.Status status = new ColorPalette.Status();
		ColorPalette.WriteColorTableTexture(status, ref table);
		Color32[] entries = table.GetPixels32();
		// By default entry i is the grey (i,i,i) with alpha 255.
		Assert.Equal(new Color32(0, 0, 0, 255), entries[0]);
		Assert.Equal(new Color32(77, 77, 77, 255), entries[77]);
		status.shadow_threshold = 10;
		status.shadow_color.brightness = ColorPalette.brightnessMaxNumber;
		ColorPalette.WriteColorTableTexture(status, ref table);
		// With threshold 10 and a white shadow, entries below 10 take the shadow colour and
		// entries from 10 on keep the base grey.
		Assert.Equal(new Color32(255, 255, 255, 255), table.GetPixels32()[9]);
		Assert.Equal(new Color32(10, 10, 10, 255), table.GetPixels32()[10]);

		Texture2D src = Texture(source);
		byte[] expected = { 200, 100, 50, 77, 40, 60, 50, 255, 255, 255, 255, 9, 128, 128, 128, 0 };
		// Both readers return the RGBA bytes in pixel order, four per pixel.
		Assert.Equal(expected, ColorPalette.GetPixelArrayNativeFromRGBA8(src));
		Assert.Equal(expected, ColorPalette.GetPixelArrayFromAllFormat(src));
		Assert.Throws<ArgumentNullException>(() => ColorPalette.WriteColorTableTexture(null, ref table));
	}

	/// <summary>
	/// Xlib calls used to find the default screen and its size and to paint the root window.
	/// </summary>
	[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
	[DllImport("libX11.so.6")] static extern int XDefaultScreen(IntPtr display);
	[DllImport("libX11.so.6")] static extern int XDisplayWidth(IntPtr display, int screen);
	[DllImport("libX11.so.6")] static extern int XDisplayHeight(IntPtr display, int screen);
	[DllImport("libX11.so.6")] static extern IntPtr XRootWindow(IntPtr display, int screen);
	[DllImport("libX11.so.6")] static extern int XSetWindowBackground(IntPtr display, IntPtr window, ulong pixel);
	[DllImport("libX11.so.6")] static extern int XClearWindow(IntPtr display, IntPtr window);
	[DllImport("libX11.so.6")] static extern int XSync(IntPtr display, int discard);

	// Held for the whole run: Xvfb resets when its last client leaves, and refuses connections
	// while it does. A server that has just started may need a moment before it answers.
	static readonly IntPtr display = Open();

	/// <summary>
	/// Tries to connect up to 51 times, waiting 100 ms between tries, and returns zero if no
	/// connection is made.
	/// </summary>
	static IntPtr Open()
	{
		IntPtr opened = XOpenDisplay(IntPtr.Zero);
		for (int i = 0; opened == IntPtr.Zero && i < 50; ++i)
		{
			System.Threading.Thread.Sleep(100);
			opened = XOpenDisplay(IntPtr.Zero);
		}
		return opened;
	}

	/// <summary>
	/// Finds the primary monitor by index, reads its size and name, and frees the native monitor
	/// list even when an assertion fails.
	/// </summary>
	static string PrimaryMonitorName(out int width, out int height)
	{
		IntPtr monitors = DLLMonitorData.CreateMonitorData();
		try
		{
			Assert.True(DLLMonitorData.GetMonitorCount(monitors) >= 1);
			int primary = 0;
			while (!DLLMonitorData.IsMonitorPrimary(monitors, primary)) primary++;
			width = DLLMonitorData.GetMonitorWidth(monitors, primary);
			height = DLLMonitorData.GetMonitorHeight(monitors, primary);
			// GetNativeStringToUtf8 hands the callback a buffer and its size, into which the
			// native name is written.
			string name = DllBase.GetNativeStringToUtf8((p, size) => DLLMonitorData.GetMonitorName(monitors, primary, p, size));
			// An index of -1 names no monitor and gives an empty string.
			Assert.Equal("", DllBase.GetNativeStringToUtf8((p, size) => DLLMonitorData.GetMonitorName(monitors, -1, p, size)));
			return name;
		}
		finally
		{
			DLLMonitorData.DeleteMonitorData(monitors);
		}
	}

	[Fact]
	public void MonitorsAreTheXScreens()
	{
		Assert.NotEqual(IntPtr.Zero, display);
		int screen = XDefaultScreen(display);
		string name = PrimaryMonitorName(out int width, out int height);
		// The primary monitor's name ends with a dot and the number of the default X screen, and
		// its size matches that screen.
		Assert.EndsWith("." + screen, name);
		Assert.Equal((XDisplayWidth(display, screen), XDisplayHeight(display, screen)), (width, height));
	}

	delegate void RenderEvent(int event_id);

	[Fact]
	public void DesktopDuplicationCopiesTheScreenIntoATexture()
	{
		// A name that matches no monitor gives a null handle.
		Assert.Equal(IntPtr.Zero, DLLDesktopDuplication.CreateDesktopDuplication("no such screen"));
		Assert.NotEqual(IntPtr.Zero, display);
		string name = PrimaryMonitorName(out int width, out int height);
		IntPtr root = XRootWindow(display, XDefaultScreen(display));
		// The background 0xFF8000 is the colour (255,128,0), which the copied pixels are compared
		// with.
		XSetWindowBackground(display, root, 0xFF8000);
		XClearWindow(display, root);
		// XSync makes the server finish the clear before the screen is captured.
		XSync(display, 0);

		IntPtr duplication = DLLDesktopDuplication.CreateDesktopDuplication(name);
		Assert.NotEqual(IntPtr.Zero, duplication);
		Assert.Equal((width, height), (DLLDesktopDuplication.GetDesktopDuplicationRenderWidth(duplication), DLLDesktopDuplication.GetDesktopDuplicationRenderHeight(duplication)));
		Texture2D texture = new Texture2D(width, height);
		// The duplication draws into the texture's native memory, which GetPixels32 then reads
		// back.
		DLLDesktopDuplication.SetDesktopDuplicationDrawTex(duplication, texture.GetNativeTexturePtr());
		// The render event function is fetched as a function pointer and called with the
		// duplication's event id, as the engine's render thread would call it.
		RenderEvent render = Marshal.GetDelegateForFunctionPointer<RenderEvent>(DLLDesktopDuplication.GetDesktopDuplicationRenderEventFunc());
		render(DLLDesktopDuplication.GetDesktopDuplicationRenderID(duplication));
		Color32[] pixels = texture.GetPixels32();
		// A pixel at row 10, column 10 and the very last pixel are both orange, so the whole
		// screen was copied.
		Assert.Equal(new Color32(255, 128, 0, 255), pixels[10 * width + 10]);
		Assert.Equal(new Color32(255, 128, 0, 255), pixels[pixels.Length - 1]);
		// The mouse pointer is reported visible, with an X position inside the screen.
		Assert.Equal(1, DLLDesktopDuplication.GetDesktopDuplicationIsMousePointerVisible(duplication));
		Assert.InRange(DLLDesktopDuplication.GetDesktopDuplicationGetMousePointerX(duplication), 0, width - 1);
		DLLDesktopDuplication.DeleteDesktopDuplication(duplication);
	}
}
