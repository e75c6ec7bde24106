using System;

/// <summary>
/// Stands for a file that could not be opened; FileOpen returns it instead of null.
/// </summary>
public class FileWfNull : AFileBase {

	public FileWfNull()
	{
	}

	public override bool IsValid()
	{
		return false;
	}

	/// <summary>
	/// 何も読み込まない
	/// </summary>
	/// <returns>実際に読み込んだバイト数(常に0)</returns>
	public override int Read(ref byte[] f_byBuf, int f_unReadSize)
	{
		return 0;
	}

	public override byte[] ReadAll()
	{
		return null;
	}

	public override System.Int32 Seek(Int32 f_unPos, System.Boolean absolute_move)
	{
		return 0;
	}

	public override System.Int32 Tell()
	{
		return 0;
	}

	public override System.Int32 GetSize()
	{
		return 0;
	}

	public override IntPtr NativePointerToInterfaceFile { get {return IntPtr.Zero;} }

	protected override void Dispose(bool is_release_managed_code)
	{
		is_disposed_ = true;
	}
}
