using System;

/// <summary>
/// Owns one native enum object. nativePointer is IntPtr.Zero after Dispose.
/// </summary>
public class EnumData : IDisposable
{
	bool is_disposed_ = false;

	public EnumData()
	{
		nativePointer = DLLEnumData.CreateEnumData();
	}

	public IntPtr nativePointer { get; private set; }

	~EnumData()
	{
		Dispose(false);
	}

	/// <summary>
	/// メンバー追加
	/// </summary>
	/// <param name="id">メンバーID</param>
	/// <param name="name">メンバー名</param>
	/// <returns>成功、失敗</returns>
	public bool AddMember(Int32 id, string name)
	{
		return DLLEnumData.AddMember(nativePointer, id, name);
	}

	/// <summary>
	/// メンバー削除
	/// </summary>
	/// <param name="name">消すメンバーの名前</param>
	/// <returns>成功、失敗</returns>
	public bool RemoveMenber(string name)
	{
		return DLLEnumData.RemoveMenberAtText(nativePointer, name);
	}

	/// <summary>
	/// メンバー削除
	/// </summary>
	/// <param name="id">消すメンバーのID</param>
	/// <returns>成功、失敗</returns>
	public bool RemoveMenber(Int32 id)
	{
		return DLLEnumData.RemoveMenberAtNumber(nativePointer, id);
	}

	/// <summary>
	/// 解放
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	protected void Dispose(bool is_release_managed_code)
	{
		if(is_disposed_)
		{
			return;
		}
		// The flag makes repeated Dispose calls delete the native object only once.
		DLLEnumData.DeleteEnumData(nativePointer);
		nativePointer = IntPtr.Zero;
		is_disposed_ = true;
	}
}
