// The example host: it does the engine's part for the project's two engine scripts.
using System;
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
	}
}
