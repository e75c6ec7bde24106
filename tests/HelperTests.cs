/*
 * Checks helper classes. NInput reports queued clicks and wheel moves in VR mode and otherwise
 * reads Input directly. NDebug warnings and asserts write to stderr, show a message box, quit and
 * throw. DllBase reads native UTF-8 and UTF-32 strings, and DelegateHandleSet holds one GC handle
 * for a delegate. Multicast delegates get a handler count. Tests that change static input state
 * restore it in finally.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using Xunit;

public class HelperTests
{
	[Fact]
	public void NInputInVrModeReportsQueuedClicksAndWheelForOneUpdate()
	{
		NInput.IsModeVR = true;
		try
		{
			NInput.QueueMouseDown(0);
			NInput.QueueWheelDelta(0.5f);
			Input.axes["Mouse ScrollWheel"] = 0.25f;
			// One SelfUpdateVR consumes the queue. The down edge shows for that update only while
			// the held state stays, and the queued wheel 0.5 adds to the real 0.25 to give 0.75,
			// then drops back to 0.25.
			NInput.SelfUpdateVR();
			Assert.True(NInput.GetMouseButtonDown(0));
			Assert.True(NInput.GetMouseButton(0));
			Assert.Equal(0.75f, NInput.GetAxis("Mouse ScrollWheel"));

			NInput.SelfUpdateVR();
			Assert.False(NInput.GetMouseButtonDown(0));
			Assert.True(NInput.GetMouseButton(0));
			Assert.Equal(0.25f, NInput.GetAxis("Mouse ScrollWheel"));

			// A queued release gives an up edge and clears the held state.
			NInput.QueueMouseUp(0);
			NInput.SelfUpdateVR();
			Assert.True(NInput.GetMouseButtonUp(0));
			Assert.False(NInput.GetMouseButton(0));
		}
		finally
		{
			NInput.IsModeVR = false;
			Input.axes.Clear();
		}
	}

	[Fact]
	public void NInputOutsideVrModeReadsInput()
	{
		Input.mouseButtonDown[1] = true;
		try
		{
			// Outside VR mode the queued press is ignored and the real Input state is reported.
			NInput.QueueMouseDown(2);
			NInput.SelfUpdateVR();
			Assert.True(NInput.GetMouseButtonDown(1));
			Assert.False(NInput.GetMouseButtonDown(2));
		}
		finally
		{
			Input.mouseButtonDown[1] = false;
		}
	}

	[Fact]
	public void NDebugWarningLogsAndShowsTheMessageBox()
	{
		string err = Capture.Stderr(() => NDebug.Warning(false, () => "no material"));
		Assert.Contains("NWarning!", err);
		Assert.Contains("[MessageBox] Warning:", err);
		Assert.Contains("no material", err);
		// A true condition writes nothing. The message may be given as text or as a function that
		// builds it.
		Assert.Equal("", Capture.Stderr(() => NDebug.Warning(true, "fine")));
	}

	[Fact]
	public void NDebugAssertsLogShowTheBoxQuitAndThrow()
	{
		string quit = "";
		string err = Capture.Stderr(() => quit = Capture.Stdout(() =>
		{
			// A failed assert throws Exception carrying the message. AssertNull(false) reports a
			// null pointer, and a parse error joins its label and the inner message with a
			// newline.
			Assert.Equal("broken", Assert.Throws<Exception>(() => NDebug.Assert(false, "broken")).Message);
			Assert.Throws<Exception>(() => NDebug.AssertNull(false));
			Exception parse = Assert.Throws<Exception>(() => NDebug.AssertParseError("Foo", new FormatException("bad")));
			Assert.Equal("Parse Error.=>Foo\nbad", parse.Message);
			NDebug.Assert(true, "never");
		}));
		Assert.Contains("NAssert! broken", err);
		Assert.Contains("NAssert! NullPointerException", err);
		Assert.Contains("[MessageBox] Error:", err);
		Assert.DoesNotContain("never", err);
		Assert.Contains("Application.Quit", quit);
	}

	[Fact]
	public void NDebugAssertMessageWithNoThrowOnlyReports()
	{
		string quit = "";
		// The form with the message first reports on stderr but neither quits nor throws.
		string err = Capture.Stderr(() => quit = Capture.Stdout(() => NDebug.Assert("soft", true)));
		Assert.Contains("NAssert! soft", err);
		Assert.DoesNotContain("Application.Quit", quit);
	}

	[Fact]
	public void DllBaseReadsNativeStrings()
	{
		// The callback writes into the buffer it is given. Reading stops at the first zero byte,
		// so "rest" is dropped.
		string text = DllBase.GetNativeStringToUtf8((p, size) =>
		{
			byte[] bytes = Encoding.UTF8.GetBytes("日本語\0rest");
			Marshal.Copy(bytes, 0, p, bytes.Length);
		});
		Assert.Equal("日本語", text);

		IntPtr utf8 = Marshal.StringToCoTaskMemUTF8("テキスト");
		IntPtr utf32 = Marshal.AllocHGlobal(16);
		// Four UTF-32 code points of 4 bytes fill the 16 bytes, the last one being the terminator.
		// The emoji is one code point there but two chars in the result.
		Marshal.Copy(Encoding.UTF32.GetBytes("ab😀\0"), 0, utf32, 16);
		try
		{
			Assert.Equal("テキスト", DllBase.NativeUtf8ToString(utf8));
			Assert.Equal("ab😀", DllBase.NativeUtf32ToString(utf32));
		}
		finally
		{
			Marshal.FreeCoTaskMem(utf8);
			Marshal.FreeHGlobal(utf32);
		}
	}

	[Fact]
	public void DelegateHandleSetHoldsOneHandleUntilFreed()
	{
		DelegateHandleSet<Action> set = new DelegateHandleSet<Action>();
		// Free on an empty set does nothing. A second Create replaces the first delegate, so the
		// handle targets the newest one.
		set.Free();
		set.Create(() => {});
		Action second = () => {};
		set.Create(second);
		Assert.Same(second, set.handle.Target);
		set.Free();
		Assert.Null(set.delegate_object);
		Assert.False(set.handle.IsAllocated);
	}

	[Fact]
	public void MulticastDelegateLengthCountsHandlers()
	{
		Action none = null;
		Action two = () => {};
		two += () => {};
		// A null delegate counts 0, which works because GetLength is an extension method.
		Assert.Equal(0, none.GetLength());
		Assert.Equal(2, two.GetLength());
	}
}
