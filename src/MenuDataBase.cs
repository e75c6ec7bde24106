/*
 * Wraps a native menu database that lives in a DLLMenuDataBase.Data value. The constructor creates
 * it from two EnumData tables, StartAnalysis starts work over the stored file-system pointer, and
 * JobFinished is polled until that work is done. After that, GetDataSize gives the entry count and
 * SetIndex picks an entry. The getters take no index of their own, so which entry they describe
 * depends on the native state that SetIndex set. Native strings are copied into managed strings,
 * and Dispose or the finalizer deletes the native data once.
 */
using System;
using System.Runtime.InteropServices;

public class MenuDataBase : IDisposable {
	private bool		is_disposed_	= false;	
	private IntPtr		file_system_wide_;
	/// <summary>
	/// Passed by ref to every native call, so the native side can update this field in place
	/// between calls.
	/// </summary>
	private DLLMenuDataBase.Data		data_	= new DLLMenuDataBase.Data();

	public MenuDataBase( IntPtr file_system_wide, EnumData mpnData, EnumData partsColorData ) {
		// Kept only so StartAnalysis can hand it on; this class never releases it.
		file_system_wide_ = file_system_wide;
		DLLMenuDataBase.CreateMenuDataBase( ref data_, mpnData, partsColorData );
	}

	public void StartAnalysis() {
		DLLMenuDataBase.StartAnalysis( ref data_, file_system_wide_ );
	}

	public bool JobFinished() {
		return DLLMenuDataBase.JobFinished( ref data_ );
	}

	public int GetDataSize() {
		return DLLMenuDataBase.Size( ref data_ );
	}

	public void SetIndex( int index ) {
		DLLMenuDataBase.SetIndex( ref data_, index );
	}

	public bool IsHeaderCheck() {
		return DLLMenuDataBase.GetHeaderCheck( ref data_ );
	}

	public int GetVersion() {
		return DLLMenuDataBase.GetVersion( ref data_ );
	}

	public UInt64 GetNativeHash() {
		return DLLMenuDataBase.GetNativeHash( ref data_ );
	}

	public string GetMenuFileName() {
		// The file name is looked up through the current entry's native hash. A null native
		// pointer becomes an empty string here, not null.
		UInt64	native_hash = this.GetNativeHash();
		IntPtr	result_ptr	= DLLMenuDataBase.GetFileNameToNativeHash( ref data_, native_hash );
		if ( result_ptr == IntPtr.Zero ) {
			return string.Empty;
		}
		return Marshal.PtrToStringAnsi( result_ptr );
	}

	public string GetParentMenuFileName() {
		UInt64	native_hash = this.GetNativeHash();
		IntPtr	result_ptr	= DLLMenuDataBase.GetParentFileNameToNativeHash( ref data_, native_hash );
		if ( result_ptr == IntPtr.Zero ) {
			return string.Empty;
		}
		return Marshal.PtrToStringAnsi( result_ptr );
	}

	public string GetSrcFileName() {
		// There is no zero-pointer check, so a null native pointer makes this and the similar
		// getters return null.
		return Marshal.PtrToStringAnsi( DLLMenuDataBase.GetSrcFileName( ref data_ ) );
	}

	public string GetItemName() {
		return Marshal.PtrToStringAnsi( DLLMenuDataBase.GetItemName( ref data_ ) );
	}

	public string GetCategoryName() {
		return Marshal.PtrToStringAnsi( DLLMenuDataBase.GetCategoryName( ref data_ ) );
	}

	public string GetInfoText() {
		return Marshal.PtrToStringAnsi( DLLMenuDataBase.GetInfoText( ref data_ ) );
	}

	public string GetMenuName() {
		return Marshal.PtrToStringAnsi( DLLMenuDataBase.GetMenuName( ref data_ ) );
	}

	public string GetItemInfoText() {
		return Marshal.PtrToStringAnsi( DLLMenuDataBase.GetItemInfoText( ref data_ ) );
	}

	public string GetCategoryMpnText() {
		// The text is lowercased with the current culture; unlike the other string getters, a null
		// pointer here throws instead of returning null.
		return Marshal.PtrToStringAnsi( DLLMenuDataBase.GetCategoryMpnText( ref data_ ) ).ToLower();
	}

	public int GetCategoryMpn() {
		return DLLMenuDataBase.GetCategoryMpn( ref data_ );
	}

	public int GetColorSetMpn() {
		return DLLMenuDataBase.GetColorSetMpn( ref data_ );
	}

	public string GetMenuNameInColorSet() {
		// Both a missing and an empty name become null, so callers only need to test for null.
		// This is the opposite of GetMenuFileName, which returns empty.
		string	text = Marshal.PtrToStringAnsi( DLLMenuDataBase.GetMenuNameInColorSet( ref data_ ) );
		if ( string.IsNullOrEmpty( text ) ) {
			text	= null;
		}
		return text;
	}

	public int GetMultiColorId() {
		return DLLMenuDataBase.GetMultiColorId( ref data_ );
	}

	public string GetIconS() {
		return Marshal.PtrToStringAnsi( DLLMenuDataBase.GetIconS( ref data_ ) );
	}

	public string GetSaveItem() {
		return Marshal.PtrToStringAnsi( DLLMenuDataBase.GetSaveItem( ref data_ ) );
	}

	public bool GetBoDelOnly() {
		return DLLMenuDataBase.GetBoDelOnly( ref data_ );
	}

	public float GetPriority() {
		var	text	= Marshal.PtrToStringAnsi( DLLMenuDataBase.GetPriorityText( ref data_ ) );
		// Missing or empty text counts as 0. The text is read with the invariant culture, so "1.5"
		// reads as 1.5 whatever the system's decimal separator is.
		return string.IsNullOrEmpty( text ) ? 0.0f : float.Parse( text, System.Globalization.CultureInfo.InvariantCulture );
	}

	public bool GetIsMan() {
		return DLLMenuDataBase.GetIsMan( ref data_ );
	}

	~MenuDataBase() {
		// ファイナライザが呼ばれるパターンでは、解放してはいけないリソースの解放を行わない様にします。
		this.Dispose( false );
	}

	public void Dispose() {
		this.Dispose( true );
		// ファイナライザを呼ばれないようにする
		GC.SuppressFinalize( this );
	}

	/// <summary>
	/// The flag argument is not read, so native deletion runs the same way from Dispose and from
	/// the finalizer.
	/// </summary>
	protected void Dispose( bool is_release_managed_code ) {
		if ( is_disposed_ ) { return; }

		DLLMenuDataBase.DeleteMenuDataBase( ref data_ );

		// The flag is set after deletion, so a second Dispose call returns early instead of
		// deleting twice.
		is_disposed_	= true;
	}
}
