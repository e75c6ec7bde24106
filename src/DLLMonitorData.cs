/*
 * Declares public externs for monitor information in the library named by DllBase.dllDevoiceName;
 * callers invoke them directly. A handle from CreateMonitorData is queried for the monitor count
 * and, by monitor_no, for each monitor's name, width, height and primary flag, then released with
 * DeleteMonitorData. monitor_no is passed straight through with no range check in C#, so callers
 * bound it using GetMonitorCount.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// モニター情報を管理する。
/// </summary>
public class DLLMonitorData
{
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "CreateMonitorData")]
    public static extern System.IntPtr CreateMonitorData();

    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DeleteMonitorData")]
    public static extern void DeleteMonitorData(System.IntPtr monitor_data);

    /// <summary>
    /// モニターの数を取得。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetMonitorCount")]
    public static extern int GetMonitorCount(System.IntPtr monitor_data);

    /// <summary>
    /// モニターの番号からモニター名を取ってくる。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetMonitorName")]
    public static extern void GetMonitorName(System.IntPtr monitor_data, int monitor_no, System.IntPtr dest, int dest_buff_size);

    /// <summary>
    /// モニターの幅を返す。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetMonitorWidth")]
    public static extern int GetMonitorWidth(System.IntPtr monitor_data, int monitor_no);

    /// <summary>
    /// モニターの高さを返す。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetMonitorHeight")]
    public static extern int GetMonitorHeight(System.IntPtr monitor_data, int monitor_no);

    /// <summary>
    /// メインモニターかどうかチェックする。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "IsMonitorPrimary")]
    public static extern bool IsMonitorPrimary(System.IntPtr monitor_data, int monitor_no);
}
