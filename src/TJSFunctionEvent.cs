/**
 * @class TJSFunctionEvent
 * @brief TJSからの関数のコールバック
 *
 * static関数、static変数を使用する
 * (static関数でないとコールバックしてもらえない)
 */

using UnityEngine;
using AOT;
using System;
using System.Collections.Generic;

/// <summary>
/// Native callbacks must be static, so this class maps each script's unique id to its TJSScript
/// instance.
/// </summary>
public class TJSFunctionEvent {
	/// <summary>
	/// 登録されたインスタンスの一覧
	/// </summary>
	private static Dictionary<UInt64, TJSScript> instance_list = new Dictionary<UInt64, TJSScript>();


	/**
	 * @brief コンストラクタ
	 */
	public TJSFunctionEvent() {
	}


	/// <summary>
	/// TJS関数のコールバック
	/// このクラスにある静的関数を渡すと、Kirikiriのシナリオスクリプトに実装した関数が呼び出される
	/// </summary>
	/// <param name="param_access_ptr">関数の引数を配列っぽく扱えるようにするポインタ</param>
	/// <param name="result">戻り値を入れるポインタ</param>
	[MonoPInvokeCallback( typeof( DLLTJSScript.FunctionCallBack ) )]
	public static void StaticFunction( IntPtr param_access_ptr, IntPtr result ) {
		TJSParamAccess	param_access	= new TJSParamAccess( param_access_ptr );
		// The id from the native argument block picks which registered TJSScript handles the call.
		UInt64			id				= param_access.GetClassUniqueId();

		// まだ作られていない
		if ( !instance_list.ContainsKey( id ) ) {
			// A call for an id not registered, or already removed, is dropped and result is left
			// unset.
			return;
		}

		TJSScript		tjs_script	= instance_list[ id ];
		tjs_script.CallFunction( param_access, result );
	}

	/**
	 * @brief インスタンスを追加する関数
	 * @param id 追加するid
	 * @param add_inst 追加するインスタンス
	 */
	public static void AddInstance( UInt64 id, TJSScript add_inst ) {
		// Dictionary.Add throws if the id is already registered.
		instance_list.Add( id, add_inst );
	}

	/**
	 * @brief インスタンスを削除する関数
	 * @param id 削除するid
	 */
	public static void RemoveInstance( UInt64 id ) {
		instance_list.Remove( id );
	}

}
