/*
 * Declares public externs for a native desktop-duplication object in the library named by
 * DllBase.dllDevoiceName; callers invoke them directly, with no wrappers. A handle comes from
 * CreateDesktopDuplication with a device name, and a target texture is bound with
 * SetDesktopDuplicationDrawTex. Drawing is requested with the shared event function pointer
 * together with the handle's event ID, a pair shaped like the arguments of Unity's
 * GL.IssuePluginEvent. Size and cursor queries read from the same handle until
 * DeleteDesktopDuplication releases it.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// デスクトップの複製を扱う。
/// </summary>
public class DLLDesktopDuplication
{
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "CreateDesktopDuplication")]
    public static extern System.IntPtr CreateDesktopDuplication([In][MarshalAs(UnmanagedType.LPStr)] String device_name);

    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DeleteDesktopDuplication")]
    public static extern void DeleteDesktopDuplication(System.IntPtr desktop_duplication_class);

    /// <summary>
    /// The texture goes across as a raw pointer, so the managed texture it came from must not be
    /// destroyed while the native object may still use it.
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "SetDesktopDuplicationDrawTex")]
    public static extern void SetDesktopDuplicationDrawTex(System.IntPtr desktop_duplication_class, System.IntPtr texture);

    /// <summary>
    /// レンダリングイベント識別ID。 プラグインがイベントで描画処理を認識する。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetDesktopDuplicationRenderID")]
    public static extern int GetDesktopDuplicationRenderID(System.IntPtr desktop_duplication_class);

    /// <summary>
    /// レンダリングイベントを発行
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetDesktopDuplicationRenderEventFunc")]
    public static extern System.IntPtr GetDesktopDuplicationRenderEventFunc();

    /// <summary>
    /// Width and height are separate reads from the handle, returned as plain ints.
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetDesktopDuplicationRenderWidth")]
    public static extern int GetDesktopDuplicationRenderWidth(System.IntPtr desktop_duplication_class);

    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetDesktopDuplicationRenderHeight")]
    public static extern int GetDesktopDuplicationRenderHeight(System.IntPtr desktop_duplication_class);

    /// <summary>
    /// マウスカーソルが見えているかチェックする。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetDesktopDuplicationIsMousePointerVisible")]
    public static extern int GetDesktopDuplicationIsMousePointerVisible(System.IntPtr desktop_duplication_class);

    /// <summary>
    /// The cursor X and Y positions take two calls, so they are two separate reads of native state.
    /// If that state changes between the calls, the pair can mix two moments. The visibility query
    /// above returns a raw int rather than a marshaled bool.
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetDesktopDuplicationGetMousePointerX")]
    public static extern int GetDesktopDuplicationGetMousePointerX(System.IntPtr desktop_duplication_class);

    [DllImport(DllBase.dllDevoiceName, EntryPoint = "GetDesktopDuplicationGetMousePointerY")]
    public static extern int GetDesktopDuplicationGetMousePointerY(System.IntPtr desktop_duplication_class);
}
