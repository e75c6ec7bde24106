/*
 * Small Windows helpers: one returns the handle of the active window through DllBase.Win32, the
 * other calls the MessageBoxW function of User32.Dll to show a Unicode message box.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// ウィンドウ関係のユーティリティ
/// </summary>
public class NUty
{
	/// <summary>
	/// アクティブなウィンドウのハンドルを取得する
	/// </summary>
	public static IntPtr GetWindowHandle()
	{
		return DllBase.Win32.GetActiveWindow();
	}

	/// <summary>
	/// Windowsのメッセージボックスを表示する
	/// </summary>
	[DllImport("User32.Dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
	public static extern int WinMessageBox(IntPtr hwnd, string text, string caption, int type);
}
