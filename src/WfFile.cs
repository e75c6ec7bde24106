using System;

/// <summary>
/// Wraps a native file handle and closes it on Dispose or finalization.
/// </summary>
public class WfFile : AFileBase {

	DLLFile.Data data_;

	public WfFile(DLLFile.Data file_data)
	{
		data_ = file_data;
	}

	public override bool IsValid()
	{
		return DLLFile.IsValid(ref data_);
	}

	/// <summary>
	/// バイト配列でファイルの内容読み込む
	/// </summary>
	/// <param name="f_byBuf">読み込んだバイナリー</param>
	/// <param name="f_unReadSize">読み込むバイト数(バイナリーの配列のサイズが足りない場合は配列の方を大きくします)</param>
	/// <returns>実際に読み込んだバイト数</returns>
	public override unsafe int Read(ref byte[] f_byBuf, int f_unReadSize)
	{
		if(!IsValid())
		{
			f_byBuf = null;
			return 0;
		}

		// Grows the buffer only when it is missing or too small. A larger buffer is kept as is.
		if(f_byBuf == null || f_byBuf.Length < f_unReadSize)
		{
			f_byBuf = new byte[f_unReadSize];
		}
		Int64 read_size = 0;
		fixed(byte* ptr = f_byBuf)
		{
			read_size = DLLFile.Read(ref data_, (IntPtr)ptr, f_unReadSize);
		}
		// The 64-bit native count is narrowed to Int32.
		return (Int32)read_size;
	}

	/// <summary>
	/// ファイルの全てを読み込む
	/// </summary>
	public override unsafe byte[] ReadAll()
	{
		if(!IsValid())
		{
			return null;
		}
		// Reads GetSize() bytes from the start, then seeks back, so the position is unchanged
		// afterwards.
		Int32 pos = Tell();
		Seek(0, true);
		byte[] dest = new byte[GetSize()];
		fixed(byte *ptr = dest)
		{
			DLLFile.Read(ref data_, (IntPtr)ptr, GetSize());
		}
		Seek(pos, true);
		return dest;
	}

	/// <summary>
	/// ファイル読み込み位置を変更する
	/// </summary>
	/// <param name="f_unPos">ポジション</param>
	/// <param name="absolute_move">移動法</param>
	/// <returns>移動後の位置</returns>
	public override System.Int32 Seek(Int32 f_unPos, System.Boolean absolute_move)
	{
		DLLFile.SetSeek(ref data_, f_unPos, absolute_move);
		return Tell();
	}

	/// <summary>
	/// 現在位置取得
	/// </summary>
	/// <returns>位置</returns>
	public override System.Int32 Tell()
	{
		return (Int32)(DLLFile.GetTell(ref data_));
	}

	/// <summary>
	/// ファイルのサイズ取得
	/// </summary>
	/// <returns>ファイルサイズ</returns>
	public override System.Int32 GetSize()
	{
		return (Int32)(DLLFile.GetSize(ref data_));
	}

	public override IntPtr NativePointerToInterfaceFile { get {return data_.object_pointer;} }

	protected override void Dispose(bool is_release_managed_code)
	{
		if(is_disposed_)
		{
			return;
		}
		// Set before CloseFile so a repeated call returns early and never closes the handle twice.
		is_disposed_ = true;

		DLLFile.CloseFile(ref data_);
	}
}
