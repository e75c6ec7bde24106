/*
 * Forwards tag queries on a raw native pointer to the DllBase.dllName library. The queries cover
 * validity and property lookup by name, a ulong tag key, a ulong class id, and a list reached
 * through CreateTagList, GetListCount and indexed name and element getters. The class holds no
 * state, so every call takes the pointer afresh.
 */
using System;
using System.Runtime.InteropServices;

public class DLLKagTagSupport
{
	#region DllImport

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_TAG_IsValid")]
	private static extern bool DLL_KAG_TAG_IsValid(IntPtr ptr, [In][MarshalAs(UnmanagedType.LPStr)] string tag_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_TAG_GetTagProperty")]
	private static extern bool DLL_KAG_TAG_GetTagProperty(IntPtr ptr, [In][MarshalAs(UnmanagedType.LPStr)] string tag_name, ref DLLTJSVariant.Data var_data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_TAG_GetTagKey")]
	private static extern ulong DLL_KAG_TAG_GetTagKey(IntPtr ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_TAG_GetClassUniqueid")]
	private static extern ulong DLL_KAG_TAG_GetClassUniqueid(IntPtr ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_TAG_CreateTagList")]
	private static extern void DLL_KAG_TAG_CreateTagList(IntPtr ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_TAG_GetListCount")]
	private static extern int DLL_KAG_TAG_GetListCount(IntPtr ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_TAG_GetListNameAt")]
	private static extern void DLL_KAG_TAG_GetListNameAt(IntPtr ptr, int no, IntPtr dest, int dest_buff_size);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_TAG_GetListElmAt")]
	private static extern void DLL_KAG_TAG_GetListElmAt(IntPtr ptr, int no, IntPtr dest, int dest_buff_size);

	#endregion

	// Static wrappers

	public static bool IsValid(IntPtr ptr, string tag_name)
	{
		return DLL_KAG_TAG_IsValid(ptr, tag_name);
	}

	public static bool GetTagProperty(IntPtr ptr, string tag_name, ref DLLTJSVariant.Data var_data)
	{
		return DLL_KAG_TAG_GetTagProperty(ptr, tag_name, ref var_data);
	}

	public static ulong GetTagKey(IntPtr ptr)
	{
		return DLL_KAG_TAG_GetTagKey(ptr);
	}

	public static ulong GetClassUniqueid(IntPtr ptr)
	{
		return DLL_KAG_TAG_GetClassUniqueid(ptr);
	}

	public static void CreateTagList(IntPtr ptr)
	{
		DLL_KAG_TAG_CreateTagList(ptr);
	}

	public static int GetListCount(IntPtr ptr)
	{
		return DLL_KAG_TAG_GetListCount(ptr);
	}

	public static void GetListNameAt(IntPtr ptr, int no, IntPtr dest, int dest_buff_size)
	{
		DLL_KAG_TAG_GetListNameAt(ptr, no, dest, dest_buff_size);
	}

	public static void GetListElmAt(IntPtr ptr, int no, IntPtr dest, int dest_buff_size)
	{
		DLL_KAG_TAG_GetListElmAt(ptr, no, dest, dest_buff_size);
	}
}
