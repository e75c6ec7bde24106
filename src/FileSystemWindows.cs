/*
 * Wraps the native file system created by CreateFileSystemWindows, whose state is held in data_
 * and deleted once in Dispose. Folders, auto paths and a base directory are registered through it.
 * The listing methods decode each native list entry from the shared DllBase.tmp_buff as UTF-8.
 * FileOpen returns a WfFile that owns the native file data, or a FileWfNull when none is found.
 */
using System;
using System.Runtime.InteropServices; // PInvoke

/// <summary>
/// ファイルシステムのウィンドウファイル系
/// </summary>
public class FileSystemWindows : AFileSystemBase
{
	private DLLFileSystem.Data data_ = new DLLFileSystem.Data ();

	public FileSystemWindows()
	{
		DLLFileSystem.CreateFileSystemWindows(ref data_);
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
		DLLFileSystem.CreateList(ref data_, f_str_path, type, ref native_list);
		string[] list = new string[native_list.size];
		fixed(byte* ptr = DllBase.tmp_buff)
		{
			for(Int32 i = 0; i < native_list.size; ++i)
			{
				// The returned size bounds the decode, so bytes left in tmp_buff from a longer
				// earlier entry are not included.
				Int32 size = DLLFileSystem.AtList(ref native_list, i, (IntPtr)ptr, DllBase.tmp_buff.Length);
				list[i] = System.Text.Encoding.UTF8.GetString(DllBase.tmp_buff, 0, size);
			}
		}
		// The native list is freed only after every entry has been copied out.
		DLLFileSystem.DeleteList(ref native_list);
        return list;
	}

	public override unsafe string[] GetFileListAtExtension(string extension)
	{
		// Removing every dot lets callers pass ".menu" or "menu" with the same result.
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

	public bool AddFolder(string path)
	{
		return DLLFileSystem.AddFolder(ref data_, path);
	}

	public bool AddAutoPath(string path)
	{
		return DLLFileSystem.AddAutoPath(ref data_, path);
	}

	public bool SetBaseDirectory(string f_strPathFileName)
	{
		return DLLFileSystem.SetBaseDirectory(ref data_, f_strPathFileName);
	}

	public override AFileBase FileOpen(string file_name)
	{
		DLLFile.Data native_data = new DLLFile.Data();
		DLLFileSystem.GetFile(ref data_, file_name, ref native_data);
		// A zero object pointer means no file was found. FileWfNull is returned in place of null.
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
