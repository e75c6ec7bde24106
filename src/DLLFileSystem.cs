/*
 * Builds and queries a native file system through static forwarders to the library named by
 * DllBase.dllName. A Data is filled by CreateFileSystemWindows or CreateFileSystemArchive and
 * configured with a base directory and search entries. It is then used to test for files, open
 * them into DLLFile.Data, and list folder contents or extensions into ListData. It can also hand a
 * raw pointer to DLLCsvParser.Open, and DeleteFileSystem ends it. Listings are read one entry at a
 * time with AtList and freed with DeleteList. The patch search-directory calls take no Data.
 */
using System.Runtime.InteropServices;

/// <summary>
/// ファイル操作を行う。
/// </summary>
public class DLLFileSystem
{
    /// <summary>
    /// 構造体の置き換え値。
    /// </summary>
    public struct Data
    {
        /// <summary>
        /// Both fields are written by native code through the ref in the Create calls. Keep their
        /// order, because native code reads the struct in place.
        /// </summary>
        public System.IntPtr object_pointer;
        public int type;
    }

    /// <summary>
    /// Filled through ref by CreateList or CreateExtensionList. The data pointer refers to native
    /// memory, so release it only through DeleteList, never from C#.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ListData
    {
        public int size;
        public System.IntPtr data;
    }

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_CreateFileSystemWindows")]
    private static extern void DLL_FileSystem_CreateFileSystemWindows(ref Data data);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_CreateFileSystemArchive")]
    private static extern void DLL_FileSystem_CreateFileSystemArchive(ref Data data);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_SetBaseDirectory")]
    private static extern bool DLL_FileSystem_SetBaseDirectory(ref Data data, [In][MarshalAs(UnmanagedType.LPStr)] string path);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_AddFolder")]
    private static extern bool DLL_FileSystem_AddFolder(ref Data data, [In][MarshalAs(UnmanagedType.LPStr)] string file_str);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_AddArchive")]
    private static extern bool DLL_FileSystem_AddArchive(ref Data data, [In][MarshalAs(UnmanagedType.LPStr)] string path);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_AddAutoPath")]
    private static extern bool DLL_FileSystem_AddAutoPath(ref Data data, [In][MarshalAs(UnmanagedType.LPStr)] string path);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_AddAutoPathForAllFolder")]
    private static extern void DLL_FileSystem_AddAutoPathForAllFolder(ref Data data);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_AddPatchDecryptPreferredSearchDirectory")]
    private static extern void DLL_FileSystem_AddPatchDecryptPreferredSearchDirectory([In][MarshalAs(UnmanagedType.LPStr)] string path);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_ClearPatchDecryptPreferredSearchDirectory")]
    private static extern void DLL_FileSystem_ClearPatchDecryptPreferredSearchDirectory();

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_CreateList")]
    private static extern void DLL_FileSystem_CreateList(ref Data data, [In][MarshalAs(UnmanagedType.LPStr)] string folder_path, AFileSystemBase.ListType list_type, ref ListData dest);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_CreateExtensionList")]
    private static extern void DLL_FileSystem_CreateExtensionList(ref Data data, [In][MarshalAs(UnmanagedType.LPStr)] string extensionText, ref ListData dest);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_AtList")]
    private static extern int DLL_FileSystem_AtList(ref ListData list_data, int at_num, System.IntPtr dest, int dest_buff_size);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_DeleteList")]
    private static extern void DLL_FileSystem_DeleteList(ref ListData list_data);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_GetFile")]
    private static extern bool DLL_FileSystem_GetFile(ref Data data, [In][MarshalAs(UnmanagedType.LPStr)] string file_str, ref DLLFile.Data dest);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_IsValid")]
    private static extern bool DLL_FileSystem_IsValid(ref Data data);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_IsExistentFile")]
    private static extern bool DLL_FileSystem_IsExistentFile(ref Data data, [In][MarshalAs(UnmanagedType.LPStr)] string file_str);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_DeleteFileSystem")]
    private static extern void DLL_FileSystem_DeleteFileSystem(ref Data data);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_FileSystem_GetInterfaceFileSystemWidePointer")]
    private static extern System.IntPtr DLL_FileSystem_GetInterfaceFileSystemWidePointer(ref Data data);


    public static void CreateFileSystemWindows(ref Data data)
    {
        DLL_FileSystem_CreateFileSystemWindows(ref data);
    }

    public static void CreateFileSystemArchive(ref Data data)
    {
        DLL_FileSystem_CreateFileSystemArchive(ref data);
    }

    public static bool SetBaseDirectory(ref Data data, string path)
    {
        // Configuration calls like this act on the object a Create call wrote into data. Call a
        // Create method first.
        return DLL_FileSystem_SetBaseDirectory(ref data, path);
    }

    public static bool AddFolder(ref Data data, string file_str)
    {
        return DLL_FileSystem_AddFolder(ref data, file_str);
    }

    /// <summary>
    /// 検索パスにアーカイブを登録。
    /// </summary>
    public static bool AddArchive(ref Data data, string path)
    {
        return DLL_FileSystem_AddArchive(ref data, path);
    }

    public static bool AddAutoPath(ref Data data, string path)
    {
        // Returns the native bool unchanged, as the other Add calls do, so each registration can
        // be checked on its own.
        return DLL_FileSystem_AddAutoPath(ref data, path);
    }

    public static void AddAutoPathForAllFolder(ref Data data)
    {
        DLL_FileSystem_AddAutoPathForAllFolder(ref data);
    }

    public static void AddPatchDecryptPreferredSearchDirectory(string path)
    {
        DLL_FileSystem_AddPatchDecryptPreferredSearchDirectory(path);
    }

    public static void ClearPatchDecryptPreferredSearchDirectory()
    {
        DLL_FileSystem_ClearPatchDecryptPreferredSearchDirectory();
    }

    public static void CreateList(ref Data data, string folder_path, AFileSystemBase.ListType list_type, ref ListData dest)
    {
        // dest is filled through ref. Each list created here needs its own DeleteList call once
        // the entries have been read with AtList.
        DLL_FileSystem_CreateList(ref data, folder_path, list_type, ref dest);
    }

    public static void CreateExtensionList(ref Data data, string extensionText, ref ListData dest)
    {
        // extensionText is marshaled as ANSI like the other paths. The result lands in dest just
        // as CreateList's does and is freed the same way.
        DLL_FileSystem_CreateExtensionList(ref data, extensionText, ref dest);
    }

    public static int AtList(ref ListData list_data, int at_num, System.IntPtr dest, int dest_buff_size)
    {
        return DLL_FileSystem_AtList(ref list_data, at_num, dest, dest_buff_size);
    }

    public static void DeleteList(ref ListData list_data)
    {
        DLL_FileSystem_DeleteList(ref list_data);
    }

    public static bool GetFile(ref Data data, string file_str, ref DLLFile.Data dest)
    {
        // On a true result, dest is ready for DLLFile's calls and should end with
        // DLLFile.CloseFile. On false, ignore dest.
        return DLL_FileSystem_GetFile(ref data, file_str, ref dest);
    }

    public static bool IsValid(ref Data data)
    {
        return DLL_FileSystem_IsValid(ref data);
    }

    /// <summary>
    /// ファイルが存在するかどうか。
    /// </summary>
    public static bool IsExistentFile(ref Data data, string file_str)
    {
        // The path is checked within the search setup already configured on data.
        return DLL_FileSystem_IsExistentFile(ref data, file_str);
    }

    public static void DeleteFileSystem(ref Data data)
    {
        // File objects and CSV parsers opened through this file system use pointers derived from
        // it, so stop using them before this call.
        DLL_FileSystem_DeleteFileSystem(ref data);
    }

    /// <summary>
    /// ファイルシステムのポインタを取り出す。CSVデコードクラスと共有してファイルを扱える。
    /// </summary>
    public static System.IntPtr GetInterfaceFileSystemWidePointer(ref Data data)
    {
        // Only this raw pointer crosses to DLLCsvParser.Open, not the Data struct. The file system
        // must therefore remain undeleted while the parser uses it.
        return DLL_FileSystem_GetInterfaceFileSystemWidePointer(ref data);
    }
}
