/*
 * Each test writes data files into a fresh temporary folder, mounts it with FileSystemWindows and
 * reads them through the native wrappers: MenuDataBase scans menu files on a background job,
 * AnmParse turns bone curves into an AnimationClip, and SoundReaderOGG and the raw
 * DLLSoundReaderOGG calls decode a short Vorbis tone. Results are compared field by field,
 * including defaults for missing keys and null or closed results for bad input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using Xunit;

public class DataFileTests
{
	/// <summary>
	/// Mounts a folder and fails the test at once if it cannot be added.
	/// </summary>
	static FileSystemWindows Folder(string dir)
	{
		FileSystemWindows fs = new FileSystemWindows();
		Assert.True(fs.AddFolder(dir));
		return fs;
	}

	[Fact]
	public void MenuDataBaseReadsEveryMenuFile()
	{
		string dir = Capture.TempDir();
		Directory.CreateDirectory(Path.Combine(dir, "menu"));
		// Menu files are tab-separated lines: a MENU header with its version, then key and value
		// lines; bare flags such as del_only and man and an unknown key are mixed in.
		File.WriteAllText(Path.Combine(dir, "menu", "Hair_A.menu"), string.Join("\n",
			"MENU\t1000", "src\tsrc_a", "item\tItem A", "category_name\thair", "info\tinfo text", "name\tMenu A",
			"item_info\titem info", "category\tHAIR", "color_set\twear\tcolor_a.menu", "multi_color\thair_outline",
			"icon\ticon_a.tex", "save_item\tsave_a", "priority\t1.5", "del_only", "man", "unknown\tx", "parent\tbase.menu"));
		// base.menu uses CRLF line ends and an unknown category, bad.menu has the wrong header,
		// and other.txt is not a .menu file, so only three files are counted.
		File.WriteAllText(Path.Combine(dir, "base.menu"), "MENU\t1001\r\nname\tBase\r\ncategory\tunknown\r\n");
		File.WriteAllText(Path.Combine(dir, "bad.menu"), "NOTMENU\t1\nname\tBad\n");
		File.WriteAllText(Path.Combine(dir, "other.txt"), "MENU\t1\n");

		using EnumData mpn = new EnumData();
		using EnumData colors = new EnumData();
		// mpn turns category text into ids and colors turns multi_color text into ids; "HAIR"
		// finds "hair" and "hair_outline" finds "HAIR_OUTLINE", so the lookups ignore case.
		mpn.AddMember(1, "hair");
		mpn.AddMember(2, "wear");
		colors.AddMember(7, "HAIR_OUTLINE");
		using FileSystemWindows fs = Folder(dir);
		using MenuDataBase db = new MenuDataBase(fs.NativePointerToInterfaceFileSystemWide, mpn, colors);
		// Analysis runs as a background job, so the loop polls JobFinished every 5 ms for at most
		// 10 seconds before reading results.
		db.StartAnalysis();
		Stopwatch watch = Stopwatch.StartNew();
		while (!db.JobFinished() && watch.ElapsedMilliseconds < 10000) System.Threading.Thread.Sleep(5);
		Assert.Equal(3, db.GetDataSize());

		// The index order of the files is not fixed, so all three names are collected first and
		// each file is then selected by name.
		string[] names = Enumerable.Range(0, 3).Select(i => { db.SetIndex(i); return db.GetMenuFileName(); }).ToArray();
		db.SetIndex(Array.IndexOf(names, "Hair_A.menu"));
		Assert.True(db.IsHeaderCheck());
		Assert.Equal(1000, db.GetVersion());
		Assert.Equal(("src_a", "Item A", "hair", "info text"), (db.GetSrcFileName(), db.GetItemName(), db.GetCategoryName(), db.GetInfoText()));
		Assert.Equal(("Menu A", "item info", "hair", 1), (db.GetMenuName(), db.GetItemInfoText(), db.GetCategoryMpnText(), db.GetCategoryMpn()));
		Assert.Equal((2, "color_a.menu", 7), (db.GetColorSetMpn(), db.GetMenuNameInColorSet(), db.GetMultiColorId()));
		Assert.Equal(("icon_a.tex", "save_a", 1.5f, true, true), (db.GetIconS(), db.GetSaveItem(), db.GetPriority(), db.GetBoDelOnly(), db.GetIsMan()));
		// The priority text is read the same under a culture whose decimal separator is a comma.
		CommaDecimalCulture.Run(() => Assert.Equal(1.5f, db.GetPriority()));
		Assert.Equal("base.menu", db.GetParentMenuFileName());

		db.SetIndex(Array.IndexOf(names, "base.menu"));
		// With no known category, multi color, color set or priority, the getters give -1, -1,
		// null, 0 and false, and the parent name is "" rather than null.
		Assert.Equal((1001, -1, -1, null, 0f, false), (db.GetVersion(), db.GetCategoryMpn(), db.GetMultiColorId(), db.GetMenuNameInColorSet(), db.GetPriority(), db.GetIsMan()));
		Assert.Equal("", db.GetParentMenuFileName());
		db.SetIndex(Array.IndexOf(names, "bad.menu"));
		Assert.False(db.IsHeaderCheck());
	}

	/// <summary>
	/// Three bones: code 104 with two keys and codes 100 and 119 with one each; each key is time,
	/// value, in tangent and out tangent.
	/// </summary>
	const string Anm = "ANM\t1\nbone\tBip01/Bip01 Spine\n104\t0,1,0,0\t1,2,0.5,-0.5\nbone\tBip01/Mune_L\n100\t0,0.5,0,0\nbone\tBip01/Mune_R\n119\t0,0.25,0,0\n";

	[Fact]
	public void AnimationFileBecomesAClip()
	{
		string dir = Capture.TempDir();
		File.WriteAllText(Path.Combine(dir, "walk.anm"), Anm);
		using FileSystemWindows fs = Folder(dir);
		using AnmParse parser = new AnmParse();
		using AFileBase file = fs.FileOpen("walk.anm");
		AnimationClip clip = parser.LoadAnmClip(file, true, true, false);

		Assert.True(clip.legacy);
		Assert.Equal(new[] { "Bip01/Bip01 Spine", "Bip01/Mune_L", "Bip01/Mune_R" }, clip.curves.Select(c => c.path));
		// Codes 104 and 100 animate the Transform's local position and rotation, while 119
		// animates MaterialAnimator's UV offset.
		Assert.Equal(new[] { typeof(Transform), typeof(Transform), typeof(MaterialAnimator) }, clip.curves.Select(c => c.type));
		Assert.Equal(new[] { "m_LocalPosition.x", "m_LocalRotation.x", "m_vUVOffset.x" }, clip.curves.Select(c => c.property));
		Keyframe key = clip.curves[0].curve.keys[1];
		// The second key of the spine curve carries the four values 1, 2, 0.5 and -0.5 in order.
		Assert.Equal((1f, 2f, 0.5f, -0.5f), (key.time, key.value, key.inTangent, key.outTangent));
	}

	[Fact]
	public void AnimationBytesHonourTheMuneFiltersAndRejectOtherData()
	{
		using AnmParse parser = new AnmParse();
		byte[] bytes = Encoding.UTF8.GetBytes(Anm);
		// A false first flag drops Mune_L and a false second flag drops Mune_R; with both false, a
		// true third flag still keeps all three curves.
		Assert.Equal(new[] { "Bip01/Bip01 Spine", "Bip01/Mune_R" }, parser.LoadAnmClip(bytes, false, true, false).curves.Select(c => c.path));
		Assert.Equal(new[] { "Bip01/Bip01 Spine", "Bip01/Mune_L" }, parser.LoadAnmClip(bytes, true, false, false).curves.Select(c => c.path));
		Assert.Equal(3, parser.LoadAnmClip(bytes, false, false, true).curves.Count);

		// A wrong header, a key line before any bone, and the unknown code 130 each give null.
		Assert.Null(parser.LoadAnmClip(Encoding.UTF8.GetBytes("not an anm"), true, true, true));
		Assert.Null(parser.LoadAnmClip(Encoding.UTF8.GetBytes("ANM\t1\n104\t0,1,0,0\n"), true, true, true));
		Assert.Null(parser.LoadAnmClip(Encoding.UTF8.GetBytes("ANM\t1\nbone\ta\n130\t0,1,0,0\n"), true, true, true));
		// After a failed load the parser's native data is left invalid.
		Assert.False(DLLAnmParse.IsValid(ref parser.data_));
	}

	[Fact]
	public void OggSoundDecodes()
	{
		string dir = Capture.TempDir();
		File.Copy(Path.Combine(AppContext.BaseDirectory, "tone.ogg"), Path.Combine(dir, "tone.ogg"));
		File.WriteAllText(Path.Combine(dir, "text.ogg"), "not vorbis");
		using FileSystemWindows fs = Folder(dir);
		using SoundReaderOGG reader = new SoundReaderOGG(fs);
		reader.OpenFile("tone.ogg");
		Assert.True(reader.IsOpenFile());
		// Two channels at 22050 Hz and 16 bits, with 5512 sample frames, about a quarter of a
		// second.
		Assert.Equal((2, 22050, 16, 5512u), (reader.channels, reader.sample_rate, reader.sample_bit, reader.sample_length));

		float[] samples = new float[400];
		reader.Read(samples);
		Assert.All(samples, s => Assert.InRange(s, -1f, 1f));
		// Samples are interleaved, so even indices hold the left channel and odd ones the right;
		// the two tones peak at different levels.
		float left = samples.Where((s, i) => i % 2 == 0).Max(), right = samples.Where((s, i) => i % 2 == 1).Max();
		Assert.InRange(left, 0.3f, 0.6f);
		Assert.InRange(right, 0.15f, 0.3f);

		// Seeking to frame 5500 leaves 12 frames, which fill 24 interleaved samples; Read sets the
		// rest of the buffer to zero.
		reader.Seek(5500);
		Array.Fill(samples, 9f);
		reader.Read(samples);
		Assert.NotEqual(0f, samples.Take(24).Max());
		Assert.All(samples.Skip(24), s => Assert.Equal(0f, s));

		reader.CloseFile();
		Assert.False(reader.IsOpenFile());
		// The buffer is filled with 9 so it can show that Read writes nothing once the file is
		// closed.
		Array.Fill(samples, 9f);
		reader.Read(samples);
		Assert.All(samples, s => Assert.Equal(9f, s));

		// A file that is not Vorbis reports a sample bit error on stderr and stays closed, and a
		// missing file also stays closed.
		Assert.Contains("sample bit", Capture.Stderr(() => reader.OpenFile("text.ogg")));
		Assert.False(reader.IsOpenFile());
		reader.OpenFile("missing.ogg");
		Assert.False(reader.IsOpenFile());
	}

	[Fact]
	public void OggReadsPcmBytes()
	{
		string dir = Capture.TempDir();
		File.Copy(Path.Combine(AppContext.BaseDirectory, "tone.ogg"), Path.Combine(dir, "tone.ogg"));
		using FileSystemWindows fs = Folder(dir);
		DLLSoundReaderOGG.Data data = new DLLSoundReaderOGG.Data();
		DLLSoundReaderOGG.CreateSoundReaderOGG(fs.NativePointerToInterfaceFileSystemWide, ref data);
		DLLSoundReaderOGG.OpenFile(ref data, "tone.ogg");
		IntPtr buffer = Marshal.AllocHGlobal(4096);
		uint total = 0;
		// Read gives the number of bytes written into the 4096-byte buffer and 0 at the end of the
		// stream.
		for (uint got; (got = DLLSoundReaderOGG.Read(ref data, buffer, 4096)) > 0; ) total += got;
		// Each frame is 2 channels of 16 bits, 4 bytes, so 5512 frames give 22048 bytes.
		Assert.Equal(4u * 5512, total);
		Marshal.FreeHGlobal(buffer);
		DLLSoundReaderOGG.DeleteSoundReaderOGG(ref data);
	}
}
