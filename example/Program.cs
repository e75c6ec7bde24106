// The example host: it does the engine's part for the project's two engine scripts, then runs
// start.ks from the folder given on the command line through the scenario interpreter.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// A renderer whose material has two of the animated texture properties.
		GameObject quad = new GameObject("quad");
		Material material = new Material("_MainTex", "_ShadowTex");
		quad.AddComponent<Renderer>().sharedMaterials = new Material[] { material };
		MaterialAnimator animator = quad.AddComponent<MaterialAnimator>();
		animator.m_vUVOffset = new Vector2(0.25f, 0.5f);
		quad.SendMessage("Start");
		quad.SendMessage("Update");
		Console.WriteLine("_MainTex offset " + material.GetTextureOffset("_MainTex"));
		Console.WriteLine("_ShadowTex offset " + material.GetTextureOffset("_ShadowTex"));

		// The sample's info panel, with a click on its link.
		GameObject info = new GameObject("info");
		info.AddComponent<SampleInfo>();
		GUILayout.QueueClick("http://itween.pixelplacement.com");
		info.SendMessage("OnGUI");

		if(args.Length > 0)
			RunScenario(args[0]);
	}

	static void RunScenario(string folder)
	{
		using FileSystemWindows fs = new FileSystemWindows();
		if(!fs.AddFolder(System.IO.Path.GetFullPath(folder)))
		{
			Console.WriteLine("No such folder: " + folder);
			return;
		}
		TJSScript tjs = TJSScript.Create(fs);
		using (KagScript kag = new KagScript(tjs))
		{
			// Each tag prints the text before it and its attributes; [s] stops the scenario.
			foreach(string tag_name in new[] { "color", "wait", "name", "s" })
			{
				kag.AddTagCallBack(tag_name, tag =>
				{
					List<string> attributes = new List<string>();
					foreach(KeyValuePair<string, string> pair in tag.GetTagList())
						attributes.Add(pair.Key + "=" + pair.Value);
					Console.WriteLine("[text] " + kag.GetText());
					Console.WriteLine("[" + tag_name + "] " + string.Join(" ", attributes));
					kag.TextClear();
					return tag_name == "s";
				});
			}
			kag.LoadScenario("start.ks");
			while(kag.Exec() && kag.prev_tag_name != "s") {}
		}
		TJSScript.Release();
	}
}
