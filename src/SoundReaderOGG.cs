/**
 * @file
 * @brief OGGオーディオファイルを読み込む
 * @note
 *  ・そのままサンプル列として再生できる
 *  ・プレーヤーから直接使用する場合、SoundSystemとの連携、再生と読み込みの同期に注意する
 */


using UnityEngine;


////////////////////////////////////////////////////////////////////////////////
// OGGファイルを読み込むためのクラス
////////////////////////////////////////////////////////////////////////////////
/**
 * @class SoundReaderOGG
 * @brief OGGファイルを読み込むクラス
 */
public class SoundReaderOGG : System.IDisposable {
	/// <summary>データが解放済みならtrue</summary>
	private bool	is_disposed_		= false;
	/// <summary>コピー元オーディオデータのチャンネル数</summary>
	private int		channels_			= 0;
	/// <summary>コピー元オーディオデータのサンプリングレート</summary>
	private int		sample_rate_		= 0;
	/// <summary>コピー元オーディオデータのサンプル精度(8 or 16 のみ)</summary>
	private int		sample_bit_			= 0;
	/// <summary>コピー元オーディオデータのサンプル総数(=DestChannels * DestSampleRate * DestDuration)</summary>
	private uint	total_sample_length_= 0;
	/// <summary>オーディオ読み込みのデータ</summary>
	private DLLSoundReaderOGG.Data	data_	= new DLLSoundReaderOGG.Data();


	/**
	 * @brief コンストラクタ
	 * @param	file_system		ファイルシステム
	 */
	public SoundReaderOGG( AFileSystemBase file_system ) {
		DLLSoundReaderOGG.CreateSoundReaderOGG( file_system.NativePointerToInterfaceFileSystemWide, ref data_ );
	}

	/**
	 * @brief ファイナライザ
	 */
	~SoundReaderOGG() {
		// ファイナライザが呼ばれるパターンでは、解放してはいけないリソースの解放を行わない様にします。
		this.Dispose( false );
	}


	/**
	 * @brief ファイルをオープンする関数
	 * @param	file_name	_Inormalサウンドファイルのファイル名
	 */
	public void OpenFile( string file_name ) {
		// ファイルオープン
		DLLSoundReaderOGG.OpenFile( ref data_, file_name );
	
		// ファイルヘッダから情報の取得
		channels_			= DLLSoundReaderOGG.GetChannels( ref data_ );
		sample_rate_		= DLLSoundReaderOGG.GetSampleRate( ref data_ );
		sample_bit_			= DLLSoundReaderOGG.GetSampleBit( ref data_ );
		// Header values are cached in fields so the properties need no native call. They are
		// refreshed only by OpenFile and keep their values after CloseFile.
		total_sample_length_= DLLSoundReaderOGG.GetTotalSampleLengs( ref data_ );

		// 8 bit データならエラー
		if ( sample_bit_ != 16 ) {
			// Any depth other than 16 is logged, not only 8. Nothing is aborted: the file stays
			// open and Read still runs.
			Debug.LogError( "sound error.\n sample bit 8!!" );
		}
	}

	/**
	 * @brief ファイルをクローズする関数
	 */
	public void CloseFile() {
		DLLSoundReaderOGG.CloseFile( ref data_ );
	}

	/**
	 * @brief バッファ分のwavデータを読み込む
	 * @param	dest		読み込みに使うバッファ
	 */
	unsafe public void Read( float [] dest ) {
		// An empty buffer, a disposed reader or a closed file returns early and leaves dest
		// untouched. The disposed check comes before IsOpenFile, so the native data is not queried
		// after deletion.
		if ( dest.Length <= 0	||
			 is_disposed_		||
			 !IsOpenFile() )
		{	return; }

		// fixed pins the array so the garbage collector cannot move it while native code writes
		// into it. The length passed is a count of floats, not bytes.
		fixed ( float* dest_floats = dest ) {
			DLLSoundReaderOGG.ReadUnity( ref data_, (System.IntPtr)dest_floats, (uint)dest.Length );
		}
	}

	/**
	 * @brief ファイルが開かれているかどうか
	 */
	public bool IsOpenFile() {
		return DLLSoundReaderOGG.IsOpenFile( ref data_ );
	}
	
	/**
	 * @brief サンプル位置のセット
	 * @param	new_position	セットする新しいサンプル位置
	 */
	public void Seek( int new_position ) {
		// Same guard order as Read. The position is cast to uint, so a negative value wraps
		// around; for example, -1 becomes 4294967295.
		if ( is_disposed_ || !IsOpenFile() ) return;

		// 指定したサンプル位置から読み込めるようにする
		DLLSoundReaderOGG.SeekSample( ref data_, (uint)new_position, 1 );
	}

	/**
	 * @brief データの破棄
	 */
	public void Dispose() {
		this.Dispose ( true );
		// ファイナライザを呼ばれないようにする
		System.GC.SuppressFinalize	( this );
	}

	/// <summary>
	/// is_release_managed_code is not read; the native reader is deleted on both the Dispose and
	/// the finalizer path.
	/// </summary>
	protected void Dispose( bool is_release_managed_code ) {
		if ( is_disposed_ )	{ return; }

		// クラスを削除する
		DLLSoundReaderOGG.DeleteSoundReaderOGG( ref data_ );

		// The flag is set after deletion, so repeated Dispose calls delete only once.
		is_disposed_	= true;
	}

	/// <summary>本来のデータのチャンネル数</summary>
	public int		channels				{ get { return channels_; } }

	/// <summary>本来のデータのサンプリングレート</summary>
	public int		sample_rate				{ get { return sample_rate_; } }

	/// <summary>本来のデータのビット数</summary>
	public int		sample_bit				{ get { return sample_bit_; } }

	/// <summary>本来のデータのサンプル数</summary>
	public uint		sample_length			{ get { return total_sample_length_; } }

}
