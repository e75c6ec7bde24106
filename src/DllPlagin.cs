/*
 * Exposes a native library's menu database, OGG sound reader, script variant, script engine and
 * script parameter objects to managed code through P/Invoke. Each class pairs private extern
 * declarations bound to DllBase.dllName with public static methods that pass their arguments
 * through unchanged, with no checks or conversions. Most classes track their native object with a
 * one-field Data struct holding an opaque pointer. That struct is passed by ref, so the native
 * side can both read the handle and write a new one into it. A caller gets the struct filled by a
 * Create or New call, passes the same struct to later calls, and pairs it with the matching Delete
 * call.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps a native menu database. The DLL_MenuDataBase_* entries manage the collection, and the
/// DLL_MenuParse_* entries read fields of one parsed entry through the same handle.
/// </summary>
public class DLLMenuDataBase
{
	/// <summary>
	/// Receives the struct by ref so the native side can store the new object's pointer in
	/// object_ptr. The two extra pointers are the nativePointer fields of the EnumData objects
	/// handed to CreateMenuDataBase.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuDataBase_New")]
	private static extern void DLL_MenuDataBase_New(ref DLLMenuDataBase.Data data, IntPtr enumDataMPN, IntPtr enumDataPartsColor);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuDataBase_Delete")]
	private static extern void DLL_MenuDataBase_Delete(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuDataBase_StartAnalysis")]
	private static extern void DLL_MenuDataBase_StartAnalysis(ref DLLMenuDataBase.Data data, IntPtr file_system_wide);

	/// <summary>
	/// No MarshalAs is given, so the bool return uses default marshalling: a 4-byte Win32 BOOL,
	/// where any nonzero value becomes true.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuDataBase_JobFinished")]
	private static extern bool DLL_MenuDataBase_JobFinished(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuDataBase_Size")]
	private static extern int DLL_MenuDataBase_Size(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuDataBase_SetIndex")]
	private static extern void DLL_MenuDataBase_SetIndex(ref DLLMenuDataBase.Data data, int index);

	/// <summary>
	/// The lookup returns a raw native pointer. Neither the extern nor its wrapper copies or
	/// converts it, so reading the text it points to is left to the caller.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuDataBase_GetFileNameToNativeHash")]
	private static extern IntPtr DLL_MenuDataBase_GetFileNameToNativeHash(ref DLLMenuDataBase.Data data, ulong native_hash);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuDataBase_GetParentFileNameToNativeHash")]
	private static extern IntPtr DLL_MenuDataBase_GetParentFileNameToNativeHash(ref DLLMenuDataBase.Data data, ulong native_hash);

	/// <summary>
	/// These parse getters take only the handle, with no index. Which entry they describe therefore
	/// depends on state held behind the handle, and SetIndex is the only shown call that takes an
	/// index.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetHeaderCheck")]
	private static extern bool DLL_MenuParse_GetHeaderCheck(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetVersion")]
	private static extern int DLL_MenuParse_GetVersion(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetNativeHash")]
	private static extern ulong DLL_MenuParse_GetNativeHash(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetSrcFileName")]
	private static extern IntPtr DLL_MenuParse_GetSrcFileName(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetItemName")]
	private static extern IntPtr DLL_MenuParse_GetItemName(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetCategoryName")]
	private static extern IntPtr DLL_MenuParse_GetCategoryName(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetInfoText")]
	private static extern IntPtr DLL_MenuParse_GetInfoText(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetMenuName")]
	private static extern IntPtr DLL_MenuParse_GetMenuName(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetItemInfoText")]
	private static extern IntPtr DLL_MenuParse_GetItemInfoText(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetCategoryMpnText")]
	private static extern IntPtr DLL_MenuParse_GetCategoryMpnText(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetCategoryMpn")]
	private static extern int DLL_MenuParse_GetCategoryMpn(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetColorSetMpn")]
	private static extern int DLL_MenuParse_GetColorSetMpn(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetMenuNameInColorSet")]
	private static extern IntPtr DLL_MenuParse_GetMenuNameInColorSet(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetMultiColorId")]
	private static extern int DLL_MenuParse_GetMultiColorId(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetIconS")]
	private static extern IntPtr DLL_MenuParse_GetIconS(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetSaveItem")]
	private static extern IntPtr DLL_MenuParse_GetSaveItem(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetBoDelOnly")]
	private static extern bool DLL_MenuParse_GetBoDelOnly(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetPriorityText")]
	private static extern IntPtr DLL_MenuParse_GetPriorityText(ref DLLMenuDataBase.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_MenuParse_GetIsMan")]
	private static extern bool DLL_MenuParse_GetIsMan(ref DLLMenuDataBase.Data data);

	/// <summary>
	/// Reads nativePointer from both EnumData arguments before the native call, so both must
	/// already hold their native objects when the database is created.
	/// </summary>
	public static void CreateMenuDataBase(ref DLLMenuDataBase.Data data, EnumData mpnData, EnumData partsColorData)
	{
		DLLMenuDataBase.DLL_MenuDataBase_New(ref data, mpnData.nativePointer, partsColorData.nativePointer);
	}

	public static void DeleteMenuDataBase(ref DLLMenuDataBase.Data data)
	{
		DLLMenuDataBase.DLL_MenuDataBase_Delete(ref data);
	}

	/// <summary>
	/// Passes the file-system pointer straight through. The returned void gives no result, so
	/// JobFinished is the shown way to learn whether the job has completed.
	/// </summary>
	public static void StartAnalysis(ref DLLMenuDataBase.Data data, IntPtr file_system_wide)
	{
		DLLMenuDataBase.DLL_MenuDataBase_StartAnalysis(ref data, file_system_wide);
	}

	/// <summary>
	/// Suited to polling after StartAnalysis. It returns the native flag as is, with no wait or
	/// timeout here.
	/// </summary>
	public static bool JobFinished(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuDataBase_JobFinished(ref data);
	}

	/// <summary>
	/// Returns the native count as a signed int. No check is made that analysis has finished first.
	/// </summary>
	public static int Size(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuDataBase_Size(ref data);
	}

	/// <summary>
	/// Does no range check against Size. Any index, including a negative one, reaches the native
	/// side unchanged.
	/// </summary>
	public static void SetIndex(ref DLLMenuDataBase.Data data, int index)
	{
		DLLMenuDataBase.DLL_MenuDataBase_SetIndex(ref data, index);
	}

	/// <summary>
	/// Looks up by a 64-bit hash, such as one returned by GetNativeHash, and returns the native
	/// pointer without checking it for zero.
	/// </summary>
	public static IntPtr GetFileNameToNativeHash(ref DLLMenuDataBase.Data data, ulong native_hash)
	{
		return DLLMenuDataBase.DLL_MenuDataBase_GetFileNameToNativeHash(ref data, native_hash);
	}

	public static IntPtr GetParentFileNameToNativeHash(ref DLLMenuDataBase.Data data, ulong native_hash)
	{
		return DLLMenuDataBase.DLL_MenuDataBase_GetParentFileNameToNativeHash(ref data, native_hash);
	}

	public static bool GetHeaderCheck(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetHeaderCheck(ref data);
	}

	public static int GetVersion(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetVersion(ref data);
	}

	public static ulong GetNativeHash(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetNativeHash(ref data);
	}

	/// <summary>
	/// Like every IntPtr getter in this class, returns the native pointer uncopied. It reflects the
	/// entry most recently chosen by SetIndex, if the native side keys these getters on that index.
	/// </summary>
	public static IntPtr GetSrcFileName(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetSrcFileName(ref data);
	}

	public static IntPtr GetItemName(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetItemName(ref data);
	}

	public static IntPtr GetCategoryName(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetCategoryName(ref data);
	}

	public static IntPtr GetInfoText(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetInfoText(ref data);
	}

	public static IntPtr GetMenuName(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetMenuName(ref data);
	}

	public static IntPtr GetItemInfoText(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetItemInfoText(ref data);
	}

	public static IntPtr GetCategoryMpnText(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetCategoryMpnText(ref data);
	}

	/// <summary>
	/// The integer getters return raw native ints. Nothing here maps them to EnumData values.
	/// </summary>
	public static int GetCategoryMpn(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetCategoryMpn(ref data);
	}

	public static int GetColorSetMpn(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetColorSetMpn(ref data);
	}

	public static IntPtr GetMenuNameInColorSet(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetMenuNameInColorSet(ref data);
	}

	public static int GetMultiColorId(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetMultiColorId(ref data);
	}

	public static IntPtr GetIconS(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetIconS(ref data);
	}

	public static IntPtr GetSaveItem(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetSaveItem(ref data);
	}

	public static bool GetBoDelOnly(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetBoDelOnly(ref data);
	}

	public static IntPtr GetPriorityText(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetPriorityText(ref data);
	}

	public static bool GetIsMan(ref DLLMenuDataBase.Data data)
	{
		return DLLMenuDataBase.DLL_MenuParse_GetIsMan(ref data);
	}

	/// <summary>
	/// Mirrors a native struct with one pointer field. A default instance holds IntPtr.Zero, and
	/// the wrappers do not reject that value.
	/// </summary>
	public struct Data
	{
		public IntPtr object_ptr;
	}
}
/// <summary>
/// Wraps a native OGG reader object created over a native file-system interface pointer. It exposes
/// opening, reading, seeking and format queries on that object.
/// </summary>
public class DLLSoundReaderOGG
{
	/// <summary>
	/// The destination struct comes last here, unlike the other Create calls in this document. It
	/// is passed by ref so the native side can write the new object's pointer into it.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_CreateSoundReaderOGG")]
	private static extern void DLL_OGG_CreateSoundReaderOGG(IntPtr interface_filesystem_wide, ref DLLSoundReaderOGG.Data dest);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_DeleteSoundReaderOGG")]
	private static extern void DLL_OGG_DeleteSoundReaderOGG(ref DLLSoundReaderOGG.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_IsOpenFile")]
	private static extern bool DLL_OGG_IsOpenFile(ref DLLSoundReaderOGG.Data data);

	/// <summary>
	/// The file name is marshalled as a null-terminated ANSI string and copied in one direction
	/// only. Characters outside the system code page may not survive the conversion.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_OpenFile")]
	private static extern void DLL_OGG_OpenFile(ref DLLSoundReaderOGG.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string file_name);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_CloseFile")]
	private static extern void DLL_OGG_CloseFile(ref DLLSoundReaderOGG.Data data);

	/// <summary>
	/// Returns how much was read as a uint, while ReadUnity returns nothing. A caller of ReadUnity
	/// therefore gets no count back.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_Read")]
	private static extern uint DLL_OGG_Read(ref DLLSoundReaderOGG.Data data, IntPtr dest, uint read_size);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_ReadUnity")]
	private static extern void DLL_OGG_ReadUnity(ref DLLSoundReaderOGG.Data data, IntPtr dest, uint sample_num);

	/// <summary>
	/// absolute_move is a plain int, not a bool. The wrapper forwards whatever integer it is given.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_SeekSample")]
	private static extern void DLL_OGG_SeekSample(ref DLLSoundReaderOGG.Data data, uint seek_sample_pos, int absolute_move);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_GetChannels")]
	private static extern int DLL_OGG_GetChannels(ref DLLSoundReaderOGG.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_GetSampleRate")]
	private static extern int DLL_OGG_GetSampleRate(ref DLLSoundReaderOGG.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_GetSampleBit")]
	private static extern int DLL_OGG_GetSampleBit(ref DLLSoundReaderOGG.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_OGG_GetTotalSampleLengs")]
	private static extern uint DLL_OGG_GetTotalSampleLengs(ref DLLSoundReaderOGG.Data data);

	public static void CreateSoundReaderOGG(IntPtr interface_filesystem_wide, ref DLLSoundReaderOGG.Data dest)
	{
		DLLSoundReaderOGG.DLL_OGG_CreateSoundReaderOGG(interface_filesystem_wide, ref dest);
	}

	public static void DeleteSoundReaderOGG(ref DLLSoundReaderOGG.Data data)
	{
		DLLSoundReaderOGG.DLL_OGG_DeleteSoundReaderOGG(ref data);
	}

	public static bool IsOpenFile(ref DLLSoundReaderOGG.Data data)
	{
		return DLLSoundReaderOGG.DLL_OGG_IsOpenFile(ref data);
	}

	/// <summary>
	/// A null file_name is marshalled as a null pointer. The wrapper does not check for it.
	/// </summary>
	public static void OpenFile(ref DLLSoundReaderOGG.Data data, string file_name)
	{
		DLLSoundReaderOGG.DLL_OGG_OpenFile(ref data, file_name);
	}

	public static void CloseFile(ref DLLSoundReaderOGG.Data data)
	{
		DLLSoundReaderOGG.DLL_OGG_CloseFile(ref data);
	}

	/// <summary>
	/// dest must point to memory the caller owns, is large enough for read_size, and stays valid
	/// for the call. The marshaller does not pin or allocate anything behind an IntPtr.
	/// </summary>
	public static uint Read(ref DLLSoundReaderOGG.Data data, IntPtr dest, uint read_size)
	{
		return DLLSoundReaderOGG.DLL_OGG_Read(ref data, dest, read_size);
	}

	/// <summary>
	/// The count is given in samples rather than a size. The buffer behind dest must hold that many
	/// samples in whatever layout the native side writes.
	/// </summary>
	public static void ReadUnity(ref DLLSoundReaderOGG.Data data, IntPtr dest, uint sample_num)
	{
		DLLSoundReaderOGG.DLL_OGG_ReadUnity(ref data, dest, sample_num);
	}

	public static void SeekSample(ref DLLSoundReaderOGG.Data data, uint seek_sample_pos, int absolute_move)
	{
		DLLSoundReaderOGG.DLL_OGG_SeekSample(ref data, seek_sample_pos, absolute_move);
	}

	public static int GetChannels(ref DLLSoundReaderOGG.Data data)
	{
		return DLLSoundReaderOGG.DLL_OGG_GetChannels(ref data);
	}

	public static int GetSampleRate(ref DLLSoundReaderOGG.Data data)
	{
		return DLLSoundReaderOGG.DLL_OGG_GetSampleRate(ref data);
	}

	public static int GetSampleBit(ref DLLSoundReaderOGG.Data data)
	{
		return DLLSoundReaderOGG.DLL_OGG_GetSampleBit(ref data);
	}

	/// <summary>
	/// The total length is a uint, so it cannot be negative. Callers converting it to int must
	/// guard against values above int.MaxValue.
	/// </summary>
	public static uint GetTotalSampleLengs(ref DLLSoundReaderOGG.Data data)
	{
		return DLLSoundReaderOGG.DLL_OGG_GetTotalSampleLengs(ref data);
	}

	public struct Data
	{
		public IntPtr object_ptr;
	}
}
/// <summary>
/// Wraps a native script variant value. It can be created fresh or bound to an existing native
/// value, then read or written as an integer, real or string.
/// </summary>
public class DLLTJSVariant
{
	/// <summary>
	/// The members take the implicit values 0 to 5, from tvtVoid = 0 to tvtReal = 5. GetType
	/// returns a plain int, so compare it against these values cast to int.
	/// </summary>
	public enum Type
	{
		tvtVoid,
		tvtObject,
		tvtString,
		tvtOctet,
		tvtInteger,
		tvtReal
	}

	public struct Data
	{
		public IntPtr object_ptr;
	}

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_Create")]
	private static extern void DLL_TJSVariant_Create(ref DLLTJSVariant.Data data);

	/// <summary>
	/// Unlike Create, this binds the handle to an existing native value at ref_ptr. One use is a
	/// pointer obtained inside a script callback.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_Reference")]
	private static extern void DLL_TJSVariant_Reference(ref DLLTJSVariant.Data data, IntPtr ref_ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_Delete")]
	private static extern void DLL_TJSVariant_Delete(ref DLLTJSVariant.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_Clear")]
	private static extern void DLL_TJSVariant_Clear(ref DLLTJSVariant.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_GetType")]
	private static extern int DLL_TJSVariant_GetType(ref DLLTJSVariant.Data data);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_AsInteger")]
	private static extern int DLL_TJSVariant_AsInteger(ref DLLTJSVariant.Data data);

	/// <summary>
	/// The real value crosses as a 32-bit float in both AsReal and SetReal. A double-precision
	/// native value would lose precision in that direction.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_AsReal")]
	private static extern float DLL_TJSVariant_AsReal(ref DLLTJSVariant.Data data);

	/// <summary>
	/// The string is written into a buffer the caller allocates. dest_buff_size tells the native
	/// side how much room there is.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_AsString")]
	private static extern void DLL_TJSVariant_AsString(ref DLLTJSVariant.Data data, IntPtr dest, int dest_buff_size);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_SetInteger")]
	private static extern void DLL_TJSVariant_SetInteger(ref DLLTJSVariant.Data data, int nums);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_SetReal")]
	private static extern void DLL_TJSVariant_SetReal(ref DLLTJSVariant.Data data, float nums);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJSVariant_SetString")]
	private static extern void DLL_TJSVariant_SetString(ref DLLTJSVariant.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string str);

	public static void Create(ref DLLTJSVariant.Data data)
	{
		DLL_TJSVariant_Create(ref data);
	}

	public static void Reference(ref DLLTJSVariant.Data data, IntPtr ref_ptr)
	{
		DLL_TJSVariant_Reference(ref data, ref_ptr);
	}

	public static void Delete(ref DLLTJSVariant.Data data)
	{
		DLL_TJSVariant_Delete(ref data);
	}

	public static void Clear(ref DLLTJSVariant.Data data)
	{
		DLL_TJSVariant_Clear(ref data);
	}

	/// <summary>
	/// This static overload takes a Data argument, so it does not replace object.GetType. Callers
	/// must qualify it with the class name.
	/// </summary>
	public static int GetType(ref DLLTJSVariant.Data data)
	{
		return DLL_TJSVariant_GetType(ref data);
	}

	public static int AsInteger(ref DLLTJSVariant.Data data)
	{
		return DLL_TJSVariant_AsInteger(ref data);
	}

	public static float AsReal(ref DLLTJSVariant.Data data)
	{
		return DLL_TJSVariant_AsReal(ref data);
	}

	/// <summary>
	/// The caller owns dest and must allocate at least dest_buff_size before the call and free it
	/// afterwards. Nothing here reports the length actually written.
	/// </summary>
	public static void AsString(ref DLLTJSVariant.Data data, IntPtr dest, int dest_buff_size)
	{
		DLL_TJSVariant_AsString(ref data, dest, dest_buff_size);
	}

	public static void SetInteger(ref DLLTJSVariant.Data data, int nums)
	{
		DLL_TJSVariant_SetInteger(ref data, nums);
	}

	public static void SetReal(ref DLLTJSVariant.Data data, float nums)
	{
		DLL_TJSVariant_SetReal(ref data, nums);
	}

	/// <summary>
	/// The string is marshalled as ANSI, and a null str reaches the native side as a null pointer.
	/// </summary>
	public static void SetString(ref DLLTJSVariant.Data data, string str)
	{
		DLL_TJSVariant_SetString(ref data, str);
	}
}
/// <summary>
/// Wraps a native script engine. It creates the engine, runs or evaluates code from strings or
/// native files, and registers managed callbacks as script functions.
/// </summary>
public class DLLTJSScript
{
	/// <summary>
	/// Both callback delegates use the cdecl convention for native-to-managed calls. The DllImport
	/// declarations above set no calling convention, so they use the platform default.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void FunctionCallBack(IntPtr param_access_ptr, IntPtr result);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void FunctionCallBackConsolLog(IntPtr utf8_native_string);

	public struct Data
	{
		public IntPtr object_ptr;
	}

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_CreateTjsScriptClass")]
	private static extern void DLL_TJS_CreateTjsScriptClass(IntPtr file_system_native_pointer, ref DLLTJSScript.Data data);

	/// <summary>
	/// The callback receives each console message as a raw pointer, which the callback itself must
	/// convert. The delegate must stay referenced from managed code for as long as the native side
	/// may call it, or the garbage collector can reclaim it.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_CreateTjsConsoleClass")]
	private static extern void DLL_TJS_CreateTjsConsoleClass(ref DLLTJSScript.Data data, DLLTJSScript.FunctionCallBackConsolLog callback);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_DeleteTjsScriptClass")]
	private static extern void DLL_TJS_DeleteTjsScriptClass(ref DLLTJSScript.Data data);

	/// <summary>
	/// Results are written through the caller-supplied result pointer, not returned. Exec and Eval
	/// share this shape, differing only in the entry point called.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_ExecScript")]
	private static extern void DLL_TJS_ExecScript(ref DLLTJSScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string exec_str, IntPtr result);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_ExecScriptFile")]
	private static extern void DLL_TJS_ExecScriptFile(ref DLLTJSScript.Data data, IntPtr native_file_pointer, IntPtr result);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_EvalScript")]
	private static extern void DLL_TJS_EvalScript(ref DLLTJSScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string eval_str, IntPtr result);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_EvalScriptFile")]
	private static extern void DLL_TJS_EvalScriptFile(ref DLLTJSScript.Data data, IntPtr native_file_pointer, IntPtr result);

	/// <summary>
	/// Registers a managed delegate under a script-visible name and returns a 64-bit value. The
	/// marshaller does not keep the delegate alive after the call returns.
	/// </summary>
	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_AddMemberFunction")]
	private static extern ulong DLL_TJS_AddMemberFunction(ref DLLTJSScript.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string function_name, DLLTJSScript.FunctionCallBack call_back);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_GetUniqueID")]
	private static extern ulong DLL_TJS_GetUniqueID(ref DLLTJSScript.Data data);

	public static void CreateTjsScriptClass(IntPtr file_system_native_pointer, ref DLLTJSScript.Data data)
	{
		DLLTJSScript.DLL_TJS_CreateTjsScriptClass(file_system_native_pointer, ref data);
	}

	public static void CreateTjsConsoleClass(ref DLLTJSScript.Data data, DLLTJSScript.FunctionCallBackConsolLog callback)
	{
		DLLTJSScript.DLL_TJS_CreateTjsConsoleClass(ref data, callback);
	}

	public static void DeleteTjsScriptClass(ref DLLTJSScript.Data data)
	{
		DLLTJSScript.DLL_TJS_DeleteTjsScriptClass(ref data);
	}

	public static void ExecScript(ref DLLTJSScript.Data data, string exec_str, IntPtr result)
	{
		DLLTJSScript.DLL_TJS_ExecScript(ref data, exec_str, result);
	}

	public static void ExecScriptFile(ref DLLTJSScript.Data data, IntPtr native_file_pointer, IntPtr result)
	{
		DLLTJSScript.DLL_TJS_ExecScriptFile(ref data, native_file_pointer, result);
	}

	public static void EvalScript(ref DLLTJSScript.Data data, string eval_str, IntPtr result)
	{
		DLLTJSScript.DLL_TJS_EvalScript(ref data, eval_str, result);
	}

	public static void EvalScriptFile(ref DLLTJSScript.Data data, IntPtr native_file_pointer, IntPtr result)
	{
		DLLTJSScript.DLL_TJS_EvalScriptFile(ref data, native_file_pointer, result);
	}

	/// <summary>
	/// Whoever calls this must hold a reference to call_back for the life of the script object. A
	/// collected delegate leaves the native side holding a dead function pointer.
	/// </summary>
	public static ulong AddMemberFunction(ref DLLTJSScript.Data data, string function_name, DLLTJSScript.FunctionCallBack call_back)
	{
		return DLLTJSScript.DLL_TJS_AddMemberFunction(ref data, function_name, call_back);
	}

	public static ulong GetUniqueID(ref DLLTJSScript.Data data)
	{
		return DLLTJSScript.DLL_TJS_GetUniqueID(ref data);
	}
}
/// <summary>
/// Reads the parameter block passed to FunctionCallBack as param_access_ptr. It takes that raw
/// pointer directly rather than a Data struct, because the native side supplies it during a
/// callback.
/// </summary>
public class DLLTJSParamAccess
{
	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_ParamAccess_Size")]
	private static extern int DLL_TJS_ParamAccess_Size(IntPtr ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_ParamAccess_At")]
	private static extern IntPtr DLL_TJS_ParamAccess_At(IntPtr ptr, int num);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_ParamAccess_GetClassUniqueId")]
	private static extern ulong DLL_TJS_ParamAccess_GetClassUniqueId(IntPtr ptr);

	[DllImport(DllBase.dllName, EntryPoint = "DLL_TJS_ParamAccess_GetNameKey")]
	private static extern ulong DLL_TJS_ParamAccess_GetNameKey(IntPtr ptr);

	public static int Size(IntPtr ptr)
	{
		return DLLTJSParamAccess.DLL_TJS_ParamAccess_Size(ptr);
	}

	/// <summary>
	/// The index is not checked against Size. The returned pointer is raw, and the caller decides
	/// how to read it.
	/// </summary>
	public static IntPtr At(IntPtr ptr, int num)
	{
		return DLLTJSParamAccess.DLL_TJS_ParamAccess_At(ptr, num);
	}

	/// <summary>
	/// Returns a 64-bit id, which can be compared with the value from DLLTJSScript.GetUniqueID to
	/// tell which script object a callback came from.
	/// </summary>
	public static ulong GetClassUniqueId(IntPtr ptr)
	{
		return DLLTJSParamAccess.DLL_TJS_ParamAccess_GetClassUniqueId(ptr);
	}

	/// <summary>
	/// The name key is a 64-bit value, comparable with the ulong returned by AddMemberFunction when
	/// one callback serves several registered names.
	/// </summary>
	public static ulong GetNameKey(IntPtr ptr)
	{
		return DLLTJSParamAccess.DLL_TJS_ParamAccess_GetNameKey(ptr);
	}
}
