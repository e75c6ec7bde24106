/*
 * Gives a tag callback access to one native tag: its attributes, its key and its class ID.
 * GetTagProperty writes each result into the single result_ variant. GetTagList copies all
 * attributes into a new dictionary through the shared DllBase.tmp_buff.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class KagTagSupport : IDisposable
{
	/// <summary>
	/// object_ptr_ stays zero and result_ stays null here, which Dispose allows for.
	/// </summary>
	public KagTagSupport()
	{}
	public KagTagSupport(IntPtr ptr)
	{
		object_ptr_ = ptr;
		result_ = new TJSVariant();
	}
	~KagTagSupport()
	{
		Dispose(false);
	}

	public virtual bool IsValid(string tag_name)
	{
		return DLLKagTagSupport.IsValid(object_ptr_,tag_name);
	}
	/// <summary>
	/// Every call writes into the same result_. Each returned ref wraps the same native pointer, so
	/// a later call changes what an earlier ref sees.
	/// </summary>
	public virtual TJSVariantRef GetTagProperty(string tag_name)
	{
		DLLTJSVariant.Data temp = result_.object_data;
		DLLKagTagSupport.GetTagProperty(object_ptr_, tag_name, ref temp);
		return new TJSVariantRef(result_.object_data.object_ptr);
	}
	public virtual UInt64 GetTagKey()
	{
		return DLLKagTagSupport.GetTagKey(object_ptr_);
	}
	public virtual UInt64 GetClassUniqueid()
	{
		return DLLKagTagSupport.GetClassUniqueid(object_ptr_);
	}
	/// <summary>
	/// If the native list is empty it is built once and counted again. If it is still empty, an
	/// empty dictionary is returned.
	/// </summary>
	public virtual Dictionary<string, string> GetTagList()
	{
		Dictionary<string, string> tag_list = new Dictionary<string, string>();
		int num = DLLKagTagSupport.GetListCount(object_ptr_);
		if (num <= 0)
		{
			DLLKagTagSupport.CreateTagList(object_ptr_);
			num = DLLKagTagSupport.GetListCount(object_ptr_);
			if (num <= 0)
				return tag_list;
		}

		string name, value;
		unsafe
		{
			// Each name is turned into a string before the same buffer is reused for its value. If
			// no zero byte is found, the whole buffer is decoded. A duplicate name would make Add
			// throw.
			fixed (byte* p = DllBase.tmp_buff)
			{
				for (int i = 0; i < num; ++i)
				{
					DLLKagTagSupport.GetListNameAt(object_ptr_, i, (IntPtr)p, DllBase.tmp_buff.Length);
					int len = 0;
					for (; len < DllBase.tmp_buff.Length; ++len)
						if (DllBase.tmp_buff[len] == 0)
							break;
					name = System.Text.Encoding.UTF8.GetString(DllBase.tmp_buff, 0, len);
					
					DLLKagTagSupport.GetListElmAt(object_ptr_, i, (IntPtr)p, DllBase.tmp_buff.Length);

					len = 0;
					for (; len < DllBase.tmp_buff.Length; ++len)
						if (DllBase.tmp_buff[len] == 0)
							break;
					value = System.Text.Encoding.UTF8.GetString(DllBase.tmp_buff, 0, len);

					tag_list.Add(name, value);
				}
			}
		}

		return tag_list;
	}


	public virtual void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
	/// <summary>
	/// Only result_ is released. object_ptr_ is never freed here.
	/// </summary>
	protected virtual void Dispose(bool is_release_managed_code)
	{
		if (is_disposed_) return;

		result_?.Dispose();

		is_disposed_ = true;
	}

	private bool is_disposed_ = false;
	private IntPtr object_ptr_;
	private TJSVariant result_;
}
