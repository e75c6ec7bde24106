/*
 * Exercises three file system layers: one backed by a folder, one built from zip archives, and a
 * native one driven by callbacks. It also checks the EnumData name table. Names are matched
 * without regard to case and with either slash, and auto paths let a bare file name be found. A
 * later archive overrides an earlier one, and a failed open yields a FileWfNull rather than null.
 * File systems and files are disposed through using, and native objects are deleted before the
 * delegates they call are let go.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

public class FileSystemTests
{
	/// <summary>
	/// Builds data/a.txt, data/Sub/b.ks and data/Sub/deep/c.KS plus an empty folder, so listings
	/// can be checked against a folder with no files and against extension case.
	/// </summary>
	static string MakeFolder()
	{
		string root = Capture.TempDir();
		Directory.CreateDirectory(Path.Combine(root, "data", "Sub", "deep"));
		Directory.CreateDirectory(Path.Combine(root, "data", "empty"));
		File.WriteAllText(Path.Combine(root, "data", "a.txt"), "hello world");
		File.WriteAllText(Path.Combine(root, "data", "Sub", "b.ks"), "b");
		File.WriteAllText(Path.Combine(root, "data", "Sub", "deep", "c.KS"), "c");
		return root;
	}

	[Fact]
	public void FolderFileSystemListsOpensAndReads()
	{
		using FileSystemWindows fs = new FileSystemWindows();
		// A base directory that does not exist is refused. Folders added afterwards are resolved
		// against the accepted base, and a missing one is refused.
		Assert.False(fs.SetBaseDirectory("/no/such/folder"));
		Assert.True(fs.SetBaseDirectory(MakeFolder()));
		Assert.False(fs.AddFolder("missing"));
		Assert.True(fs.AddFolder("data"));

		// Listings are relative to the added folder, keep the case found on disk and use forward
		// slashes. The top level holds only empty and Sub, and the recursive listing adds
		// Sub/deep.
		Assert.Equal(new[] { "empty", "Sub" }, fs.GetList("", AFileSystemBase.ListType.TopFolder));
		Assert.Equal(new[] { "empty", "Sub", "Sub/deep" }, fs.GetList("", AFileSystemBase.ListType.AllFolder));
		// The query "sub" matches the Sub folder despite case, and each result still carries the
		// folder prefix.
		Assert.Equal(new[] { "Sub/b.ks" }, fs.GetList("sub", AFileSystemBase.ListType.TopFile));
		Assert.Equal(new[] { "a.txt", "Sub/b.ks", "Sub/deep/c.KS" }, fs.GetList("", AFileSystemBase.ListType.AllFile));
		// ".ks" matches both b.ks and c.KS, so the extension match ignores case.
		Assert.Equal(new[] { "Sub/b.ks", "Sub/deep/c.KS" }, fs.GetFileListAtExtension(".ks"));

		// A bare name is not found until an auto path covers it. c.KS lives in Sub/deep, so the
		// auto path SUB also reaches its subfolders. A backslash path in mixed case resolves too.
		Assert.False(fs.IsExistentFile("c.ks"));
		Assert.False(fs.AddAutoPath("nothing"));
		Assert.True(fs.AddAutoPath("SUB"));
		Assert.True(fs.IsExistentFile("C.ks"));
		Assert.True(fs.IsExistentFile("sub\\DEEP\\c.ks"));

		using AFileBase file = fs.FileOpen("A.TXT");
		Assert.True(file.IsValid());
		Assert.Equal(11, file.GetSize());
		byte[] buffer = null;
		// Read fills the null buffer passed by ref, here with exactly 5 bytes, and moves the
		// position from 0 to 5.
		Assert.Equal(5, file.Read(ref buffer, 5));
		Assert.Equal("hello", Encoding.ASCII.GetString(buffer));
		Assert.Equal(5, file.Tell());
		// Seek with false is relative, so 5 - 3 = 2. With true it is absolute, so at 9 only 2 of
		// the 11 bytes remain and the 5-byte read returns 2.
		Assert.Equal(2, file.Seek(-3, false));
		Assert.Equal(9, file.Seek(9, true));
		Assert.Equal(2, file.Read(ref buffer, 5));
		// ReadAll returns the whole file whatever the position was and leaves the position at the
		// end, 11.
		Assert.Equal("hello world", Encoding.ASCII.GetString(file.ReadAll()));
		Assert.Equal(11, file.Tell());

		using AFileBase missing = fs.FileOpen("nothing.txt");
		// A missing name still yields a file object that reports invalid and reads null, so
		// callers test IsValid rather than null.
		Assert.IsType<FileWfNull>(missing);
		Assert.False(missing.IsValid());
		Assert.Null(missing.ReadAll());
	}

	/// <summary>
	/// Creates a zip at path and writes each entry's text as its own entry, in the order given.
	/// </summary>
	static void MakeZip(string path, params (string name, string text)[] entries)
	{
		using ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create);
		foreach (var entry in entries)
		{
			using StreamWriter writer = new StreamWriter(zip.CreateEntry(entry.name).Open());
			writer.Write(entry.text);
		}
	}

	/// <summary>
	/// Returns the UTF-8 text of the file, or null when the open failed.
	/// </summary>
	static string ReadText(AFileSystemBase fs, string name)
	{
		using AFileBase file = fs.FileOpen(name);
		return file.IsValid() ? Encoding.UTF8.GetString(file.ReadAll()) : null;
	}

	[Fact]
	public void ArchiveFileSystemLetsTheLaterArchiveWin()
	{
		string dir = Capture.TempDir();
		// Both archives hold x.ks under different case, so the later archive's "two" must win.
		// only.ks exists only in first.arc.
		MakeZip(Path.Combine(dir, "first.arc"), ("script/x.ks", "one"), ("script/only.ks", "only"));
		MakeZip(Path.Combine(dir, "second.arc"), ("script/X.ks", "two"));
		File.WriteAllText(Path.Combine(dir, "plain.arc"), "not a zip");

		using FileSystemArchive fs = new FileSystemArchive();
		Assert.True(fs.SetBaseDirectory(dir));
		Assert.True(fs.AddArchive("first.arc"));
		Assert.True(fs.AddArchive("second.arc"));
		// A file that is not a zip and a file that is missing are both refused without throwing.
		Assert.False(fs.AddArchive("plain.arc"));
		Assert.False(fs.AddArchive("missing.arc"));

		Assert.Equal("two", ReadText(fs, "script/x.ks"));
		Assert.Equal("only", ReadText(fs, "SCRIPT\\only.ks"));
		// Both archives contribute the same script folder, listed once. x.ks counts once although
		// it is in both archives, so there are 2 .ks files, and the extension may be given without
		// its dot.
		Assert.Equal(new[] { "script" }, fs.GetList("", AFileSystemBase.ListType.TopFolder));
		Assert.Equal(2, fs.GetFileListAtExtension("ks").Length);
		// Making every folder an auto path lets only.ks be found by its bare name.
		fs.AddAutoPathForAllFolder();
		Assert.Equal("only", ReadText(fs, "only.ks"));
		Assert.IsType<FileWfNull>(fs.FileOpen("script/none.ks"));
	}

	[Fact]
	public void ArchiveFromThePatchPreferredFolderIsUsed()
	{
		string dir = Capture.TempDir();
		string patch = Path.Combine(dir, "patch");
		Directory.CreateDirectory(patch);
		MakeZip(Path.Combine(dir, "base.arc"), ("x.txt", "original"));
		MakeZip(Path.Combine(patch, "base.arc"), ("x.txt", "patched"));

		using FileSystemArchive fs = new FileSystemArchive();
		fs.SetBaseDirectory(dir);
		// A folder registered this way is searched first for an archive name, so base.arc is taken
		// from patch.
		fs.AddPatchDecryptPreferredSearchDirectory(patch);
		try
		{
			Assert.True(fs.AddArchive("base.arc"));
			Assert.Equal("patched", ReadText(fs, "x.txt"));
		}
		finally
		{
			// The preferred folder is cleared in finally. A FileSystemArchive made afterwards
			// reads the base.arc beside the base directory again.
			fs.ClearPatchDecryptPreferredSearchDirectory();
		}
		using FileSystemArchive after = new FileSystemArchive();
		after.SetBaseDirectory(dir);
		after.AddArchive("base.arc");
		Assert.Equal("original", ReadText(after, "x.txt"));
	}

	[Fact]
	public void DelegateFileSystemServesFilesFromCallbacks()
	{
		byte[] content = Encoding.UTF8.GetBytes("served text");
		int seen_id = 0;
		// The callback records the id given to Create and reports existence only for a/file.txt.
		// Names arrive as native UTF-8 pointers.
		DLLFileSystemDelegate.FunctionCallBackIsExistent exists = (id, name) => { seen_id = id; return DllBase.NativeUtf8ToString(name) == "a/file.txt" ? 1 : 0; };
		DLLFileSystemDelegate.FunctionCallBackMallocFile size = (id, name) => content.Length;
		// The size callback returns the byte count, and this one copies that many bytes into the
		// buffer it is given.
		DLLFileSystemDelegate.FunctionCallCreateFile create = (id, name, buff) => Marshal.Copy(content, 0, buff, content.Length);

		DLLFileSystemDelegate.Data data = new DLLFileSystemDelegate.Data();
		DLLFileSystemDelegate.Create(ref data, 42);
		DLLFileSystemDelegate.SetCallBackForIsExistent(ref data, exists);
		DLLFileSystemDelegate.SetCallBackForMallocFile(ref data, size);
		DLLFileSystemDelegate.SetCallBackForCreateFile(ref data, create);

		// Test returns the served text as a UTF-8 pointer, or zero when the existence callback
		// answers 0.
		Assert.Equal("served text", Marshal.PtrToStringUTF8(DLLFileSystemDelegate.Test(ref data, "a/file.txt")));
		Assert.Equal(42, seen_id);
		Assert.Equal(IntPtr.Zero, DLLFileSystemDelegate.Test(ref data, "other.txt"));

		DLLFileSystemDelegate.FileData file = new DLLFileSystemDelegate.FileData();
		// The created file is read through the generic native file API by copying its object
		// pointer into a DLLFile.Data.
		DLLFileSystemDelegate.CreateFile(ref data, ref file, "a/file.txt");
		DLLFile.Data native = new DLLFile.Data { object_pointer = file.object_ptr };
		Assert.Equal(content.Length, DLLFile.GetSize(ref native));
		DLLFileSystemDelegate.DeleteFile(ref file);
		// Empty content gives a file of size 0. A name the existence callback rejects leaves
		// object_ptr at zero.
		content = new byte[0];
		DLLFileSystemDelegate.CreateFile(ref data, ref file, "a/file.txt");
		native.object_pointer = file.object_ptr;
		Assert.Equal(0, DLLFile.GetSize(ref native));
		DLLFileSystemDelegate.DeleteFile(ref file);
		DLLFileSystemDelegate.CreateFile(ref data, ref file, "other.txt");
		Assert.Equal(IntPtr.Zero, file.object_ptr);
		DLLFileSystemDelegate.Delete(ref data);
		// Native code holds function pointers to these delegates, so they are kept alive past
		// Delete. A collected delegate would leave those pointers dangling.
		GC.KeepAlive(exists); GC.KeepAlive(size); GC.KeepAlive(create);
	}

	[Fact]
	public void EnumDataRejectsRepeatedIdsAndNames()
	{
		using EnumData data = new EnumData();
		// Ids and names must both be unique, and names are compared without case. Removing by name
		// also drops its id, so removing id 1 afterwards fails.
		Assert.True(data.AddMember(1, "Hair"));
		Assert.False(data.AddMember(1, "Eye"));
		Assert.False(data.AddMember(2, "HAIR"));
		Assert.True(data.AddMember(2, "Eye"));
		Assert.True(data.RemoveMenber("hair"));
		Assert.False(data.RemoveMenber("hair"));
		Assert.False(data.RemoveMenber(1));
		Assert.True(data.RemoveMenber(2));
	}
}
