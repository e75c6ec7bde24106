/*
 * Drives a native KAG scenario interpreter from managed code. The constructor builds the native
 * object from a TJSScript, registers this instance with KagEvent under its native unique ID, and
 * installs KagEvent's static functions as the native callbacks. The public Call* and event methods
 * in the lower half receive those native events and forward them to user delegates. Tag handlers
 * are stored in a dictionary keyed by native tag key, and all tags share one native callback.
 * Serialize and Deserialize save and restore the interpreter state as bytes. Dispose removes tags
 * and the registration before deleting the native object.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;

public class KagScript : IDisposable
{
	#region コールバック委譲
	/// <summary>
	/// タグ呼び出し通知関数
	/// </summary>
	public delegate bool KagTagCallBack(KagTagSupport val_data);
	/// <summary>
	/// ラベル読み込み後に呼び出される
	/// </summary>
	public delegate void OnLabelCallBack(bool readed);
	/// <summary>
	/// タグかコメントの前に呼ばれるはず
	/// </summary>
	public delegate string ReplaceCallBack(string filename);
	/// <summary>
	/// シナリオのロード前に呼ばれる
	/// </summary>
	public delegate void OnScenarioLoadCallBack(string file_name,string label_name);
	/// <summary>
	/// リターン時に呼ばれる
	/// </summary>
	public delegate void OnReturnCallBack(string file_name,int line);
	#endregion

	/// <summary>
	/// The TJS handle is copied to a local so that it can be passed by ref.
	/// </summary>
	public KagScript(TJSScript tjs_script)
	{
		DLLTJSScript.Data temp = tjs_script.object_data;
		// Must run before anything else: GetUniqueID and every Set call read data_, which this
		// fills.
		DLLKagScript.Create( ref temp, ref data_ );

		// KagEventにScriptの登録
		KagEvent.AddInstance(this.GetUniqueID(), this);
		//タグ追加関数とラベル再生通知のデリゲート追加
		static_kag_event_call_back_.Create(KagEvent.StaticEventFunction);
		static_onlabel_event_call_back_.Create(KagEvent.StaticOnLabelEventFunction);
		// Every callback here is a static KagEvent function. That is why AddInstance has to
		// register this object under its unique ID.
		DLLKagScript.SetOnLabelCallBackFunction(ref data_, KagEvent.StaticOnLabelEventFunction);
		DLLKagScript.SetReplaceFunction(ref data_, KagEvent.StaticReplaceEventFunction);
		DLLKagScript.SetOnScenarioLoadFunction(ref data_, KagEvent.StaticOnScenarioLoadFunction);
		DLLKagScript.SetOnReturnFunction(ref data_, KagEvent.StaticOnReturnFunction);
		DLLKagScript.SetOnRReturnFunction(ref data_, KagEvent.StaticOnRReturnFunction);
    }

	/// <summary>
	/// The finalizer runs the same teardown as Dispose.
	/// </summary>
	~KagScript()
	{
		Dispose(false);
	}

	public void ClearCallStack() { DLLKagScript.ClearCallStack(ref data_); }
	/// <summary>
	/// Passes the file system's Wide native pointer, not NativePointerToInterfaceFileSystem.
	/// </summary>
	public void SetFileSystem(AFileSystemBase fileSystem) { DLLKagScript.SetFileSystem(ref data_,fileSystem.NativePointerToInterfaceFileSystemWide); }
	/// <summary>
	/// Duplicates are found by the key from GetKey, but the entry is stored under AddTag's return
	/// value. Every tag gets the one shared static_kag_event_call_back_, and the tag key tells the
	/// handlers apart. Registering a name twice only logs a warning and keeps the first handler.
	/// </summary>
	public void AddTagCallBack(string tag_name,KagTagCallBack call_back_function)
	{
		UInt64 key = DLLKagScript.GetKey(ref data_, tag_name);
		if (!tag_callback_list_.ContainsKey(key))
		{
			TagCallBackData callback_data = new TagCallBackData();
			callback_data.delegate_object = new KagTagCallBack(call_back_function);
			callback_data.target_tag_key = DLLKagScript.AddTag(ref data_, tag_name, static_kag_event_call_back_.delegate_object);
			callback_data.tag_name = tag_name;
			tag_callback_list_.Add(callback_data.target_tag_key, callback_data);
		}
		else
		{
			UnityEngine.Debug.LogWarning(tag_name+"はすでに登録済みです");
		}
	}
	public void SetReplaceEvent(ReplaceCallBack call_back_function)
	{
		replace_callback_ = new ReplaceCallBack(call_back_function);
	}

	public void SetOnLabelCallBack(OnLabelCallBack call_back_function) { on_label_callback_ = new OnLabelCallBack(call_back_function); }
	/// <summary>
	/// Clears and then installs the static native hook, so calling this repeatedly replaces the
	/// handler instead of stacking them.
	/// </summary>
	public void SetOnCallCallBack(OnScenarioLoadCallBack call_back_function)
	{
		ClearOnCallCallBack();
		DLLKagScript.SetOnCallFunction(ref data_, KagEvent.StaticOnCallFunction);
		on_call_callback_ = new OnScenarioLoadCallBack(call_back_function);
	}
	/// <summary>
	/// Only the native hook is set to null. The stored on_call_callback_ stays as it was.
	/// </summary>
	public void ClearOnCallCallBack()
	{
		DLLKagScript.SetOnCallFunction(ref data_, null);
	}
	public void SetOnRCallCallBack(OnScenarioLoadCallBack call_back_function)
	{
		ClearOnRCallCallBack();
		DLLKagScript.SetOnRCallFunction(ref data_, KagEvent.StaticOnRCallFunction);
		on_rcall_callback_ = new OnScenarioLoadCallBack(call_back_function);
	}
	public void ClearOnRCallCallBack()
	{
		DLLKagScript.SetOnRCallFunction(ref data_, null);
	}
	/// <summary>
	/// Return and RReturn already have native hooks from the constructor, so these setters only
	/// store the delegate.
	/// </summary>
	public void SetOnReturnFunction(OnReturnCallBack call_back) { on_return_callback_ = call_back; }
	public void SetOnRReturnFunction(OnScenarioLoadCallBack call_back) { on_rreturn_callback_ = call_back; }

	/// <summary>
	/// The native tag is removed even when no managed handler was found for the key.
	/// </summary>
	public void RemoveTagCallBack(string tag_name)
	{
		UInt64 key = DLLKagScript.GetKey(ref data_, tag_name);
		if (tag_callback_list_.ContainsKey(key))
			tag_callback_list_.Remove(key);

		DLLKagScript.RemoveTag(ref data_, tag_name);
	}
	public UInt64 GetKey(string tag_name)
	{
		return DLLKagScript.GetKey(ref data_, tag_name);
	}
	/// <summary>
	/// Native removal happens inside the loop and Clear comes after it, because changing the
	/// dictionary while enumerating it would throw.
	/// </summary>
	public void RemoveTagCallBackAll()
	{
		foreach (var target in tag_callback_list_)
			DLLKagScript.RemoveTag(ref data_, target.Value.tag_name);
		tag_callback_list_.Clear();
	}

	public void LoadScenario(string file_name)
	{
		DLLKagScript.LoadScenario(ref data_, file_name);
	}
	public void LoadScenarioString(string scenario_str)
	{
		DLLKagScript.LoadScenarioString(ref data_, scenario_str);
	}

	public void GoToLabel(string label_name)
	{ DLLKagScript.GoToLabel(ref data_, label_name); }
	public void ClearScnearioCache() { DLLKagScript.ClearScnearioCache(ref data_); }

	public void TextClear() { DLLKagScript.TextClear(ref data_); }

	/// <returns>終了=false</returns>
	public bool Exec() { return DLLKagScript.Exec(ref data_); }
	/// <summary>
	/// スクリプトが実行中かどうか
	/// </summary>
	public bool IsExecScenario() { return DLLKagScript.IsExecScenario(ref data_); }

	/// <summary>
	/// The lambda captures data_ so that GetNativeStringToUtf8 can hand the native getter a buffer
	/// to fill. GetCurrentLabel and GetText work the same way.
	/// </summary>
	public string GetCurrentFileName()
	{
		DllBase.NativeWriteStringFunction func = (p, buff_size) => DLLKagScript.GetStoragename(ref data_, p, buff_size);
		return DllBase.GetNativeStringToUtf8(func);
	}
	public int GetCurrentLine() { return DLLKagScript.GetCurrentLine(ref data_); }
	public string GetCurrentLabel()
	{
		DllBase.NativeWriteStringFunction func = (p, buff_size) => DLLKagScript.GetCurrentLabel(ref data_, p, buff_size);
		return DllBase.GetNativeStringToUtf8(func);
	}
	public string GetText()
	{
		DllBase.NativeWriteStringFunction func = (p, buff_size) => DLLKagScript.GetText(ref data_, p, buff_size);
		return DllBase.GetNativeStringToUtf8(func);
	}

	public int callStackDepth { get { return DLLKagScript.GetCallStackDepth(ref data_); } }
	public int r_callStackDepth { get { return DLLKagScript.GetRCallStackDepth(ref data_); } }

	//ラベル記録  
	private void AddFinishFile(string file_name)
	{
		DLLKagScript.AddFinishFile(ref data_, file_name);
	}

	private bool GetFinishFile(string file_name)
	{
		return DLLKagScript.GetFinishFile(ref data_, file_name);
	}

	private void AddRecordLabel(string file_name, string label_name)
	{
		DLLKagScript.AddRecordLabel(ref data_, file_name, label_name);
	}

	private bool GetRecordLabel(string file_name, string label_name)
	{
		return DLLKagScript.GetRecordLabel(ref data_, file_name, label_name);
	}

	/// <summary>
	/// kagscriptのシリアライズを行う
	/// </summary>
	public byte[] Serialize()
	{
		//シリアライズに必要なデータ量の取得
		IntPtr serialize_data_ptr = DLLKagScript.CreateSerializeData(ref data_);
		// The native side reports the exact byte count, and the array is sized to match before the
		// write.
		byte[] write_buf = new byte[DLLKagScript.GetSerializeDataSize(serialize_data_ptr)];
		unsafe
		{
			// Pinning stops the GC from moving write_buf while native code writes into it.
			fixed (byte* p = write_buf)
			{
				DLLKagScript.WriteSerializeData((IntPtr)p, serialize_data_ptr);
			}
		}
		// Released only after the bytes are copied. Releasing earlier would leave
		// WriteSerializeData reading freed data.
		DLLKagScript.ReleaseSerializeData(serialize_data_ptr);
		return write_buf;
	}

	/// <summary>
	/// kagscriptのデシリアライズを行う
	/// </summary>
	public void Deserialize(byte[] serialize_data)
	{
		unsafe
		{
			fixed (byte* p = serialize_data)
			{
				// The input array is pinned for the whole native read.
				DLLKagScript.Deserialize(ref data_, (IntPtr)p);
			}
		}
		// After the state is restored, execution jumps to the label that the restored data names.
		GoToLabel(GetCurrentLabel());
	}


	/// <summary>
	/// This is the key KagEvent uses to find this instance.
	/// </summary>
	public UInt64 GetUniqueID() { return DLLKagScript.GetUniqueID(ref data_); }



	// 以下内部向け(Nativeから呼ばれる関数)
	public bool CallTag(UInt64 tag_key,KagTagSupport support_class,bool no_log = false)
	{
		// Unknown keys return false without calling anything. prev_tag_name_ changes only after
		// the handler returns, so during the handler it still names the previous tag.
		if (tag_callback_list_.ContainsKey(tag_key))
		{
			var callback_data = tag_callback_list_[tag_key];
			bool result = callback_data.delegate_object(support_class);
			prev_tag_name_ = callback_data.tag_name;
			return result;
		}
		return false;
	}
	/// <summary>
	/// Writes the replaced name as UTF-8 into the native buffer. The stream's capacity is
	/// dest_size, so a result longer than that throws instead of writing past it. For example,
	/// three Japanese characters take 9 bytes. With no replace callback set, the original name is
	/// written back.
	/// </summary>
	public unsafe void CallReplaceEvent([In]string filename,IntPtr dest,int dest_size)
	{
		string temp = filename;
		if (replace_callback_ != null)
			temp = replace_callback_(temp);

		byte[] temp2 = Encoding.UTF8.GetBytes(temp);
		UnmanagedMemoryStream base_stream = new UnmanagedMemoryStream((byte*)dest.ToPointer(), dest_size, dest_size, FileAccess.Write);
		base_stream.Write(temp2, 0, temp2.Length);
	}

	/// <summary>
	/// Calls listeners in list order. Count is read again on each pass, so a listener added during
	/// the loop is also called.
	/// </summary>
	public void OnScenarioLoadEvent([In]string file_name,[In]string label_name)
	{
		if (onScenarioLoadEventList != null)
		{
			for (int i = 0; i < onScenarioLoadEventList.Count; ++i)
			{
				onScenarioLoadEventList[i](file_name, label_name);
			}
		}
	}

	/// <summary>
	/// Each of these Call* methods does nothing when no delegate is set.
	/// </summary>
	public void CallOnLabelEvent(bool readed)
	{
		if (on_label_callback_ != null)
			on_label_callback_(readed);
	}
	public void CallOnCallEvent([In] string file_name, [In]string label_name)
	{
		if (on_call_callback_ != null)
			on_call_callback_(file_name, label_name);
	}
	public void CallOnRCallEvent([In] string file_name, [In]string label_name)
	{
		if (on_rcall_callback_ != null)
			on_rcall_callback_(file_name, label_name);
	}
	public void CallOnReturnEvent([In] string file_name, int line)
	{
		if (on_return_callback_ != null)
			on_return_callback_(file_name,line);
	}
	public void CallOnRReturnEvent([In]string file_name,[In]string label_name)
	{
		if (on_rreturn_callback_ != null)
			on_rreturn_callback_(file_name, label_name);
	}

	/// <summary>
	/// Only forwards the pointer to a static native lookup; this instance's state is not used.
	/// </summary>
	public UInt64 GetUniqueIDFromBasicKagScriptPtr(IntPtr basic_kagscript_ptr)
	{
		return DLLKagScript.GetUniqueIDFromBasicKagScriptPtr(basic_kagscript_ptr);
	}

	public string prev_tag_name { get { return prev_tag_name_; } }

	/// <summary>
	/// Empty until the first tag handled through CallTag.
	/// </summary>
	private string prev_tag_name_ = "";
	// コールバック関数
	private OnLabelCallBack on_label_callback_ = null;
	private ReplaceCallBack replace_callback_ = null;
	private OnScenarioLoadCallBack on_call_callback_ = null;
	private OnScenarioLoadCallBack on_rcall_callback_ = null;
	private OnReturnCallBack on_return_callback_ = null;
	private OnScenarioLoadCallBack on_rreturn_callback_ = null;

	/// <summary>
	/// Exposed as a mutable list, so callers add and remove listeners on it directly.
	/// </summary>
	private List<OnScenarioLoadCallBack> on_scenario_load_callback_ = new List<OnScenarioLoadCallBack>(); 
	public List<OnScenarioLoadCallBack> onScenarioLoadEventList
	{
		get { return on_scenario_load_callback_; }
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
	
	/// <summary>
	/// The flag is ignored, so finalization and Dispose do the same work. Tags and the KagEvent
	/// registration are removed first, because both need a live data_ and ID. Delete is called
	/// last.
	/// </summary>
	protected void Dispose(bool is_release_managed_code)
	{
		if (is_disposed_) return;

		RemoveTagCallBackAll();
		KagEvent.RemoveInstance(this.GetUniqueID());
		static_kag_event_call_back_.Free();
		static_onlabel_event_call_back_.Free();
		tag_callback_list_.Clear();
		DLLKagScript.Delete(ref data_);

		is_disposed_ = true;
	}

	private bool is_disposed_ = false;

	// 管理用構造体
	private DLLKagScript.Data data_ = new DLLKagScript.Data();

	// タグの管理
	private class TagCallBackData
	{
		public KagTagCallBack delegate_object;
		public UInt64 target_tag_key;
		public string tag_name;
	}
	/// <summary>
	/// Keyed by the value AddTag returned, which is the key CallTag receives.
	/// </summary>
	private Dictionary<UInt64, TagCallBackData> tag_callback_list_ = new Dictionary<UInt64, TagCallBackData>();

	// ネイティブ向け
	private DelegateHandleSet<DLLKagScript.KagCallBack> static_kag_event_call_back_ = new DelegateHandleSet<DLLKagScript.KagCallBack>();
	/// <summary>
	/// Both handle sets are freed in Dispose.
	/// </summary>
	private DelegateHandleSet<DLLKagScript.OnLabelCallBack> static_onlabel_event_call_back_ = new DelegateHandleSet<DLLKagScript.OnLabelCallBack>();
}
