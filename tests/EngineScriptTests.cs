/*
 * Drives two engine components by sending Start, Update and OnGUI messages to a GameObject. It
 * checks the texture offsets a MaterialAnimator writes into a renderer's materials, and whether a
 * SampleInfo opens its link when its GUI button is clicked. Each test builds its own GameObject,
 * so no state carries between them.
 */
using UnityEngine;
using Xunit;

public class EngineScriptTests
{
	[Fact]
	public void MaterialAnimatorMovesTheListedTexturesTheMaterialHas()
	{
		GameObject go = new GameObject();
		Material material = new Material("_MainTex", "_OutlineTex", "_Other");
		go.AddComponent<Renderer>().sharedMaterials = new Material[] { material };
		MaterialAnimator animator = go.AddComponent<MaterialAnimator>();
		animator.m_vUVOffset = new Vector2(0.5f, -1f);
		// Start must run before Update. The test expects one Update to apply the offset vector to
		// _MainTex and _OutlineTex and to leave _Other at zero.
		go.SendMessage("Start");
		go.SendMessage("Update");

		Assert.Equal(0.5f, material.GetTextureOffset("_MainTex").x);
		Assert.Equal(-1f, material.GetTextureOffset("_OutlineTex").y);
		Assert.Equal(0f, material.GetTextureOffset("_Other").x);
	}

	[Fact]
	public void MaterialAnimatorRetriesInitWhileTheMaterialNumberIsOutOfRange()
	{
		GameObject go = new GameObject();
		Renderer renderer = go.AddComponent<Renderer>();
		Material second = new Material("_ShadowTex");
		renderer.sharedMaterials = new Material[] { new Material("_ShadowTex") };
		MaterialAnimator animator = go.AddComponent<MaterialAnimator>();
		// Material number 1 is out of range while the renderer holds only one material, so Start
		// has nothing to animate.
		animator.m_nMateNo = 1;
		animator.m_vUVOffset = new Vector2(2f, 3f);
		go.SendMessage("Start");
		go.SendMessage("Update");

		renderer.sharedMaterials = new Material[] { renderer.sharedMaterials[0], second };
		// After the second material appears, this Update only retries setup, so the offset stays
		// zero. The next Update applies it and gives y = 3.
		go.SendMessage("Update");
		Assert.Equal(0f, second.GetTextureOffset("_ShadowTex").x);
		go.SendMessage("Update");
		Assert.Equal(3f, second.GetTextureOffset("_ShadowTex").y);
	}

	[Fact]
	public void SampleInfoOpensTheUrlWhenItsButtonIsClicked()
	{
		GameObject go = new GameObject();
		go.AddComponent<SampleInfo>();
		// With no queued click the GUI pass must not open anything. The queued click makes the
		// next OnGUI take the button branch and print the OpenURL call.
		string idle = Capture.Stdout(() => go.SendMessage("OnGUI"));
		GUILayout.QueueClick("http://itween.pixelplacement.com");
		string clicked = Capture.Stdout(() => go.SendMessage("OnGUI"));

		Assert.DoesNotContain("OpenURL", idle);
		Assert.Contains("Application.OpenURL http://itween.pixelplacement.com", clicked);
	}
}
