/*
 * Exposes native colour-conversion routines from the library named by DllBase.dllDevoiceName. Each
 * public method passes its arguments unchanged to a private extern with the same parameters. A
 * caller gets a device handle from CreateDeviceData and passes it first to every write, convert
 * and read call, then releases it with DeleteDeviceData. Colour settings travel as DllHslParam and
 * regions as Rect. Both are passed by ref, so native code receives the address of the caller's
 * struct rather than a copy.
 */
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// DLLのカラーパレットを直接操作する。
/// </summary>
public class DLLColorPalette
{
    /// <summary>
    /// Native code reads this struct through a pointer. Its four ints keep their declaration order,
    /// since C# structs default to sequential layout. Reordering, adding or removing fields changes
    /// what the native side sees.
    /// </summary>
    public struct DllHslParam
    {
        public int brightness;
        public int contrast;
        public int hue;
        public int sat;
    }

    /// <summary>
    /// Region used only by the Rect variants of the convert calls. The four ints reach native code
    /// in declaration order, so left, top, right and bottom must keep this sequence.
    /// </summary>
    public struct Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// Returns an opaque handle that every other call in this class takes as its device argument.
    /// Keep it until the last such call, then release it once with DeleteDeviceData.
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "CreateDeviceData")]
    public static extern System.IntPtr CreateDeviceData();

    /// <summary>
    /// The IntPtr is passed by value, so the caller's copy still holds the old address afterwards.
    /// Nothing here stops a later call from reusing it, so drop it after this call.
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DeleteDeviceData")]
    public static extern void DeleteDeviceData(System.IntPtr device_data);

    /// <summary>
    /// カラーテーブルを指定のテクスチャに書き込みます。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DLL_Color_WriteColorTableToTexture")]
    private static extern void DLL_Color_WriteColorTableToTexture(System.IntPtr device, ref DllHslParam hsl_param, System.IntPtr dest_texture_ptr);

    /// <summary>
    /// カラーテーブルを指定のテクスチャに書き込みます。影用。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DLL_Color_WriteColorShadowTableToTexture")]
    private static extern void DLL_Color_WriteColorShadowTableToTexture(System.IntPtr device, ref DllHslParam hsl_param, ref DllHslParam hsl_shadow_param, int shadow_threshold, System.IntPtr dest_texture_ptr);

    /// <summary>
    /// ピクセルデータを指定テクスチャにコピー時、カラー変更を行います。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DLL_Color_ConvertColor")]
    private static extern void DLL_Color_ConvertColor(System.IntPtr device_data, ref DllHslParam hsl_param, System.IntPtr pixel_data, System.IntPtr dest_texture_ptr);

    /// <summary>
    /// ピクセルデータを指定テクスチャにコピー時、カラー変更を行います。範囲指定あり。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DLL_Color_ConvertColorRect")]
    private static extern void DLL_Color_ConvertColorRect(System.IntPtr device_data, ref DllHslParam hsl_param, System.IntPtr pixel_data, ref Rect rect, System.IntPtr dest_texture_ptr);

    /// <summary>
    /// ピクセルデータを指定テクスチャにコピー時、カラー変更を行います。影付き
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DLL_Color_ConvertColorShadow")]
    private static extern void DLL_Color_ConvertColorShadow(System.IntPtr device_data, ref DllHslParam hsl_param, ref DllHslParam hsl_shadow_param, int shadow_threshold, System.IntPtr pixel_data, System.IntPtr dest_texture_ptr);

    /// <summary>
    /// ピクセルデータを指定テクスチャにコピー時、カラー変更を行います。影付き、範囲指定あり。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DLL_Color_ConvertColorShadowRect")]
    private static extern void DLL_Color_ConvertColorShadowRect(System.IntPtr device_data, ref DllHslParam hsl_param, ref DllHslParam hsl_shadow_param, int shadow_threshold, System.IntPtr pixel_data, ref Rect rect, System.IntPtr dest_texture_ptr);

    /// <summary>
    /// テクスチャからデータを取り出す。
    /// </summary>
    [DllImport(DllBase.dllDevoiceName, EntryPoint = "DLL_Color_CreateByteDataFromTexture")]
    private static extern int DLL_Color_CreateByteDataFromTexture(System.IntPtr device, System.IntPtr texture_ptr, System.IntPtr dest);

    /// <summary>
    /// カラーテーブルを指定のテクスチャに書き込みます。
    /// </summary>
    public static void WriteColorTableToTexture(System.IntPtr device, ref DllHslParam hsl_param, System.IntPtr dest_texture_ptr)
    {
        // No validation happens on this side. A zero device or texture pointer goes straight to
        // native code.
        DLL_Color_WriteColorTableToTexture(device, ref hsl_param, dest_texture_ptr);
    }

    /// <summary>
    /// カラーテーブルを指定のテクスチャに書き込みます。影用。
    /// </summary>
    public static void WriteColorShadowTableToTexture(System.IntPtr device, ref DllHslParam hsl_param, ref DllHslParam hsl_shadow_param, int shadow_threshold, System.IntPtr dest_texture_ptr)
    {
        // The shadow variants take a second DllHslParam plus shadow_threshold. The threshold is a
        // plain int handed through with no range check in C#.
        DLL_Color_WriteColorShadowTableToTexture(device, ref hsl_param, ref hsl_shadow_param, shadow_threshold, dest_texture_ptr);
    }

    /// <summary>
    /// ピクセルデータを指定テクスチャにコピー時、カラー変更を行います。
    /// </summary>
    public static void ConvertColor(System.IntPtr device_data, ref DllHslParam hsl_param, System.IntPtr pixel_data, System.IntPtr dest_texture_ptr)
    {
        // Because hsl_param is passed by ref, any change native code makes to it is visible in the
        // caller's struct after the call returns.
        DLL_Color_ConvertColor(device_data, ref hsl_param, pixel_data, dest_texture_ptr);
    }

    /// <summary>
    /// ピクセルデータを指定テクスチャにコピー時、カラー変更を行います。範囲指定あり。
    /// </summary>
    public static void ConvertColorRect(System.IntPtr device_data, ref DllHslParam hsl_param, System.IntPtr pixel_data, ref Rect rect, System.IntPtr dest_texture_ptr)
    {
        // The region is passed by ref like the colour settings. The caller keeps the Rect, and it
        // can be reused across calls.
        DLL_Color_ConvertColorRect(device_data, ref hsl_param, pixel_data, ref rect, dest_texture_ptr);
    }

    /// <summary>
    /// ピクセルデータを指定テクスチャにコピー時、カラー変更を行います。影付き
    /// </summary>
    public static void ConvertColorShadow(System.IntPtr device_data, ref DllHslParam hsl_param, ref DllHslParam hsl_shadow_param, int shadow_threshold, System.IntPtr pixel_data, System.IntPtr dest_texture_ptr)
    {
        // Takes the same shadow settings and threshold as WriteColorShadowTableToTexture, but
        // converts pixel_data instead of writing a table.
        DLL_Color_ConvertColorShadow(device_data, ref hsl_param, ref hsl_shadow_param, shadow_threshold, pixel_data, dest_texture_ptr);
    }

    /// <summary>
    /// ピクセルデータを指定テクスチャにコピー時、カラー変更を行います。影付き、範囲指定あり。
    /// </summary>
    public static void ConvertColorShadowRect(System.IntPtr device_data, ref DllHslParam hsl_param, ref DllHslParam hsl_shadow_param, int shadow_threshold, System.IntPtr pixel_data, ref Rect rect, System.IntPtr dest_texture_ptr)
    {
        DLL_Color_ConvertColorShadowRect(device_data, ref hsl_param, ref hsl_shadow_param, shadow_threshold, pixel_data, ref rect, dest_texture_ptr);
    }

    /// <summary>
    /// テクスチャからデータを取り出します。
    /// </summary>
    public static int CreateByteDataFromTexture(System.IntPtr device, System.IntPtr texture_ptr, System.IntPtr dest)
    {
        // The native int is returned uninterpreted. No buffer size is passed with dest, unlike the
        // CSV and file-system readers, so the caller sizes that buffer before calling.
        return DLL_Color_CreateByteDataFromTexture(device, texture_ptr, dest);
    }
}
