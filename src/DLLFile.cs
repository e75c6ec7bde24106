/*
 * Reads a native file object through static forwarders to the library named by DllBase.dllName.
 * The object is not created here: DLLFileSystem.GetFile fills a DLLFile.Data. That struct is then
 * passed by ref to the validity, seek, read, position and size calls, and finally to CloseFile.
 * The position lives in native state, so Read and SetSeek affect each other in the order they are
 * called.
 */
using System.Runtime.InteropServices;

/// <summary>
/// ファイルの読み込みを行う。
/// </summary>
public class DLLFile
{
    /// <summary>
    /// 構造体の置き換え値。
    /// </summary>
    public struct Data
    {
        /// <summary>
        /// Native code receives the address of this struct, so this pointer must stay its first and
        /// only field to keep the layout native code reads.
        /// </summary>
        public System.IntPtr object_pointer;
    }

    [DllImport(DllBase.dllName, EntryPoint = "DLL_File_IsValid")]
    private static extern bool DLL_File_IsValid(ref Data data);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_File_SetSeek")]
    private static extern bool DLL_File_SetSeek(ref Data data, long seek, bool absolute_move);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_File_Read")]
    private static extern long DLL_File_Read(ref Data data, System.IntPtr dest, long read_size);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_File_GetTell")]
    private static extern long DLL_File_GetTell(ref Data data);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_File_GetSize")]
    private static extern long DLL_File_GetSize(ref Data data);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_File_CloseFile")]
    private static extern void DLL_File_CloseFile(ref Data data);

    public static bool IsValid(ref Data data)
    {
        return DLL_File_IsValid(ref data);
    }

    /// <summary>
    /// 都合のいい位置に変更する。absoluteがfalseなら、現在位置から相対移動。
    /// </summary>
    public static bool SetSeek(ref Data data, long seek, bool absolute_move)
    {
        return DLL_File_SetSeek(ref data, seek, absolute_move);
    }

    /// <summary>
    /// 読み込むサイズを入れると、ファイルポインタを進ませて読んだサイズを返します。
    /// </summary>
    public static long Read(ref Data data, System.IntPtr dest, long read_size)
    {
        // dest must have room for read_size bytes. The returned count, not read_size, tells how
        // far the position moved, so a whole-file reader advances by the return value.
        return DLL_File_Read(ref data, dest, read_size);
    }

    /// <summary>
    /// ファイルポインタのある場所を返します。
    /// </summary>
    public static long GetTell(ref Data data)
    {
        // Together with GetSize this gives the remaining bytes. For example, with a size of 100
        // and a position of 90, 10 bytes remain.
        return DLL_File_GetTell(ref data);
    }

    public static long GetSize(ref Data data)
    {
        return DLL_File_GetSize(ref data);
    }

    public static void CloseFile(ref Data data)
    {
        // Ends the sequence that began at DLLFileSystem.GetFile. The struct is passed by ref, so
        // native code may alter object_pointer; do not reuse the same Data for further reads.
        DLL_File_CloseFile(ref data);
    }
}
