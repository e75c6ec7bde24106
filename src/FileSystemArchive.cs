/*
 * Wraps a native archive file system whose state is held in data_, created in the constructor and
 * deleted once in Dispose. Archives, auto paths and a base directory are registered through it.
 * The listing methods copy each native list entry through the shared DllBase.tmp_buff into a UTF-8
 * string, then delete the native list. FileOpen returns a WfFile that takes over the native file
 * data, or a FileWfNull when no file is found.
 */
using System;
using System.Runtime.InteropServices; // PInvoke

/// <summary>
/// ファイルシステムのアーカイブファイル系
/// </summary>
public class FileSystemArchive : AFileSystemBase
{
	DLLFileSystem.Data data_ = new DLLFileSystem.Data ();

	public FileSystemArchive()
	{
		DLLFileSystem.CreateFileSystemArchive(ref data_);
	}

	public override bool IsValid()
	{
		return DLLFileSystem.IsValid(ref data_);
	}

	public override void AddAutoPathForAllFolder()
	{
		DLLFileSystem.AddAutoPathForAllFolder(ref data_);
	}
	/// <summary>
	/// 指定フォルダのリストを取得するストリングの配列で返す
	/// </summary>
	/// <param name="f_str_path">path name</param>
	/// <returns>リストを含んだstringの配列</returns>
	public override unsafe string[] GetList(string f_str_path, ListType type)
	{
		DLLFileSystem.ListData native_list = new DLLFileSystem.ListData();
		// Each entry is copied into tmp_buff, AtList returns its byte count, and only that many
		// bytes are decoded. The native list is deleted after all entries are read, and an empty
		// list gives an empty array.
		DLLFileSystem.CreateList(ref data_, f_str_path, type, ref native_list);
		string[] list = new string[native_list.size];
		fixed(byte* ptr = DllBase.tmp_buff)
		{
			for(Int32 i = 0; i < native_list.size; ++i)
			{
				Int32 size = DLLFileSystem.AtList(ref native_list, i, (IntPtr)ptr, DllBase.tmp_buff.Length);
				list[i] = System.Text.Encoding.UTF8.GetString(DllBase.tmp_buff, 0, size);
			}
		}
		DLLFileSystem.DeleteList(ref native_list);
        return list;
	}

	public override unsafe string[] GetFileListAtExtension(string extension)
	{
		// Every dot is removed, so ".tex" and "tex" produce the same list.
		extension = extension.Replace(".", string.Empty);
        {
			DLLFileSystem.ListData native_list = new DLLFileSystem.ListData();
			DLLFileSystem.CreateExtensionList(ref data_, extension, ref native_list);
			string[] list = new string[native_list.size];
			fixed(byte* ptr = DllBase.tmp_buff)
			{
				for(Int32 i = 0; i < native_list.size; ++i)
				{
					Int32 size = DLLFileSystem.AtList(ref native_list, i, (IntPtr)ptr, DllBase.tmp_buff.Length);
					list[i] = System.Text.Encoding.UTF8.GetString(DllBase.tmp_buff, 0, size);
				}
			}
			DLLFileSystem.DeleteList(ref native_list);
			return list;
		}
	}

	public bool AddArchive(string path)
	{
		return DLLFileSystem.AddArchive(ref data_, path);
	}

	public bool AddAutoPath(string path)
	{
		return DLLFileSystem.AddAutoPath(ref data_, path);
	}

	public bool SetBaseDirectory(string path)
	{
		return DLLFileSystem.SetBaseDirectory(ref data_, path);
	}

	public void AddPatchDecryptPreferredSearchDirectory(string path)
	{
		DLLFileSystem.AddPatchDecryptPreferredSearchDirectory(path);
	}

	public void ClearPatchDecryptPreferredSearchDirectory()
	{
		DLLFileSystem.ClearPatchDecryptPreferredSearchDirectory();
	}

	public override AFileBase FileOpen(string file_name)
	{
		DLLFile.Data native_data = new DLLFile.Data();
		DLLFileSystem.GetFile(ref data_, file_name, ref native_data);
		// A zero object pointer means the lookup found nothing. Callers get a FileWfNull rather
		// than null, so the result never needs a null check.
		if(native_data.object_pointer == IntPtr.Zero)
		{
			return new FileWfNull();
		}
		return new WfFile(native_data);
	}

	public override System.Boolean IsExistentFile(System.String file_name)
	{
		return DLLFileSystem.IsExistentFile(ref data_, file_name);
	}

	/// <summary>
	/// 解放処理
	/// </summary>
	protected override void Dispose(bool is_release_managed_code)
	{
		// The flag makes repeated Dispose calls delete the native file system only once.
		if(is_disposed_)
		{
			return;
		}
		DLLFileSystem.DeleteFileSystem(ref data_);
		is_disposed_ = true;		
	}

	public override IntPtr NativePointerToInterfaceFileSystem { get {return data_.object_pointer;} }

	public override System.IntPtr NativePointerToInterfaceFileSystemWide { get {return DLLFileSystem.GetInterfaceFileSystemWidePointer(ref data_);} }
}
