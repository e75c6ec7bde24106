/*
 * Exposes the native KAG script engine of the DllBase.dllName library as static methods that
 * forward every argument unchanged to a private DllImport entry point. A Data handle is paired
 * with a DLLTJSScript.Data in Create. It is configured with a file system pointer, a replace
 * function, scenario, call, return and label callbacks, and tag handlers. It is driven by
 * LoadScenario or LoadScenarioString, GoToLabel and Exec, and queried through getters that fill
 * caller-owned unmanaged buffers. State crosses the boundary only as the Data pointer, callback
 * function pointers, those buffers and an opaque serialize handle.
 */
using System;
using System.Runtime.InteropServices;

public class DLLKagScript
{
	/// <summary>
	/// The marshaler copies filename and labelname into new managed strings from null-terminated
	/// ANSI text, so the callback may keep them after it returns. SetOnCallFunction,
	/// SetOnRCallFunction and SetOnRReturnFunction reuse this same signature.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void OnScenarioLoadCallBack(IntPtr basic_kagscript_ptr, [In][MarshalAs(UnmanagedType.LPStr)] string filename, [In][MarshalAs(UnmanagedType.LPStr)] string labelname);

	/// <summary>
	/// label_readed is read as a single byte because of U1, with zero meaning false, so native code
	/// must pass a one-byte bool.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void OnLabelCallBack(IntPtr basic_kagscript_ptr, [MarshalAs(UnmanagedType.U1)]bool label_readed);

	/// <summary>
	/// Carries an int line in place of a label name; only SetOnReturnFunction takes this shape,
	/// while SetOnRReturnFunction takes OnScenarioLoadCallBack.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void OnReturnCallBack(IntPtr basic_kagscript_ptr, [In][MarshalAs(UnmanagedType.LPStr)] string filename, int line);

	/// <summary>
	/// dest points to a buffer of dest_size bytes; since the callback returns nothing, any output
	/// can only go through dest and must stay within that size.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void ReplaceCallBack(IntPtr basic_kagscript_ptr, [In][MarshalAs(UnmanagedType.LPStr)] string filename, IntPtr dest, int dest_size);

	/// <summary>
	/// var_ptr arrives as an unmarshaled pointer. The returned bool is sent back as one byte to
	/// match U1.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	[return: MarshalAs(UnmanagedType.U1)]
	public delegate bool KagCallBack(IntPtr var_ptr);

	/// <summary>
	/// Carries only the native engine pointer; passed by ref so native code works on the caller's
	/// copy and can store into object_ptr.
	/// </summary>
	public struct Data
	{
		public IntPtr object_ptr;
	}

	#region DllImport

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetUniqueIDFromBasicKagScriptPtr")]
	private static extern ulong DLL_KAG_GetUniqueIDFromBasicKagScriptPtr(IntPtr basic_kagscript_ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_Create")]
	private static extern void DLL_KAG_Create(ref DLLTJSScript.Data tjs_data, ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_Delete")]
	private static extern void DLL_KAG_Delete(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_ClearCallStack")]
	private static extern void DLL_KAG_ClearCallStack(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetCallStackDepth")]
	private static extern int DLL_KAG_GetCallStackDepth(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetRCallStackDepth")]
	private static extern int DLL_KAG_GetRCallStackDepth(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_SetFileSystem")]
	private static extern void DLL_KAG_SetFileSystem(ref DLLKagScript.Data data, IntPtr file_system_native_pointer);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_SetReplaceFunction")]
	private static extern void DLL_KAG_SetReplaceFunction(ref DLLKagScript.Data data, DLLKagScript.ReplaceCallBack call_back);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_SetOnScenarioLoadFunction")]
	private static extern void DLL_KAG_SetOnScenarioLoadFunction(ref DLLKagScript.Data data, DLLKagScript.OnScenarioLoadCallBack call_back);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_SetOnCallFunction")]
	private static extern void DLL_KAG_SetOnCallFunction(ref DLLKagScript.Data data, DLLKagScript.OnScenarioLoadCallBack call_back);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_SetOnRCallFunction")]
	private static extern void DLL_KAG_SetOnRCallFunction(ref DLLKagScript.Data data, DLLKagScript.OnScenarioLoadCallBack call_back);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_SetOnReturnFunction")]
	private static extern void DLL_KAG_SetOnReturnFunction(ref DLLKagScript.Data data, DLLKagScript.OnReturnCallBack call_back);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_SetOnRReturnFunction")]
	private static extern void DLL_KAG_SetOnRReturnFunction(ref DLLKagScript.Data data, DLLKagScript.OnScenarioLoadCallBack call_back);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetKey")]
	private static extern ulong DLL_KAG_GetKey(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string tag_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_AddTag")]
	private static extern ulong DLL_KAG_AddTag(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string tag_name, DLLKagScript.KagCallBack call_back_del);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_RemoveTag")]
	private static extern bool DLL_KAG_RemoveTag(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string tag_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_SetOnLabelCallBackFunction")]
	private static extern void DLL_KAG_SetOnLabelCallBackFunction(ref DLLKagScript.Data data, OnLabelCallBack call_back_delgate);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_LoadScenario")]
	private static extern void DLL_KAG_LoadScenario(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string file_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_LoadScenarioString")]
	private static extern void DLL_KAG_LoadScenarioString(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string scenario_str);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GoToLabel")]
	private static extern void DLL_KAG_GoToLabel(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string label_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_TextClear")]
	private static extern void DLL_KAG_TextClear(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_Exec")]
	private static extern bool DLL_KAG_Exec(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_ClearScnearioCache")]
	private static extern void DLL_KAG_ClearScnearioCache(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_IsExecScenario")]
	private static extern bool DLL_KAG_IsExecScenario(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetStoragename")]
	private static extern void DLL_KAG_GetStoragename(ref DLLKagScript.Data data, IntPtr dest, int dest_buff_size);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetCurrentLabel")]
	private static extern void DLL_KAG_GetCurrentLabel(ref DLLKagScript.Data data, IntPtr dest, int dest_buff_size);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetCurrentLine")]
	private static extern int DLL_KAG_GetCurrentLine(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetText")]
	private static extern bool DLL_KAG_GetText(ref DLLKagScript.Data data, IntPtr dest, int dest_buff_size);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_AddFinishFile")]
	private static extern void DLL_KAG_AddFinishFile(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string file_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetFinishFile")]
	private static extern bool DLL_KAG_GetFinishFile(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string file_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_AddRecordLabel")]
	private static extern void DLL_KAG_AddRecordLabel(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string file_name, [In][MarshalAs(UnmanagedType.LPStr)] string label_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetRecordLabel")]
	private static extern bool DLL_KAG_GetRecordLabel(ref DLLKagScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string file_name, [In][MarshalAs(UnmanagedType.LPStr)] string label_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_CreateSerializeData")]
	private static extern IntPtr DLL_KAG_CreateSerializeData(ref DLLKagScript.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetSerializeDataSize")]
	private static extern uint DLL_KAG_GetSerializeDataSize(IntPtr serialize_ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_WriteSerializeData")]
	private static extern void DLL_KAG_WriteSerializeData(IntPtr dest, IntPtr serialize_ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_ReleaseSerializeData")]
	private static extern void DLL_KAG_ReleaseSerializeData(IntPtr serialize_ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_Deserialize")]
	private static extern void DLL_KAG_Deserialize(ref DLLKagScript.Data data, IntPtr serialize_data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_KAG_GetUniqueID")]
	private static extern ulong DLL_KAG_GetUniqueID(ref DLLKagScript.Data data);

	#endregion


	// Static wrappers

	public static ulong GetUniqueIDFromBasicKagScriptPtr(IntPtr basic_kagscript_ptr)
	{
		return DLL_KAG_GetUniqueIDFromBasicKagScriptPtr(basic_kagscript_ptr);
	}

	public static void Create(ref DLLTJSScript.Data tjs_data, ref DLLKagScript.Data data)
	{
		DLL_KAG_Create(ref tjs_data, ref data);
	}

	public static void Delete(ref DLLKagScript.Data data)
	{
		DLL_KAG_Delete(ref data);
	}

	public static void ClearCallStack(ref DLLKagScript.Data data)
	{
		DLL_KAG_ClearCallStack(ref data);
	}

	public static int GetCallStackDepth(ref DLLKagScript.Data data)
	{
		return DLL_KAG_GetCallStackDepth(ref data);
	}

	public static int GetRCallStackDepth(ref DLLKagScript.Data data)
	{
		return DLL_KAG_GetRCallStackDepth(ref data);
	}

	public static void SetFileSystem(ref DLLKagScript.Data data, IntPtr file_system_native_pointer)
	{
		DLL_KAG_SetFileSystem(ref data, file_system_native_pointer);
	}

	public static void SetReplaceFunction(ref Data data, DLLKagScript.ReplaceCallBack call_back)
	{
		DLL_KAG_SetReplaceFunction(ref data, call_back);
	}

	public static void SetOnScenarioLoadFunction(ref Data data, DLLKagScript.OnScenarioLoadCallBack call_back)
	{
		DLL_KAG_SetOnScenarioLoadFunction(ref data, call_back);
	}

	public static void SetOnCallFunction(ref Data data, DLLKagScript.OnScenarioLoadCallBack call_back)
	{
		DLL_KAG_SetOnCallFunction(ref data, call_back);
	}

	public static void SetOnRCallFunction(ref Data data, DLLKagScript.OnScenarioLoadCallBack call_back)
	{
		DLL_KAG_SetOnRCallFunction(ref data, call_back);
	}

	public static void SetOnReturnFunction(ref Data data, DLLKagScript.OnReturnCallBack call_back)
	{
		DLL_KAG_SetOnReturnFunction(ref data, call_back);
	}

	public static void SetOnRReturnFunction(ref Data data, DLLKagScript.OnScenarioLoadCallBack call_back)
	{
		DLL_KAG_SetOnRReturnFunction(ref data, call_back);
	}

	public static ulong GetKey(ref DLLKagScript.Data data, string tag_name)
	{
		return DLL_KAG_GetKey(ref data, tag_name);
	}

	public static ulong AddTag(ref DLLKagScript.Data data, string tag_name, DLLKagScript.KagCallBack call_back_del)
	{
		return DLL_KAG_AddTag(ref data, tag_name, call_back_del);
	}

	public static bool RemoveTag(ref DLLKagScript.Data data, string tag_name)
	{
		return DLL_KAG_RemoveTag(ref data, tag_name);
	}

	public static void SetOnLabelCallBackFunction(ref DLLKagScript.Data data, DLLKagScript.OnLabelCallBack call_back_delgate)
	{
		DLL_KAG_SetOnLabelCallBackFunction(ref data, call_back_delgate);
	}

	public static void LoadScenario(ref DLLKagScript.Data data, string file_name)
	{
		DLL_KAG_LoadScenario(ref data, file_name);
	}

	public static void LoadScenarioString(ref DLLKagScript.Data data, string scenario_str)
	{
		DLL_KAG_LoadScenarioString(ref data, scenario_str);
	}

	public static void GoToLabel(ref DLLKagScript.Data data, string label_name)
	{
		DLL_KAG_GoToLabel(ref data, label_name);
	}

	public static void TextClear(ref DLLKagScript.Data data)
	{
		DLL_KAG_TextClear(ref data);
	}

	public static bool Exec(ref DLLKagScript.Data data)
	{
		return DLL_KAG_Exec(ref data);
	}

	public static void ClearScnearioCache(ref DLLKagScript.Data data)
	{
		DLL_KAG_ClearScnearioCache(ref data);
	}

	public static bool IsExecScenario(ref DLLKagScript.Data data)
	{
		return DLL_KAG_IsExecScenario(ref data);
	}

	public static void GetStoragename(ref DLLKagScript.Data data, IntPtr dest, int dest_buff_size)
	{
		DLL_KAG_GetStoragename(ref data, dest, dest_buff_size);
	}

	public static void GetCurrentLabel(ref DLLKagScript.Data data, IntPtr dest, int dest_buff_size)
	{
		DLL_KAG_GetCurrentLabel(ref data, dest, dest_buff_size);
	}

	public static int GetCurrentLine(ref Data data)
	{
		return DLL_KAG_GetCurrentLine(ref data);
	}

	public static bool GetText(ref DLLKagScript.Data data, IntPtr dest, int dest_buff_size)
	{
		return DLL_KAG_GetText(ref data, dest, dest_buff_size);
	}

	public static void AddFinishFile(ref DLLKagScript.Data data, string file_name)
	{
		DLL_KAG_AddFinishFile(ref data, file_name);
	}

	public static bool GetFinishFile(ref DLLKagScript.Data data, string file_name)
	{
		return DLL_KAG_GetFinishFile(ref data, file_name);
	}

	public static void AddRecordLabel(ref DLLKagScript.Data data, string file_name, string label_name)
	{
		DLL_KAG_AddRecordLabel(ref data, file_name, label_name);
	}

	public static bool GetRecordLabel(ref DLLKagScript.Data data, string file_name, string label_name)
	{
		return DLL_KAG_GetRecordLabel(ref data, file_name, label_name);
	}

	public static IntPtr CreateSerializeData(ref DLLKagScript.Data data)
	{
		return DLL_KAG_CreateSerializeData(ref data);
	}

	public static uint GetSerializeDataSize(IntPtr serialize_ptr)
	{
		return DLL_KAG_GetSerializeDataSize(serialize_ptr);
	}

	public static void WriteSerializeData(IntPtr dest, IntPtr serialize_ptr)
	{
		DLL_KAG_WriteSerializeData(dest, serialize_ptr);
	}

	public static void ReleaseSerializeData(IntPtr serialize_ptr)
	{
		DLL_KAG_ReleaseSerializeData(serialize_ptr);
	}

	public static void Deserialize(ref DLLKagScript.Data data, IntPtr serialize_data)
	{
		DLL_KAG_Deserialize(ref data, serialize_data);
	}

	public static ulong GetUniqueID(ref DLLKagScript.Data data)
	{
		return DLL_KAG_GetUniqueID(ref data);
	}


}
