/*
 * Runs KAG scenarios through KagScript on one TJSScript and a per-test folder file system,
 * recording each callback in events_ so their order can be checked. start.ks holds labels, a tag
 * with repeated and computed attributes, a call into a subroutine, and a jump whose storage is
 * computed and then renamed. other.ks stops, then reaches a missing label and a missing storage.
 * Dispose releases the script singleton before disposing the file system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class ScenarioTests : IDisposable
{
	readonly FileSystemWindows fs_;
	readonly TJSScript tjs_;
	readonly List<string> events_ = new List<string>();

	public ScenarioTests()
	{
		string dir = Capture.TempDir();
		File.WriteAllText(Path.Combine(dir, "start.ks"),
			"; comment\n*start|Opening\nHello [name who=x who=&'Mi'+'ku' size=12 flag]world\n@call target=*sub\n@jump storage=&'next'+'.ks' target=*there\n*sub\nin sub\n@return\n");
		// [[ is an escaped bracket and is printed as a single [.
		File.WriteAllText(Path.Combine(dir, "other.ks"), "*there\r\n@stop\r\nafter [[stop]\r\n@jump target=*nosuch\r\n@call storage=nosuch.ks\r\n");
		fs_ = new FileSystemWindows();
		fs_.AddFolder(dir);
		tjs_ = TJSScript.Create(fs_);
	}

	public void Dispose()
	{
		TJSScript.Release();
		fs_.Dispose();
	}

	KagScript NewKag()
	{
		KagScript kag = new KagScript(tjs_);
		// Exec returns true when a callback such as this one returned true and stopped it, and
		// false when the scenario ran out.
		kag.AddTagCallBack("stop", tag => { events_.Add("stop"); return true; });
		// readed is False on a first pass through a label and True on the resumed scenario.
		kag.SetOnLabelCallBack(readed => events_.Add("label " + kag.GetCurrentLabel() + " " + readed));
		return kag;
	}

	[Fact]
	public void ScenarioRunsTextTagsCallsAndJumps()
	{
		using KagScript kag = NewKag();
		kag.AddTagCallBack("name", tag =>
		{
			TJSVariantRef size = tag.GetTagProperty("size");
			string size_text = size.type + " " + size.AsInteger();
			events_.Add("name " + tag.GetTagProperty("who").AsString() + " " + size_text + " " + tag.IsValid("flag") + tag.IsValid("none"));
			events_.Add(string.Join(",", tag.GetTagList()));
			return false;
		});
		kag.SetOnCallCallBack((file, label) => events_.Add("call " + file + " " + label + " " + kag.callStackDepth));
		kag.SetOnReturnFunction((file, line) => events_.Add("return " + file + " " + line + " " + kag.callStackDepth));
		// The computed storage next.ks is renamed to other.ks before loading, so the load event
		// names other.ks and the target label.
		kag.SetReplaceEvent(file => file == "next.ks" ? "other.ks" : file);
		kag.onScenarioLoadEventList.Add((file, label) => events_.Add("load " + file + " " + label));

		kag.LoadScenario("start.ks");
		Assert.True(kag.Exec());
		Assert.Equal(new[] {
			"load start.ks ", "label start False", "name Miku tvtInteger 12 TrueFalse", "[who, Miku],[size, 12],[flag, true]",
			"call start.ks sub 1", "label sub False", "return start.ks 4 0", "load other.ks there", "label there False", "stop" }, events_);
		Assert.Equal("Hello worldin sub", kag.GetText());
		Assert.Equal("other.ks", kag.GetCurrentFileName());
		Assert.Equal(2, kag.GetCurrentLine());
		Assert.True(kag.IsExecScenario());

		// A missing label or storage is named on stderr and the scenario goes on after the tag.
		kag.TextClear();
		// Execution resumes after @stop. The missing label and storage are reported and skipped,
		// leave no call stack entry and add no events.
		string err = Capture.Stderr(() => Assert.False(kag.Exec()));
		Assert.Contains("*nosuch", err);
		Assert.Contains("nosuch.ks", err);
		Assert.Equal(0, kag.callStackDepth);
		Assert.Equal(10, events_.Count);
		Assert.Equal("after [stop]", kag.GetText());
		Assert.False(kag.IsExecScenario());

		// Loading a file clears the current label until a label line is read.
		kag.LoadScenario("start.ks");
		Assert.Equal("", kag.GetCurrentLabel());

		// A tag support made with no native tag has no result to release.
		new KagTagSupport().Dispose();
	}

	[Fact]
	public void RCallAndRReturnUseTheirOwnStackAndReturnIntoAStringScenario()
	{
		using KagScript kag = NewKag();
		// rcall keeps a depth apart from call: inside *b the r depth is 1 and the call depth is 0,
		// and rreturn comes back to *a.
		kag.SetOnRCallCallBack((file, label) => events_.Add("rcall " + label + " " + kag.r_callStackDepth + kag.callStackDepth));
		kag.SetOnRReturnFunction((file, label) => events_.Add("rreturn " + label + " " + kag.r_callStackDepth));
		kag.LoadScenarioString("*a\n@rcall target=*b\n@call storage=start.ks target=*sub\n@stop\n*b\n@rreturn\n");
		Assert.True(kag.Exec());
		Assert.Equal(new[] { "label a False", "rcall b 10", "label b False", "rreturn a 0", "label sub False", "stop" }, events_);
		Assert.Equal(("", 4), (kag.GetCurrentFileName(), kag.GetCurrentLine()));
	}

	[Fact]
	public void DeserializedScenarioResumesAtTheSameLabel()
	{
		byte[] saved;
		using (KagScript kag = NewKag())
		{
			kag.LoadScenario("other.ks");
			Assert.True(kag.Exec());
			// The state is serialized while stopped at @stop in other.ks.
			saved = kag.Serialize();
		}
		events_.Clear();
		using KagScript resumed = NewKag();
		resumed.Deserialize(saved);
		Assert.Equal("there", resumed.GetCurrentLabel());
		Assert.Equal("other.ks", resumed.GetCurrentFileName());
		Assert.True(resumed.Exec());
		// The resumed run re-enters *there with readed True, then stops again.
		Assert.Equal(new[] { "label there True", "stop" }, events_);
	}

	[Fact]
	public void RemovedTagNoLongerCallsBack()
	{
		using KagScript kag = NewKag();
		// With the callback removed, @stop does nothing, so Exec runs to the end and returns
		// false. Tag keys ignore case.
		kag.RemoveTagCallBack("stop");
		kag.LoadScenarioString("@stop\ndone");
		Assert.False(kag.Exec());
		Assert.Empty(events_);
		Assert.Equal("done", kag.GetText());
		Assert.Equal(kag.GetKey("STOP"), kag.GetKey("stop"));
	}
}
