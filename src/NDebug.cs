using UnityEngine;
using System.Diagnostics;

/// <summary>
/// 再定義 Debugクラス
/// </summary>
public static class NDebug
{
	/// <summary>
	/// Assert時にアプリケーションを終了させるかどうか
	/// </summary>
	/// <remarks>
	/// Runtime中に変更することを想定していません
	/// </remarks>
	public static bool m_bQuitWhenAssert = true;
    /// <summary>
    /// 汎用MessageBox
    /// </summary>
    /// <remarks>
    /// 汎用MessageBox
    /// </remarks>
    static public void MessageBox(string f_strTitle, string f_strMsg)
    {
 
        // Every dialog shown by this class goes through here with the same window handle and flag
        // 0.
        NUty.WinMessageBox(NUty.GetWindowHandle(), f_strMsg, f_strTitle, 0);
       
    }

	/// <summary>
	/// 警告
	/// </summary>
	/// <remarks>
	/// マテリアルがないとか。
	/// </remarks>
	public static void Warning( bool condition, System.Func<string> getMessage )
	{
		if( !condition )
		{
			// getMessage runs only when the check fails, so building the text costs nothing on
			// success.
			Warning( getMessage() );
		}
	}

	/// <summary>
	/// 警告
	/// </summary>
	/// <remarks>
	/// マテリアルがないとか。
	/// </remarks>
	public static void Warning( bool condition, string message )
	{
		if( !condition )
		{
			Warning( message );
		}
	}

	/// <summary>
	/// 警告
	/// </summary>
	/// <remarks>
	/// マテリアルがないとか。
	/// </remarks>
	public static void Warning( string message )
	{
		// Frames inside NDebug are skipped, so through the bool overloads the file and line are
		// still the caller's. Without debug symbols the file name is null and the line is 0.
		int skip = 1;
		while( new System.Diagnostics.StackFrame( skip ).GetMethod()?.DeclaringType == typeof( NDebug ) ) ++skip;
		var st = new System.Diagnostics.StackFrame( skip, true );
		string fileName = st.GetFileName();
		int line = st.GetFileLineNumber();
        string caption = "Warning";

		string text = fileName + "(" + line + ") \n" + message;

        UnityEngine.Debug.LogWarning("NWarning! " + text);
        NDebug.MessageBox(caption, text);
	}

    /// <summary>
    /// 不正なnull値判定
    /// </summary>
    /// <param name="condition">判定</param>
    public static void AssertNull(bool condition)
    {
        if (!condition)
        {
            // The file and line appear only in the dialog text. The log line carries just the
            // fixed message.
            var st = new System.Diagnostics.StackFrame(1, true);
            string fileName = st.GetFileName();
            int line = st.GetFileLineNumber();
            string caption = "Error";
            string message = "NullPointerException";

            string text = fileName + "(" + line + ") \n" + message;

            UnityEngine.Debug.LogError("NAssert! " + "NullPointerException");
            NDebug.MessageBox(caption, text);
            // Break pauses the editor, and Application.Quit has no effect in the editor. The throw
            // below still runs, so the caller never continues.
            UnityEngine.Debug.Break();
            if (m_bQuitWhenAssert == true)
            {
                Application.Quit();
            }

            throw new System.Exception("NullPointerException");
        }
    }


    /// <summary>
    /// 表明
    /// </summary>
    /// <param name="condition">判定</param>
    /// <param name="message">メッセージ</param>
    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            System.Diagnostics.StackFrame st = new System.Diagnostics.StackFrame(1, true);
            string fileName = st.GetFileName();
            int line = st.GetFileLineNumber();
            string caption = "Error";

            string text = fileName + "(" + line + ") \n" + message;

			UnityEngine.Debug.LogError( "NAssert! " + message );
            NDebug.MessageBox(caption, text);
			UnityEngine.Debug.Break();
			if( m_bQuitWhenAssert == true )
			{
			    Application.Quit ();
			}

			throw new System.Exception(message);
		}
    }



	/// <summary>
	/// 表明
	/// </summary>
	/// <param name="condition">判定</param>
	public static void Assert( bool condition )
	{
		if( !condition )
		{
		    // The message comes first and nothrow is false, so this path quits when configured and
		    // then throws.
		    Assert ("不明なエラーが発生しました。", false);
		}
	}

	/// <summary>
	/// 表明
	/// </summary>
	/// <param name="message">メッセージ</param>
	public static void Assert( string message, bool nothrow = false )
	{
		{
			// This overload always reports. With nothrow true it logs, shows the dialog and
			// pauses, then returns without quitting or throwing. Frames inside NDebug are skipped,
			// so through the bool overloads the file and line are still the caller's.
			int skip = 1;
			while( new System.Diagnostics.StackFrame( skip ).GetMethod()?.DeclaringType == typeof( NDebug ) ) ++skip;
			System.Diagnostics.StackFrame st = new System.Diagnostics.StackFrame(skip, true);
			string fileName = st.GetFileName();
			int line = st.GetFileLineNumber();
            string caption = "Error";

			string text = fileName + "(" + line + ") \n" + message;

			UnityEngine.Debug.LogError( "NAssert! " + message );
            NDebug.MessageBox(caption, text);
			UnityEngine.Debug.Break();
			if( !nothrow )
			{
				if( m_bQuitWhenAssert == true )
				{
				    Application.Quit ();
				}

				throw new System.Exception(message);
			}
		}
	}

	/// <summary>
	/// 表明
	/// </summary>
	/// <param name="condition">判定</param>
	/// <param name="getMessage">メッセージ</param>
	public static void Assert( bool condition, System.Func<string> getMessage )
	{
		if( !condition )
		{
			Assert ( getMessage(), false );
		}
	}

	/// <summary>
	/// Parseエラー
	/// </summary>
	/// <param name="enumName">列挙型名(任意)</param>
	/// <param name="e">例外(任意)</param>
	public static void AssertParseError( string enumName, System.Exception e )
	{
		// For example, enumName "Foo" with e.Message "bad" gives "Parse Error.=>Foo\nbad".
		string message = "Parse Error." + ( !string.IsNullOrEmpty( enumName ) ? "=>" + enumName : string.Empty );
		if( e != null )
		{
			message += "\n" + e.Message;
		}

		System.Diagnostics.StackFrame st = new System.Diagnostics.StackFrame(1, true);
		string fileName = st.GetFileName();
		int line = st.GetFileLineNumber();
		string caption = "Error";

		string text = fileName + "(" + line + ") \n" + message;
		
		UnityEngine.Debug.LogError( "NAssert! " + message );
		NDebug.MessageBox(caption, text);
		UnityEngine.Debug.Break();
		if( m_bQuitWhenAssert == true )
		{
		    Application.Quit ();
		}
		// This method always throws, even when m_bQuitWhenAssert is false.
		throw new System.Exception(message);
	}
}
