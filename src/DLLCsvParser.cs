/*
 * Wraps a native CSV parser from the library named by DllBase.dllName behind static forwarders. A
 * handle comes from CreateCsvParser and is loaded by Open with the pointer from
 * DLLFileSystem.GetInterfaceFileSystemWidePointer. It is then queried cell by cell with cell_x and
 * cell_y, and released with DeleteCsvParser. Text and binary cells are copied into caller-supplied
 * buffers whose capacity is passed as dest_buff_size. GetDataSizeString and GetDataSizeBinary
 * report the sizes for those buffers.
 */
using System.Runtime.InteropServices;

/// <summary>
/// CSVパーサ
/// </summary>
public class DLLCsvParser
{
    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_CreateCsvParser")]
    private static extern System.IntPtr DLL_CSV_CreateCsvParser();

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_DeleteCsvParser")]
    private static extern void DLL_CSV_DeleteCsvParser(System.IntPtr obj_ptr);

    /// <summary>
    /// Under default P/Invoke marshaling a bool return is read as a 4-byte Win32 BOOL, so any
    /// nonzero native value becomes true. The same applies to every bool result in these wrappers.
    /// </summary>
    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_Open")]
    private static extern bool DLL_CSV_Open(System.IntPtr obj_ptr, System.IntPtr interfacefile_pointer);

    /// <summary>
    /// dest_buff_size tells native code how much room dest has. Take it from GetDataSizeBinary for
    /// the same cell so the buffer matches the data.
    /// </summary>
    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_GetCellAsBinary")]
    private static extern void DLL_CSV_GetCellAsBinary(System.IntPtr obj_ptr, int cell_x, int cell_y, System.IntPtr dest, int dest_buff_size);

    /// <summary>
    /// dest receives raw bytes, not a managed string. The caller turns the buffer into a string
    /// itself, sizing it from GetDataSizeString.
    /// </summary>
    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_GetCellAsString")]
    private static extern void DLL_CSV_GetCellAsString(System.IntPtr obj_ptr, int cell_x, int cell_y, System.IntPtr dest, int dest_buff_size);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_GetCellBool")]
    private static extern bool DLL_CSV_GetCellBool(System.IntPtr obj_ptr, int cell_x, int cell_y);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_GetCellAsInteger")]
    private static extern int DLL_CSV_GetCellAsInteger(System.IntPtr obj_ptr, int cell_x, int cell_y);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_GetCellAsReal")]
    private static extern float DLL_CSV_GetCellAsReal(System.IntPtr obj_ptr, int cell_x, int cell_y);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_GetDataSizeBinary")]
    private static extern int DLL_CSV_GetDataSizeBinary(System.IntPtr obj_ptr, int cell_x, int cell_y);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_GetDataSizeString")]
    private static extern int DLL_CSV_GetDataSizeString(System.IntPtr obj_ptr, int cell_x, int cell_y);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_IsCellToExistData")]
    private static extern bool DLL_CSV_IsCellToExistData(System.IntPtr obj_ptr, int cell_x, int cell_y);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_IsValid")]
    private static extern bool DLL_CSV_IsValid(System.IntPtr obj_ptr);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_GetMaxCellX")]
    private static extern int DLL_CSV_GetMaxCellX(System.IntPtr obj_ptr);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_CSV_GetMaxCellY")]
    private static extern int DLL_CSV_GetMaxCellY(System.IntPtr obj_ptr);



    /// <summary>
    /// The returned IntPtr carries no ownership in C#, and no finalizer exists here. Each handle
    /// must reach DeleteCsvParser explicitly, or it is never released.
    /// </summary>
    public static System.IntPtr CreateCsvParser()
    {
        return DLL_CSV_CreateCsvParser();
    }

    public static void DeleteCsvParser(System.IntPtr obj_ptr)
    {
        // After deletion the caller's IntPtr still holds the old address, so discard it.
        DLL_CSV_DeleteCsvParser(obj_ptr);
    }

    /// <summary>
    /// interfacefile_pointer -> DLLFileSystem.GetInterfaceFileSystemWidePointerと会わせる
    /// </summary>
    public static bool Open(System.IntPtr obj_ptr, System.IntPtr interfacefile_pointer)
    {
        // The success flag is returned but not stored here. Later checks go through IsValid on the
        // same handle.
        return DLL_CSV_Open(obj_ptr, interfacefile_pointer);
    }

    public static void GetCellAsBinary(System.IntPtr obj_ptr, int cell_x, int cell_y, System.IntPtr dest, int dest_buff_size)
    {
        DLL_CSV_GetCellAsBinary(obj_ptr, cell_x, cell_y, dest, dest_buff_size);
    }

    public static void GetCellAsString(System.IntPtr obj_ptr, int cell_x, int cell_y, System.IntPtr dest, int dest_buff_size)
    {
        DLL_CSV_GetCellAsString(obj_ptr, cell_x, cell_y, dest, dest_buff_size);
    }

    public static bool GetCellBool(System.IntPtr obj_ptr, int cell_x, int cell_y)
    {
        // The typed getters return a bare value with no success flag. Whether a cell actually held
        // data has to be asked separately through IsCellToExistData.
        return DLL_CSV_GetCellBool(obj_ptr, cell_x, cell_y);
    }

    public static int GetCellAsInteger(System.IntPtr obj_ptr, int cell_x, int cell_y)
    {
        return DLL_CSV_GetCellAsInteger(obj_ptr, cell_x, cell_y);
    }

    public static float GetCellAsReal(System.IntPtr obj_ptr, int cell_x, int cell_y)
    {
        return DLL_CSV_GetCellAsReal(obj_ptr, cell_x, cell_y);
    }

    public static int GetDataSizeBinary(System.IntPtr obj_ptr, int cell_x, int cell_y)
    {
        // Pair this with GetCellAsBinary. Allocate at least this many bytes and pass the same
        // number as dest_buff_size.
        return DLL_CSV_GetDataSizeBinary(obj_ptr, cell_x, cell_y);
    }

    public static int GetDataSizeString(System.IntPtr obj_ptr, int cell_x, int cell_y)
    {
        // Pair this with GetCellAsString in the same way, using the result to size and describe
        // the string buffer.
        return DLL_CSV_GetDataSizeString(obj_ptr, cell_x, cell_y);
    }

    /// <summary>
    /// 対象のセルが存在するデータが未記入ではない。
    /// </summary>
    public static bool IsCellToExistData(System.IntPtr obj_ptr, int cell_x, int cell_y)
    {
        return DLL_CSV_IsCellToExistData(obj_ptr, cell_x, cell_y);
    }

    public static bool IsValid(System.IntPtr obj_ptr)
    {
        return DLL_CSV_IsValid(obj_ptr);
    }

    public static int GetMaxCellX(System.IntPtr obj_ptr)
    {
        // The column and row bounds come back as plain ints. Whether each is a count or a last
        // index is not stated in C#, so confirm it before using it as a loop limit.
        return DLL_CSV_GetMaxCellX(obj_ptr);
    }

    public static int GetMaxCellY(System.IntPtr obj_ptr)
    {
        return DLL_CSV_GetMaxCellY(obj_ptr);
    }
}
