/*
 * Abstract file interface that subclasses fill in with seeking, reading, size and a native file
 * pointer. Dispose() runs Dispose(true) and suppresses the finalizer, and the finalizer runs
 * Dispose(false), so subclasses release native state in one method.
 */
using System;

/// <summary>
/// ファイルの基本機能
/// </summary>
public abstract class AFileBase : IDisposable
{
	protected bool is_disposed_ = false;
	public abstract bool IsValid();
	public abstract int Seek(int f_unPos, bool absolute_move);
	public abstract int Read(ref byte[] f_byBuf, int f_nReadSize);
	public abstract byte[] ReadAll();
	public abstract int Tell();
	public abstract int GetSize();
	public abstract System.IntPtr NativePointerToInterfaceFile { get; }

	protected abstract void Dispose(bool is_release_managed_code);

	protected AFileBase(){}

	~AFileBase()
	{
		Dispose(false);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
