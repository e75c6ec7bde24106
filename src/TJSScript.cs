/**
 * @file
 * @brief  Kirikiriの実行環境を利用できるようにする
 * @note
 * ・TVPExecKAGArgsを呼ぶだけでは、シナリオ内のコールバック関数を利用できないので、
 *   IWinManagerを参考に、 XP3AccessorとKAGInterpreter類似の機能を持つクラスを作成しました。
 */


using UnityEngine;
using AOT;
using System;
using System.Collections.Generic;


////////////////////////////////////////////////////////////////////////////////
// 変数をやり取りするためのクラス群
////////////////////////////////////////////////////////////////////////////////
/**
 * @class TJSVariantRef
 * @brief TJS変数
 * @note ・中身のvoidなTJS変数の生成はできない
 *       ・参照カウントで管理
 */
public class TJSVariantRef {
	/// <summary>
	/// TJS変数の型
	/// </summary>
	public enum Type {
		/// <summary>
		/// The type property casts the native code straight to this enum, so these numbers must
		/// stay as they are.
		/// </summary>
		tvtVoid    = 0, //void
		tvtObject  = 1, //オブジェクト
		tvtString  = 2, //文字列
		tvtOctet   = 3, //octet バイト列
		tvtInteger = 4, //整数
		tvtReal    = 5, //実数
	};


	//=========================================================================
	// 変数
	protected DLLTJSVariant.Data	data_	= new DLLTJSVariant.Data();
	
	public TJSVariantRef( IntPtr tjs_variant_ptr ) {
		// This class never deletes the native variant, so the pointer must stay valid as long as
		// this wrapper is used.
		DLLTJSVariant.Reference( ref data_, tjs_variant_ptr );
	}

	protected TJSVariantRef() {
	}


	//=========================================================================
	// 関数

	/// <summary>
	/// バリアント値初期化関数
	/// </summary>
	public virtual void Clear() {
		DLLTJSVariant.Clear( ref data_ );
	}

	/// <summary>
	/// int型で値を取得する
	/// </summary>
	/// <returns>値</returns>
	public virtual int AsInteger() {
		return DLLTJSVariant.AsInteger( ref data_ );
	}

	/// <summary>
	/// bool型で値を取得する
	/// </summary>
	/// <returns>値</returns>
	public virtual bool AsBool() {
		// Any nonzero integer reads as true, for example 2 or -1.
		return AsInteger() != 0;
	}

	/// <summary>
	/// float型で値を取得する
	/// </summary>
	/// <returns>値</returns>
	public virtual float AsReal() {
		return DLLTJSVariant.AsReal( ref data_ );
	}


	/// <summary>
	/// string型で値を取得する
	/// </summary>
	/// <returns>値</returns>
	public virtual string AsString() {
		DllBase.NativeWriteStringFunction	function;
		// The native side writes into the buffer and size that GetNativeStringToUtf8 supplies to
		// this writer.
		function	= (IntPtr p, int buff_size) => {
			DLLTJSVariant.AsString( ref data_, p, buff_size );
		};

		return DllBase.GetNativeStringToUtf8( function );
	}

	/// <summary>
	/// int型で値を設定する
	/// </summary>
	/// <param name="nums">値</param>
	public virtual void SetInteger( int nums ) {
		DLLTJSVariant.SetInteger( ref data_, nums );
	}

	/// <summary>
	/// bool型で値を設定する
	/// </summary>
	/// <param name="value">値</param>
	public virtual void SetBool( bool value ) {
		// Booleans are stored as the integers 1 and 0, which AsBool reads back.
		if ( value ) {
			DLLTJSVariant.SetInteger( ref data_, 1 );
		} else {
			DLLTJSVariant.SetInteger( ref data_, 0 );
		}
	}

	/// <summary>
	/// float型で値を設定する
	/// </summary>
	/// <param name="nums">値</param>
	public virtual void SetReal( float nums ) {
		DLLTJSVariant.SetReal( ref data_, nums );
	}

	/// <summary>
	/// string型で値を設定する
	/// </summary>
	/// <param name="str">値</param>
	public virtual void SetString( string str ) {
		DLLTJSVariant.SetString( ref data_, str );
	}


	//=========================================================================
	// プロパティ

	/// <summary>
	/// 型を取得する関数
	/// </summary>
	/// <returns>型</returns>
	public virtual Type type {
		get { return (Type)DLLTJSVariant.GetType( ref data_ ); }
	}

	/**
	 * @brief データの取得
	 */
	public DLLTJSVariant.Data object_data {
		get { return data_; }
	}

};




/**
 * @class TJSVariant
 * @brief TJS変数
 * @note ・中身のvoidなTJS変数の生成はできない
 *       ・参照カウント無し
 */
public class TJSVariant : TJSVariantRef, IDisposable {
	/// <summary>
	/// 削除済みか
	/// </summary>
	private	bool		is_disposed_	= false;


	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TJSVariant() {
		// Unlike TJSVariantRef, this creates its own native variant and deletes it on Dispose or
		// finalization.
		DLLTJSVariant.Create( ref data_ );
	}

	/// <summary>
	/// ファイナライザ
	/// </summary>
	~TJSVariant() {
		// ファイナライザが呼ばれるパターンでは、解放してはいけないリソースの解放を行わない様にします。
		this.Dispose( false );
	}

	/// <summary>
	/// データの破棄
	/// </summary>
	public void Dispose() {
		this.Dispose( true );
		// ファイナライザを呼ばれないようにする
		GC.SuppressFinalize( this );
	}

	/// <summary>
	/// データの破棄の実体
	/// </summary>
	protected void	Dispose( bool is_release_managed_code ) {
		if ( is_disposed_ )	{ return; }

		DLLTJSVariant.Delete( ref data_ );

		is_disposed_	= true;
	}
};


////////////////////////////////////////////////////////////////////////////////
// コンテナクラス
////////////////////////////////////////////////////////////////////////////////
/**
 * @class TJSParamAccess
 * @brief TJS引数
 * @note 配列っぽくアクセスするためのクラス
 */
public class TJSParamAccess {
	/// <summary>
	///  ParamAccessのポインタ
	/// </summary>
	private IntPtr		param_access_ptr_;


	/**
	 * @brief コンストラクタ
	 */
	public TJSParamAccess( IntPtr param_access_ptr ) {
		param_access_ptr_	= param_access_ptr;
	}

	/**
	 * @brief 指定した要素にアクセスする関数(中身がなく、パラメータが足りなければ、voidにする)
	 * @param num 要素
	 * @return 値
	 */
	public TJSVariantRef At( int num ) {
		// Valid indices run from 0 to Size()-1. With 3 arguments, At(3) throws.
		if ( num < 0 || Size() <= num ) {
			throw (new ArgumentOutOfRangeException( "num", num, "要素へのアクセスが不正です" ));
		}

		IntPtr		value_ptr	= DLLTJSParamAccess.At( param_access_ptr_, num );
		return new TJSVariantRef( value_ptr );
	}

	/**
	 * @brief 要素数
	 * @return 要素
	 * @note Voidでない要素の数を返す(are_exceed_paramsを使うと、voidを含む引数の数が返る)
	 */
	public int Size() {
		return DLLTJSParamAccess.Size( param_access_ptr_ );
	}


	/**
	 * @brief クラスの一意なIDの獲得
	 * @return 代入した値
	 */
	public UInt64 GetClassUniqueId() {
		return DLLTJSParamAccess.GetClassUniqueId( param_access_ptr_ );
	}
	
	/**
	 * @brief 関数名のキーの獲得
	 * @return 代入した値
	 */
	public UInt64 GetFunctionNameKey() {
		return DLLTJSParamAccess.GetNameKey( param_access_ptr_ );
	}
};



////////////////////////////////////////////////////////////////////////////////
// TJSクラス
////////////////////////////////////////////////////////////////////////////////
/**
 * @class TJSScript
 * @brief TJS用変数
 */
public class TJSScript : IDisposable {
	////////////////////////////////////
	// 変数

	/// <summary>インスタンス/// </summary>
	private static TJSScript				instance_;

	private bool							is_disposed_		= false;
	private DLLTJSScript.Data				data_				= new DLLTJSScript.Data();

	/// <summary> TJS関数とコールバック用のデリゲートを登録するクラス /// </summary>
	private DelegateHandleSet< DLLTJSScript.FunctionCallBack >				static_tjs_function_call_back_	= new DelegateHandleSet<DLLTJSScript.FunctionCallBack>();
	
	/// <summary> ユーザー開発のコールバック / name_key /// </summary>
	private Dictionary< UInt64, FunctionCallBackData >						function_callback_list_			= new Dictionary<UInt64, FunctionCallBackData>();

	//=========================================================================
	// 変数

	/// <summary> デバッグログ </summary>
	static List<string>		debug_log_			= new List<string>();


	//=========================================================================
	// サブクラス

	/// <summary>
	/// 関数のデリゲートを登録するクラス
	/// </summary>
	private class FunctionCallBackData {
		// 外部デリゲート
		public FunctionCallBack						delegate_object;
		
		// 外部関数の名前キー
		public UInt64								function_name_key;
	}


	//=========================================================================
	// 定義

	/**
	 * @brief Privateコンストラクタ
	 * シングルトンなのでインスタンスはHoge.Instanceで得る
	 */
	private TJSScript( IntPtr interfaceFileSystemWideClassPointer ) {
		// TJSクラスを初期化する
		DLLTJSScript.CreateTjsScriptClass( interfaceFileSystemWideClassPointer, ref data_ );

		// コンソルのコールバックを設定する
		DLLTJSScript.CreateTjsConsoleClass( ref data_, OnNativeConsolLog );

		// GetUniqueID reads data_, so registration must follow CreateTjsScriptClass. The shared
		// callback delegate must be created before any AddFunction, including "dm", because
		// AddFunction hands it to native code.
		TJSFunctionEvent.AddInstance( GetUniqueID(), this );

		// TJS関数とのやり取りするデリゲートを保持しておく
		static_tjs_function_call_back_.Create( TJSFunctionEvent .StaticFunction );

		{
			// 組み込み関数を登録する
			AddFunction( "dm", TJSFuncdm );
		}
	}
	
	/// <summary>
	/// インスタンスを取得する関数
	/// </summary>
	/// <returns>インスタンス</returns>
	public static TJSScript Instance {
		get { return instance_; }
	}
	
	/// <summary>
	/// インスタンスを作る
	/// </summary>
	/// <returns>インスタンス</returns>
	public static TJSScript Create( AFileSystemBase file_system ) {
		// Only the first Create builds the instance. Later calls return it and ignore file_system.
		if ( instance_ == null ) {
			instance_ = new TJSScript( file_system.NativePointerToInterfaceFileSystemWide );
		}

		return instance_;
	}

	/**
	 * @brief インスタンスの破棄
	 */
	public static void Release() {
		// instance_ is dereferenced, so Release needs a prior Create.
		instance_.Dispose();
		instance_	= null;
	}

	/**
	 * @brief ファイナライザ
	 */
	~TJSScript() {
		// ファイナライザが呼ばれるパターンでは、解放してはいけないリソースの解放を行わない様にします。
		this.Dispose( false );
	}

	/**
	 * @brief コンソルのコールバック関数
	 * @param utf8_native_string	Utf8のStringのポインタ
	 *
	 * コンソルグリッドへの表示を要求してくるので、ここで受け取って表示などする
	 */
	[MonoPInvokeCallback( typeof( DLLTJSScript.FunctionCallBackConsolLog ) ) ]
	static private void OnNativeConsolLog( IntPtr utf8_native_string ) {
		string str_value = DllBase.NativeUtf8ToString( utf8_native_string );

		// 例外が発生したらエラー
		if ( 0 <= str_value.IndexOf( "例外" ) ) {
			Debug.LogError( str_value );
		}
	}

	/**
	 * @brief TJS用関数の登録
	 * @param function_name		TJSで使う関数名
	 * @param call_back			コールバック用変数
	 */
	public void AddFunction( string function_name, FunctionCallBack call_back ) {
		// デリゲート保持
		FunctionCallBackData	set	= new FunctionCallBackData();
		// The wrapping delegate is stored in the dictionary, so the caller's callback stays
		// reachable.
		set.delegate_object		= new FunctionCallBack( call_back.Invoke );
		// Every function registers the same static entry point. The returned name key tells them
		// apart in CallFunction, and a key already present makes Add throw.
		set.function_name_key	= DLLTJSScript.AddMemberFunction( ref data_, function_name, static_tjs_function_call_back_.delegate_object );
		function_callback_list_.Add( set.function_name_key, set );
	}

	/**
	 * @brief スクリプト実行
	 * @param exec_str スクリプトの文字列
	 * @param result スクリプトの戻り値
	 */
	public void ExecScript( string exec_str, ref TJSVariant result ) {
		// result must not be null, because its native pointer receives the return value.
		DLLTJSScript.ExecScript( ref data_, exec_str, result.object_data.object_ptr );
	}

	/**
	 * @brief スクリプト実行
	 * @param exec_str スクリプトの文字列
	 * @param result スクリプトの戻り値
	 */
	public void ExecScript( string exec_str ) {
		DLLTJSScript.ExecScript( ref data_, exec_str, IntPtr.Zero );
	}


	/**
	 * @brief スクリプト実行
	 * @param exec_str スクリプトの文字列
	 * @param result スクリプトの戻り値
	 */
	public void ExecScript( AFileBase file, ref TJSVariant result ) {
		DLLTJSScript.ExecScriptFile( ref data_, file.NativePointerToInterfaceFile, result.object_data.object_ptr );
	}

	/**
	 * @brief スクリプト実行
	 * @param exec_str スクリプトの文字列
	 * @param result スクリプトの戻り値
	 */
	public void ExecScript( AFileBase file ) {
		DLLTJSScript.ExecScriptFile( ref data_, file.NativePointerToInterfaceFile, IntPtr.Zero );
	}
	
	/**
	 * @brief スクリプト実行
	 * @param exec_str スクリプトの文字列
	 * @param result スクリプトの戻り値
	 */
	public void EvalScript( string eval_str, TJSVariant result ) {
		if ( eval_str == null ) {
			// A null script is sent as an empty string.
			eval_str	= string.Empty;
		}
		DLLTJSScript.EvalScript( ref data_, eval_str, result.object_data.object_ptr );
	}

	/**
	 * @brief スクリプト実行
	 * @param exec_str スクリプトの文字列
	 * @param result スクリプトの戻り値
	 */
	public void EvalScript( string eval_str ) {
		if ( eval_str == null ) {
			// A null script is sent as an empty string.
			eval_str	= string.Empty;
		}
		DLLTJSScript.EvalScript( ref data_, eval_str, IntPtr.Zero );
	}


	/**
	 * @brief スクリプト実行
	 * @param exec_str スクリプトの文字列
	 * @param result スクリプトの戻り値
	 */
	public void EvalScript( AFileBase file, TJSVariant result ) {
		DLLTJSScript.ExecScriptFile( ref data_, file.NativePointerToInterfaceFile, result.object_data.object_ptr );
	}

	/**
	 * @brief スクリプト実行
	 * @param exec_str スクリプトの文字列
	 * @param result スクリプトの戻り値
	 */
	public void EvalScript( AFileBase file ) {
		DLLTJSScript.ExecScriptFile( ref data_, file.NativePointerToInterfaceFile, IntPtr.Zero );
	}

	/**
	 * @brief クラスの一意なIDの獲得
	 * @return 代入した値
	 */
	public UInt64 GetUniqueID() {
		return DLLTJSScript.GetUniqueID( ref data_ );
	}
	
	
	/**
	 * @brief 関数をコールする関数
	 * @param param_access 引数の情報が入った構造体
	 * @param result_ptr 戻り値を入れたいときはこれに値を入れる("Result.SetN("); "で使用できる)
	 * @note
	 * Kirikiriから呼ぶことなどできないので呼び出されはしない
	 * Kirikiriから呼ばれる時は、このクラスのpublicな静的デリゲート変数を呼ばれた時になる。
	 */
	public void CallFunction( TJSParamAccess param_access, IntPtr result_ptr ) {
		// クラスに登録した関数を登録した順にコールバクする
		UInt64		function_name_key		= param_access.GetFunctionNameKey();
		// An unknown key is only logged. The dictionary lookup below then throws
		// KeyNotFoundException.
		if ( !function_callback_list_.ContainsKey( function_name_key ) ) {
			Debug.LogError( "関数名キーから関数を特定できませんでした\n function_name_key:" + function_name_key );
		}

		// 引数
		int				param_num		= param_access.Size();
		// All arguments are wrapped before the callback runs, one wrapper per index from 0 to
		// Size()-1.
		TJSVariantRef[]	params_			= new TJSVariantRef[ param_num ];
		for (int i = 0; i < param_num; i++ ) {
			params_[ i ]	= param_access.At( i );
		}
	
		// 戻り値
		TJSVariantRef	result			= null;
		// result stays null when the caller passes no return slot, so callbacks must check it
		// before setting a value.
		if ( result_ptr != IntPtr.Zero ) {
			result			= new TJSVariantRef( result_ptr );
		}

		// 呼び出し
		FunctionCallBackData	func_data	= function_callback_list_[ function_name_key ];
		func_data.delegate_object( params_, result );
	}


	/**
	 * @brief データの破棄
	 */
	public void Dispose() {
		this.Dispose( true );
		// ファイナライザを呼ばれないようにする
		GC.SuppressFinalize( this );
	}

	/**
	 * @brief データの破棄の実体
	 */
	protected void	Dispose( bool is_release_managed_code ) {
		// The native class is deleted last, because the id removal above still calls GetUniqueID,
		// which reads data_.
		if ( is_disposed_ )	{ return; }

		// イベントの削除経路検索の拡張クラスのインスタンスを削除する
		TJSFunctionEvent.RemoveInstance( GetUniqueID() );

		// コールバック関数を解放する
		static_tjs_function_call_back_.Free();

		// クラスを削除する
		DLLTJSScript.DeleteTjsScriptClass( ref data_ );

		is_disposed_	= true;
	}


	//=========================================================================
	// 組み込み関数

	/**
	 * @brief デバッグログ表示関数
	 */
	protected void TJSFuncdm( TJSVariantRef[] param, TJSVariantRef result ) {
		// Void arguments are skipped and every other argument is logged as a string. result is
		// never set.
		if ( 1 <= param.Length ) {
			foreach ( var value in param ) {
				if ( value.type != TJSVariantRef.Type.tvtVoid ) {
					Debug.Log( value.AsString() );
				}
			}
		}
	}



	//=========================================================================
	// プロパティ

	/**
	 * @brief データの取得
	 */
	public DLLTJSScript.Data object_data {
		get { return data_; }
	}

	
	//=========================================================================
	// デリゲート

	/// <summary>
	/// TJS関数を定義するためのデリゲート
	/// TJSで使用する組み込み関数はこのデリゲートに合わせて作る
	/// </summary>
	/// <param name="param">TJSの引数</param>
	/// <param name="result">TJSの戻り値</param>
	public delegate void FunctionCallBack( TJSVariantRef[] param, TJSVariantRef result );


}
