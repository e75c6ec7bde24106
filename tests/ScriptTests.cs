/*
 * Checks the TJS script singleton over a folder file system. It covers expressions, string
 * joining, a registered host function, the dm print function, error reports on stderr and running
 * a script file. It then checks that Release clears Instance, so Create makes a fresh one. Each
 * test releases the singleton in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class ScriptTests
{
	/// <summary>
	/// Writes each named text into a new temp folder and returns a file system with that folder
	/// added. The caller disposes it.
	/// </summary>
	static FileSystemWindows Folder(params (string name, string text)[] files)
	{
		string dir = Capture.TempDir();
		foreach (var file in files)
			File.WriteAllText(Path.Combine(dir, file.name), file.text);
		FileSystemWindows fs = new FileSystemWindows();
		fs.AddFolder(dir);
		return fs;
	}

	[Fact]
	public void ScriptEvaluatesExpressionsFunctionsAndFiles()
	{
		using FileSystemWindows fs = Folder(("calc.tjs", "var a = 2;\na * 21"));
		TJSScript tjs = TJSScript.Create(fs);
		try
		{
			using TJSVariant result = new TJSVariant();
			TJSVariant r = result;
			// Dividing integers gives a real, 10 / 4 = 2.5. x keeps its value between calls, so
			// the next string shows 7, and the comparison prints true as 1.
			tjs.ExecScript("x = 7; (x + 3) / 4", ref r);
			Assert.Equal(TJSVariantRef.Type.tvtReal, result.type);
			Assert.Equal(2.5f, result.AsReal());
			tjs.ExecScript("'n=' + x + (-x < 0)", ref r);
			Assert.Equal("n=71", result.AsString());

			List<string> seen = new List<string>();
			// Arguments arrive in order as variants. The string "40" stays tvtString and AsInteger
			// converts it, giving 42.
			tjs.AddFunction("add", (args, ret) =>
			{
				seen.Add(args.Length + ":" + args[1].type);
				ret.SetInteger(args[0].AsInteger() + args[1].AsInteger());
			});
			tjs.ExecScript("add(2, \"40\")", ref r);
			Assert.Equal(42, result.AsInteger());
			Assert.Equal(new[] { "2:tvtString" }, seen);

			Assert.Contains("hello\n3", Capture.Stdout(() => tjs.ExecScript("dm('hello', 3)")).Replace("\r", ""));

			// Errors are written to stderr rather than thrown, and unknown names carry their
			// position, here (1:5).
			string err = Capture.Stderr(() => tjs.ExecScript("1 +; add(1, 1)", ref r));
			Assert.Contains("例外", err);
			Assert.Contains("syntax error", err);
			Assert.Contains("unknown name foo (1:5)", Capture.Stderr(() => tjs.ExecScript("1 + foo")));
			Assert.Contains("unknown function bar", Capture.Stderr(() => tjs.EvalScript("bar(1)")));

			using AFileBase file = fs.FileOpen("calc.tjs");
			// Running an opened file yields its last expression, 2 * 21 = 42.
			tjs.ExecScript(file, ref r);
			Assert.Equal(42, result.AsInteger());
		}
		finally
		{
			TJSScript.Release();
		}
	}

	[Fact]
	public void ReleasedScriptCanBeCreatedAgain()
	{
		using FileSystemWindows fs = Folder();
		UInt64 first = TJSScript.Create(fs).GetUniqueID();
		TJSScript.Release();
		Assert.Null(TJSScript.Instance);
		TJSScript tjs = TJSScript.Create(fs);
		try
		{
			// An instance created after Release gets a different unique id and still prints
			// through dm.
			Assert.NotEqual(first, tjs.GetUniqueID());
			Assert.Contains("again", Capture.Stdout(() => tjs.ExecScript("dm('again')")));
		}
		finally
		{
			TJSScript.Release();
		}
	}
}
