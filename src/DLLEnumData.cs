/*
 * Maintains a native table pairing int ids with names, through static forwarders to the library
 * named by DllBase.dllName. A handle from CreateEnumData is filled with AddMember and trimmed with
 * RemoveMenberAtText or RemoveMenberAtNumber. DeleteEnumData releases it. Each edit reports its
 * native outcome as a bool.
 */
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// enum管理クラス
/// </summary>
public class DLLEnumData
{
    [DllImport(DllBase.dllName, EntryPoint = "DLL_EnumData_CreateEnumData")]
    private static extern System.IntPtr DLL_EnumData_CreateEnumData();

    [DllImport(DllBase.dllName, EntryPoint = "DLL_EnumData_DeleteEnumData")]
    private static extern void DLL_EnumData_DeleteEnumData(System.IntPtr data_ptr);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_EnumData_AddMember")]
    private static extern bool DLL_EnumData_AddMember(System.IntPtr data_ptr, int id, [In][MarshalAs(UnmanagedType.LPStr)] string name);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_EnumData_RemoveMenberAtText")]
    private static extern bool DLL_EnumData_RemoveMenberAtText(System.IntPtr data_ptr, [In][MarshalAs(UnmanagedType.LPStr)] string name);

    [DllImport(DllBase.dllName, EntryPoint = "DLL_EnumData_RemoveMenberAtNumber")]
    private static extern bool DLL_EnumData_RemoveMenberAtNumber(System.IntPtr data_ptr, int id);



    /// <summary>
    /// 列挙体データの作成。
    /// </summary>
    public static System.IntPtr CreateEnumData()
    {
        return DLL_EnumData_CreateEnumData();
    }

    /// <summary>
    /// 列挙体データの消去処理。
    /// </summary>
    public static void DeleteEnumData(System.IntPtr data_ptr)
    {
        DLL_EnumData_DeleteEnumData(data_ptr);
    }

    /// <summary>
    /// 列挙体の追加。
    /// </summary>
    public static bool AddMember(System.IntPtr data_ptr, int id, string name)
    {
        // The result is the native outcome. What a duplicate id or name does is decided there, so
        // test the bool rather than assume the member was added.
        return DLL_EnumData_AddMember(data_ptr, id, name);
    }

    public static bool RemoveMenberAtText(System.IntPtr data_ptr, string name)
    {
        // Removal by text uses the same name string given to AddMember, marshaled as ANSI.
        return DLL_EnumData_RemoveMenberAtText(data_ptr, name);
    }

    public static bool RemoveMenberAtNumber(System.IntPtr data_ptr, int id)
    {
        // Removal by number uses the id given to AddMember. Here too, the bool is the only signal
        // of whether anything was removed.
        return DLL_EnumData_RemoveMenberAtNumber(data_ptr, id);
    }
}
