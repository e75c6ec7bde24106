/*
 * Wraps the native animation parser in static methods. The native side owns the parser object and
 * everything it returns. The caller keeps an AnmClassData handle, fills it with Create, loads data
 * with Open or OpenByte, and ends with Delete. Parsed data is read through a pointer chain:
 * GetAnimationCurveDataList gives a list, and AnimationCurveDataList_Size and _At give each curve.
 * Each curve then gives its path, its ComID and a key frame list, whose entries are copied into
 * AnmKeyFrame structs.
 */
using System.Runtime.InteropServices;
using System;

public class DLLAnmParse
{
    /// <summary>
    /// Holds only the native object pointer. Create passes it by ref to the native constructor to
    /// set object_pointer, and every later instance call passes the same struct back.
    /// </summary>
    public struct AnmClassData
    {
        public IntPtr object_pointer;
    }
    /// <summary>
    /// KeyFrameList_At fills this struct by reference, so the four floats must keep their declared
    /// order and type.
    /// </summary>
    public struct AnmKeyFrame
    {
        public float time;
        public float value;
        public float in_tangent;
        public float out_tangent;
    }


    [DllImport(DllBase.dllName)]
    private static extern void DLL_AnmParse_New(ref AnmClassData dest);
    [DllImport(DllBase.dllName)]
    private static extern void DLL_AnmParse_Delete(ref AnmClassData data);

    [DllImport(DllBase.dllName)]
    private static extern bool DLL_AnmParse_Open(ref AnmClassData data, IntPtr file_system_data,bool load_l_mune_anime,bool load_r_mune_anime,bool no_chara);
    /// <summary>
    /// src must point to at least src_size readable bytes for the whole call. A managed array has
    /// to be pinned by the caller first.
    /// </summary>
    [DllImport(DllBase.dllName)]
    private static extern bool DLL_AnmParse_OpenByte(ref AnmClassData data, IntPtr src, int src_size, bool load_l_mune_anime, bool load_r_mune_anime, bool no_chara);

    [DllImport(DllBase.dllName)]
    private static extern void DLL_AnmParse_Clear(ref AnmClassData data);
    [DllImport(DllBase.dllName)]
    private static extern bool DLL_AnmParse_IsValid(ref AnmClassData data);

    //AnimationCurveDataList
    [DllImport(DllBase.dllName)]
    private static extern IntPtr DLL_AnmParse_GetAnimationCurveDataList(ref AnmClassData data);
    [DllImport(DllBase.dllName)]
    private static extern int DLL_AnmParse_AnimationCurveDataList_Size(IntPtr curve_datalist);
    [DllImport(DllBase.dllName)]
    private static extern IntPtr DLL_AnmParse_AnimationCurveDataList_At(IntPtr curve_datalist, int pos);
    //AnimationCurveData
    [DllImport(DllBase.dllName)]
    private static extern IntPtr DLL_AnmParse_AnimationCurveData_GetPath(IntPtr curve_data);
    [DllImport(DllBase.dllName)]
    private static extern int DLL_AnmParse_AnimationCurveData_ComID(IntPtr curve_data);
    [DllImport(DllBase.dllName)]
    private static extern IntPtr DLL_AnmParse_AnimationCurveData_KeyFrameList(IntPtr curve_data);
    //KeyFrameList
    [DllImport(DllBase.dllName)]
    private static extern int DLL_AnmParse_KeyFrameList_Size(IntPtr key_framelist);
    [DllImport(DllBase.dllName)]
    private static extern void DLL_AnmParse_KeyFrameList_At(IntPtr key_framelist, int pos, ref AnmKeyFrame dest);


    /// <summary>
    /// Must come first: the other instance calls read the object_pointer that this sets.
    /// </summary>
    public static void Create(ref AnmClassData dest)
    {
        DLL_AnmParse_New(ref dest);
    }
    /// <summary>
    /// Pair with Create. After this the curve and key frame pointers taken from the same handle
    /// should not be used.
    /// </summary>
    public static void Delete(ref AnmClassData data)
    {
        DLL_AnmParse_Delete(ref data);
    }

    /// <summary>
    /// Returns the native success flag. The three bool options are passed through unchanged.
    /// </summary>
    public static bool Open(ref AnmClassData data, IntPtr file_system_data, bool load_l_mune_anime, bool load_r_mune_anime, bool no_chara)
    {
        return DLL_AnmParse_Open(ref data, file_system_data, load_l_mune_anime, load_r_mune_anime, no_chara);
    }
    public static bool OpenByte(ref AnmClassData data, IntPtr src, int src_size, bool load_l_mune_anime, bool load_r_mune_anime, bool no_chara)
    {
        return DLL_AnmParse_OpenByte(ref data, src, src_size, load_l_mune_anime, load_r_mune_anime, no_chara);
    }

    public static void Clear(ref AnmClassData data) { DLL_AnmParse_Clear(ref data); }
    public static bool IsValid(ref AnmClassData data) { return DLL_AnmParse_IsValid(ref data); }
 

    /// <summary>
    /// These wrappers forward raw pointers and indexes without checking them. Keep pos within
    /// 0..Size-1: with a Size of 3, use positions 0, 1 and 2.
    /// </summary>
    public static IntPtr GetAnimationCurveDataList(ref AnmClassData data) { return DLL_AnmParse_GetAnimationCurveDataList(ref data); }
    public static int AnimationCurveDataList_Size(IntPtr curve_datalist) { return DLL_AnmParse_AnimationCurveDataList_Size(curve_datalist); }
    public static IntPtr AnimationCurveDataList_At(IntPtr curve_datalist, int pos) { return DLL_AnmParse_AnimationCurveDataList_At(curve_datalist, pos); }

    /// <summary>
    /// The path comes back as an unmanaged pointer. Converting it to a string is left to the
    /// caller.
    /// </summary>
    public static IntPtr AnimationCurveData_GetPath(IntPtr curve_data) { return DLL_AnmParse_AnimationCurveData_GetPath(curve_data); }
    public static int AnimationCurveData_ComID(IntPtr curve_data) { return DLL_AnmParse_AnimationCurveData_ComID(curve_data); }
    public static IntPtr AnimationCurveData_KeyFrameList(IntPtr curve_data) { return DLL_AnmParse_AnimationCurveData_KeyFrameList(curve_data); }

    public static int KeyFrameList_Size(IntPtr key_framelist) { return DLL_AnmParse_KeyFrameList_Size(key_framelist); }
    /// <summary>
    /// Copies one key frame into dest. The caller can reuse one AnmKeyFrame while looping over
    /// KeyFrameList_Size entries.
    /// </summary>
    public static void KeyFrameList_At(IntPtr key_framelist, int pos, ref AnmKeyFrame dest) { DLL_AnmParse_KeyFrameList_At(key_framelist, pos, ref dest); }


}
