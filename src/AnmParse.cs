/*
 * Turns animation data, parsed by a native parser whose state is held in data_, into a legacy
 * Unity AnimationClip. Each LoadAnmClip first opens the source, either through an AFileBase's
 * native file pointer or through a byte array pinned for the call. CreateAnmClip then copies every
 * native curve and its keyframes into AnimationCurves and binds each one to a path, a component
 * type and a property taken from the two static tables by its component ID. The native state is
 * created in the constructor, cleared after each clip is built, and deleted once by Dispose or the
 * finalizer.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class AnmParse : IDisposable {
	bool is_disposed_ = false;

	public DLLAnmParse.AnmClassData data_ = new DLLAnmParse.AnmClassData();

	public AnmParse() {
		DLLAnmParse.Create(ref data_);
	}

	~AnmParse() {
		Dispose(false);
	}

	/// <summary>
	/// Returns null when the open fails or when the parser state is not valid afterwards. The three
	/// flags are passed unchanged to the native open.
	/// </summary>
	public UnityEngine.AnimationClip LoadAnmClip(AFileBase file, bool load_l_mune_anime, bool load_r_mune_anime, bool no_chara) {
		if(!Open(file, load_l_mune_anime, load_r_mune_anime, no_chara)) {
			return null;
		}
		return CreateAnmClip();
	}

	public UnityEngine.AnimationClip LoadAnmClip(byte[] src, bool load_l_mune_anime, bool load_r_mune_anime, bool no_chara) {
		if(!Open(src, load_l_mune_anime, load_r_mune_anime, no_chara)) {
			return null;
		}
		return CreateAnmClip();
	}

	UnityEngine.AnimationClip CreateAnmClip() {
		if(!DLLAnmParse.IsValid(ref data_)) {
			return null;
		}
		AnimationClip ac = new AnimationClip();
		if(ac != null) {
			ac.legacy = true;
		}

		// Walks the native curve list by index. Each entry gives a component ID, a key list and a
		// path, and its keys are copied one by one through a single reused AnmKeyFrame.
		IntPtr list = DLLAnmParse.GetAnimationCurveDataList(ref data_);
		Int32 list_size = DLLAnmParse.AnimationCurveDataList_Size(list);
		AnimationCurve[] createCurveList = new AnimationCurve[list_size];
		DLLAnmParse.AnmKeyFrame tmpKey = new DLLAnmParse.AnmKeyFrame();
		for (int i = 0; i < list_size; ++i) {
			IntPtr data = DLLAnmParse.AnimationCurveDataList_At(list, i);
			Int32 comId = DLLAnmParse.AnimationCurveData_ComID(data);
			IntPtr keyList = DLLAnmParse.AnimationCurveData_KeyFrameList(data);
			Int32 keyListSize = DLLAnmParse.KeyFrameList_Size(keyList);
			Keyframe[] keyFrames = new Keyframe[keyListSize];

			for (int k = 0; k < keyListSize; ++k) {
				DLLAnmParse.KeyFrameList_At(keyList, k, ref tmpKey);
				keyFrames[k].time = tmpKey.time;
				keyFrames[k].value = tmpKey.value;
				keyFrames[k].inTangent = tmpKey.in_tangent;
				keyFrames[k].outTangent = tmpKey.out_tangent;
			}
			createCurveList[i] = new AnimationCurve(keyFrames);
			// The component ID is offset by 100 to index properties and proptypes, so it must lie
			// between 100 and 120. For example, 104 gives index 4, which is a Transform curve on
			// m_LocalPosition.x at the path read as an ANSI string.
			ac.SetCurve(Marshal.PtrToStringAnsi(DLLAnmParse.AnimationCurveData_GetPath(data)), proptypes[comId - 100], properties[comId - 100], createCurveList[i]);
		}

		// Clearing only after all curves are copied keeps the native list and path pointers
		// readable for the whole loop.
		DLLAnmParse.Clear(ref data_);

		return ac;
	}

	IntPtr GetAnimationCurveDataList() {
		return DLLAnmParse.GetAnimationCurveDataList(ref data_);
	}

	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	protected void Dispose(bool is_release_managed_code) {
		if(is_disposed_) {
			return;
		}
		DLLAnmParse.Delete(ref data_);
		is_disposed_ = true;
	}

	bool Open(AFileBase file, bool load_l_mune_anime, bool load_r_mune_anime, bool no_chara) {
		return DLLAnmParse.Open(ref data_, file.NativePointerToInterfaceFile, load_l_mune_anime, load_r_mune_anime, no_chara);
	}

	/// <summary>
	/// src is pinned only while OpenByte runs, and its Length is passed as the size. A null src
	/// throws when Length is read.
	/// </summary>
	unsafe bool Open(byte[] src, bool load_l_mune_anime, bool load_r_mune_anime, bool no_chara) {
		bool res = true;
		fixed(byte* ptr = src) {
			res = DLLAnmParse.OpenByte(ref data_, (IntPtr)ptr, src.Length, load_l_mune_anime, load_r_mune_anime, no_chara);
		}
		return res;
	}

	/// <summary>
	/// Index i of properties pairs with index i of proptypes, and both hold 21 entries, so a new
	/// property needs an entry at the same position in each table.
	/// </summary>
	public static String[] properties = {
		"m_LocalRotation.x"
		, "m_LocalRotation.y"
		, "m_LocalRotation.z"
		, "m_LocalRotation.w"
		, "m_LocalPosition.x"
		, "m_LocalPosition.y"
		, "m_LocalPosition.z"
		, "material._MainTex_ST.x"
		, "material._MainTex_ST.y"
		, "material._MainTex_ST.z"
		, "material._MainTex_ST.w"
		, "material._OutlineTex_ST.x"
		, "material._OutlineTex_ST.y"
		, "material._OutlineTex_ST.z"
		, "material._OutlineTex_ST.w"
		, "material._ShadowTex_ST.x"
		, "material._ShadowTex_ST.y"
		, "material._ShadowTex_ST.z"
		, "material._ShadowTex_ST.w"
		, "m_vUVOffset.x"
		, "m_vUVOffset.y"
	};

	public static Type[] proptypes = {
		typeof(Transform)
		, typeof(Transform)
		, typeof(Transform)
		, typeof(Transform)
		, typeof(Transform)
		, typeof(Transform)
		, typeof(Transform)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(SkinnedMeshRenderer)
		, typeof(MaterialAnimator)
		, typeof(MaterialAnimator)
	};
}
