using System;

/// <summary>
/// Fileシステムの基底クラス
/// </summary>
/// @ingroup File
public abstract class AFileSystemBase : IDisposable
{
	protected AFileSystemBase()
	{}
	/// <summary>
	/// The finalizer passes false so overrides skip managed members; the flag makes it a no-op
	/// after an explicit Dispose.
	/// </summary>
	~AFileSystemBase()
	{
		if(!is_disposed_)
			Dispose(false);
		is_disposed_ = true;
	}
    /// <summary>
    /// This does not check is_disposed_, so overrides of Dispose(bool) must tolerate repeated calls
    /// and set the flag themselves.
    /// </summary>
    public void Dispose()
    {
		Dispose(true);
        System.GC.SuppressFinalize(this);
    }

	/// <summary>
	/// インスタンスの有効判定
	/// </summary>
	public abstract bool IsValid();
	/// <summary>
	/// アーカイブファイルオープン処理
	/// </summary>
	public abstract AFileBase FileOpen(string f_strFileName); 

	/// <summary>
	/// 自動パス設定でフォルダー内の構成をすべてファイルパスに追加する。
	/// </summary>
	public abstract void AddAutoPathForAllFolder();
	/// <summary>
	/// ファイルリスト形成取得(トップフォルダのみ,全フォルダ,ファイルのみ)
	/// ただし、フォルダーの区切りは/を推奨
	/// </summary>
	public abstract string[]	GetList(string f_str_path, ListType type);
	/// <summary>
	/// 登録されている拡張子のファイルリストを取得する
	/// </summary>
	/// <param name="extension">拡張子(例... .png)</param>
	public abstract string[]	GetFileListAtExtension(string extension);

	/// <summary>
	/// ファイルの存在判定
	/// </summary>
	public abstract bool IsExistentFile(string f_strFileName);

	/// <summary>
	/// ファイルシステムクラスへのポインタ
	/// </summary>
	public abstract IntPtr NativePointerToInterfaceFileSystem { get;}
	/// <summary>
	/// KagScript.SetFileSystem hands this wide variant, not the one above, to the script engine.
	/// </summary>
	public abstract IntPtr NativePointerToInterfaceFileSystemWide { get;}

	/// <summary>
	/// 破棄
	/// </summary>
	/// <param name="is_release_managed_code">マネージコードも解放するか</param>
	protected abstract void Dispose(bool is_release_managed_code);

	/// <summary>
	/// ロード方法
	/// </summary>
	public enum    ListType
    {
        /// <summary>
        /// 指定フォルダのみ。
        /// </summary>
        TopFolder,
        /// <summary>
        /// 指定フォルダ以下すべて
        /// </summary>
        AllFolder,
        /// <summary>
        /// 指定フォルダトップフォルダのファイルのみ
        /// </summary>
        TopFile,
        /// <summary>
        /// すべてのファイル
        /// </summary>
        AllFile,
    };  // ファイル取得方法

	/// <summary>
	/// 廃棄判定
	/// </summary>
	protected bool is_disposed_ = false;
}
