/*
 * Shared constants and helpers for native interop: library names, Win32 imports, and conversion of
 * native strings into managed bytes and strings. tmp_buff is a single static 8 KB buffer that
 * GetNativeStringToUtf8 and the file system list methods all reuse, so its contents hold only
 * until the next call that writes into it.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

public class DllBase {
	public const string dllName = "cm3d2";
	public const string dllDevoiceName = "device_hook";
	public delegate void NativeWriteStringFunction(IntPtr write_pointer, Int32 buff_size);
	public const Int32 kBuffSize = 8 * 1024;
	public static byte[] tmp_buff = new byte[kBuffSize];
	public class Win32
	{

		[DllImport ("Kernel32.dll", CharSet = CharSet.Unicode)]
		public static extern Int32 MultiByteToWideChar(UInt32 CodePage, UInt32 dwFlags, [MarshalAs(UnmanagedType.LPArray)] byte[] lpMultiByteStr,
		                                               Int32 cbMultiByte, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder lpWideCharStr, Int32 cchWideChar);

		[DllImport ("User32.Dll")]
		public static extern IntPtr GetActiveWindow();

		[DllImport ("User32.Dll")]
		public static extern void SetWindowText(IntPtr hwnd, String text);
	}

	public DllBase () {
	}

	/// <summary>
	/// ネイティブのストリングを読んでstringにコンバートして返り値にします
	/// </summary>
	/// <param name="func">ネイティブの文字列を書くデリゲート。返り値void、writePointerとbuffSizeの引数＆順番厳守　C++のコードのtry_andle_unsafe_buffer_write_functionの引数を参考にしてください</param>
	public unsafe static string GetNativeStringToUtf8(NativeWriteStringFunction func)
	{
		string result;
		fixed(byte* ptr = tmp_buff)
		{
			// The delegate writes into the pinned buffer and is given its full length. The text
			// ends at the first zero byte, or after all 8192 bytes if there is none, and is
			// decoded as UTF-8.
			func((IntPtr)ptr, tmp_buff.Length);
			int len = 0;
			for(;len < tmp_buff.Length; len++)
			{
				if(tmp_buff[len] == 0) {
					break;
				}
			}
			result = System.Text.Encoding.UTF8.GetString(tmp_buff, 0, len);
		}
		return result;
	}

	/// <summary>
	/// ネイティブのUTF8文字列のポインタからbyteの配列を取得する
	/// </summary>
	/// <param name="native_utf8">String Pointer</param>
	/// <returns>取得したbyteの配列</returns>
	public static byte[] NativeUtf8ToByteArray(IntPtr native_utf8)
	{
		int len = 0;
		// Counts bytes up to the terminating zero, which is not copied. An empty native string
		// gives an empty array.
		for(; Marshal.ReadByte(native_utf8, len) != 0; len++);
		byte[] buffer = new byte[len];
		Marshal.Copy(native_utf8, buffer, 0, buffer.Length);
		return buffer;
	}

	/// <summary>
	/// ネイティブのUTF32文字列のポインタからbyteの配列を取得する
	/// </summary>
	/// <param name="native_utf32">String Pointer</param>
	/// <returns>取得したbyteの配列</returns>
	public static byte[] NativeUtf32ToByteArray(IntPtr native_utf32)
	{
		int len = 0;
		// Scans 4-byte units until one equals zero, then turns the unit count into a byte count.
		// For example, "ab" is 2 units, so 8 bytes are copied without the terminator.
		for(; Marshal.ReadInt32(native_utf32, len * 4) != 0; len++);
		len *= 4;
		byte[] buffer = new byte[len];
		Marshal.Copy(native_utf32, buffer, 0, buffer.Length);
		return buffer;
	}

	/// <summary>
	/// ネイティブのUTF8文字列のポインタからstringに変換
	/// </summary>
	/// <param name="nativeUtf8">String Pointer</param>
	/// <returns>取得したstring</returns>
	public static string NativeUtf8ToString(IntPtr nativeUtf8)
	{
		return Encoding.UTF8.GetString(NativeUtf8ToByteArray(nativeUtf8));
	}

	/// <summary>
	/// ネイティブのUTF32文字列のポインタからstringに変換
	/// </summary>
	/// <param name="nativeUtf32">String Pointer</param>
	/// <returns>取得したstring</returns>
	public static string NativeUtf32ToString(IntPtr nativeUtf32)
	{
		return Encoding.UTF32.GetString(NativeUtf32ToByteArray(nativeUtf32));
	}
}
