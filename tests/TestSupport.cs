using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// The project shares static buffers and singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Reads what managed and native code print while an action runs.</summary>
public static class Capture
{
	[DllImport("libc.so.6")] static extern int dup(int fd);
	[DllImport("libc.so.6")] static extern int dup2(int fd, int fd2);
	[DllImport("libc.so.6")] static extern int close(int fd);

	public static string Stdout(Action action)
	{
		TextWriter saved = Console.Out;
		StringWriter writer = new StringWriter();
		Console.SetOut(writer);
		try { action(); }
		finally { Console.SetOut(saved); }
		return writer.ToString();
	}

	/// <summary>Console.Error, and native stderr through file descriptor 2 pointed at a file.</summary>
	public static string Stderr(Action action)
	{
		string path = Path.GetTempFileName();
		TextWriter saved_error = Console.Error;
		StringWriter managed = new StringWriter();
		Console.SetError(managed);
		using (FileStream file = new FileStream(path, FileMode.Create))
		{
			int saved = dup(2);
			dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
			try { action(); }
			finally
			{
				Console.SetError(saved_error);
				dup2(saved, 2);
				close(saved);
			}
		}
		string text = managed.ToString() + File.ReadAllText(path);
		File.Delete(path);
		return text;
	}

	public static string TempDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "cm3d2-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}
}

/// <summary>Runs an action under a culture whose decimal separator is a comma.</summary>
public static class CommaDecimalCulture
{
	public static void Run(Action action)
	{
		System.Globalization.CultureInfo saved = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		(comma.NumberFormat.NumberDecimalSeparator, comma.NumberFormat.NumberGroupSeparator) = (",", ".");
		System.Globalization.CultureInfo.CurrentCulture = comma;
		try { action(); }
		finally { System.Globalization.CultureInfo.CurrentCulture = saved; }
	}
}
