/*
 * Wraps the native file-system-delegate entry points of the DllBase.dllName library in static
 * methods that pass their arguments through unchanged. Create is given a Data by ref together with
 * an int managed_id. The three SetCallBackFor methods hand managed delegates to native code
 * against that Data. CreateFile works on a Data and a separate FileData for one path, and
 * DeleteFile and Delete each take the matching handle back.
 */
using System;
using System.Runtime.InteropServices;

public class DLLFileSystemDelegate
{
	/// <summary>
	/// Holds only the native object pointer; because every native call receives it by ref, the
	/// native side gets the struct's address and can read or store object_ptr there.
	/// </summary>
	public struct Data
	{
		public IntPtr object_ptr;
	}
	/// <summary>
	/// Separate handle for a single file; DeleteFile needs only this struct, so a file can be
	/// released without passing the owning Data.
	/// </summary>
	public struct FileData
	{
		public IntPtr object_ptr;
	}

	/// <summary>
	/// The first int shares its name with the managed_id given to Create. The path arrives as a raw
	/// pointer with no string marshaling declared, so the callback must read the text itself.
	/// </summary>
	[UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
	public delegate int FunctionCallBackIsExistent(int managed_id, IntPtr utf8_str);

	[UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
	public delegate int FunctionCallBackMallocFile(int managed_id, IntPtr utf8_str);

	/// <summary>
	/// Returns nothing, so anything this callback produces can only reach native code by writing
	/// through buff.
	/// </summary>
	[UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
	public delegate void FunctionCallCreateFile(int managed_id, IntPtr utf8_str, IntPtr buff);



	#region DllImport

	[DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystemDelegate_Create")]
	private static extern void DLL_FileSystemDelegate_Create(ref DLLFileSystemDelegate.Data data, int managed_id);


	[DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystemDelegate_Delete")]
	private static extern void DLL_FileSystemDelegate_Delete(ref DLLFileSystemDelegate.Data data);


	[DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystemDelegate_CreateFile")]
	private static extern void DLL_FileSystemDelegate_CreateFile(ref DLLFileSystemDelegate.Data data, ref DLLFileSystemDelegate.FileData file_data, [In][MarshalAs(UnmanagedType.LPStr)] string file_path);


	[DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystemDelegate_DeleteFile")]
	private static extern void DLL_FileSystemDelegate_DeleteFile(ref DLLFileSystemDelegate.FileData file_data);


	[DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystemDelegate_SetCallBackForIsExistent")]
	private static extern void DLL_FileSystemDelegate_SetCallBackForIsExistent(ref DLLFileSystemDelegate.Data data, FunctionCallBackIsExistent callback);


	[DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystemDelegate_SetCallBackForMallocFile")]
	private static extern void DLL_FileSystemDelegate_SetCallBackForMallocFile(ref DLLFileSystemDelegate.Data data, FunctionCallBackMallocFile callback);


	[DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystemDelegate_SetCallBackForCreateFile")]
	private static extern void DLL_FileSystemDelegate_SetCallBackForCreateFile(ref DLLFileSystemDelegate.Data data, FunctionCallCreateFile callback);


	[DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystemDelegate_Test")]
	private static extern IntPtr DLL_FileSystemDelegate_Test(ref DLLFileSystemDelegate.Data data, [In][MarshalAs(UnmanagedType.LPStr)] string str);
	#endregion

	public static void Create(ref DLLFileSystemDelegate.Data data, int managed_id)
	{
		DLLFileSystemDelegate.DLL_FileSystemDelegate_Create(ref data, managed_id);
	}

	public static void Delete(ref DLLFileSystemDelegate.Data data)
	{
		DLLFileSystemDelegate.DLL_FileSystemDelegate_Delete(ref data);
	}

	public static void CreateFile(ref DLLFileSystemDelegate.Data data, ref DLLFileSystemDelegate.FileData file_data, string file_path)
	{
		DLLFileSystemDelegate.DLL_FileSystemDelegate_CreateFile(ref data, ref file_data, file_path);
	}

	public static void DeleteFile(ref DLLFileSystemDelegate.FileData file_data)
	{
		DLLFileSystemDelegate.DLL_FileSystemDelegate_DeleteFile(ref file_data);
	}

	public static void SetCallBackForIsExistent(ref DLLFileSystemDelegate.Data data, FunctionCallBackIsExistent callback)
	{
		DLLFileSystemDelegate.DLL_FileSystemDelegate_SetCallBackForIsExistent(ref data, callback);
	}

	public static void SetCallBackForMallocFile(ref DLLFileSystemDelegate.Data data, FunctionCallBackMallocFile callback)
	{
		DLLFileSystemDelegate.DLL_FileSystemDelegate_SetCallBackForMallocFile(ref data, callback);
	}

	public static void SetCallBackForCreateFile(ref DLLFileSystemDelegate.Data data, FunctionCallCreateFile callback)
	{
		DLLFileSystemDelegate.DLL_FileSystemDelegate_SetCallBackForCreateFile(ref data, callback);
	}

	public static IntPtr Test(ref DLLFileSystemDelegate.Data data, string str)
	{
		return DLLFileSystemDelegate.DLL_FileSystemDelegate_Test(ref data, str);
	}


}
