/**
 * @class KagEvent
 * @brief KAGシナリオからのコールバック
 *
 * static関数、static変数を使用する
 * (static関数でないとコールバックしてもらえない)
 */

using UnityEngine;
using AOT;
using System;
using System.Collections.Generic;

/// <summary>
/// Native callbacks must be static, so this class maps each scenario's unique id to its KagScript
/// instance.
/// </summary>
public class KagEvent {
	/// <summary>
	/// 登録されたインスタンスの一覧
	/// </summary>
	private static Dictionary<UInt64, KagScript> instance_list = new Dictionary<UInt64, KagScript>();


	/**
	 * @brief コンストラクタ
	 */
	public KagEvent() {
	}


	/// <summary>
	/// タグのコールバック
	/// </summary>
	/// <param name="var_ptr">タグの情報を扱うポインタ</param>
	/// <returns>シナリオの実行を止めるならtrue</returns>
	[MonoPInvokeCallback( typeof( DLLKagScript.KagCallBack ) )]
	public static bool StaticEventFunction( IntPtr var_ptr ) {
		// The wrapper is disposed as soon as CallTag returns, so a tag handler can use the tag
		// data only during this call.
		using ( KagTagSupport support = new KagTagSupport( var_ptr ) ) {
			KagScript	kag_script	= Find( support.GetClassUniqueid() );
			// An id with no registered instance, never added or already removed, answers false, so
			// native execution goes on without running any handler.
			if ( kag_script == null ) {
				return false;
			}
			// The tag's key selects the handler, and CallTag's result goes straight back to native
			// code as the flag that stops the scenario.
			return kag_script.CallTag( support.GetTagKey(), support );
		}
	}

	/// <summary>
	/// This callback and the six below it each find the instance from the native scenario pointer
	/// and silently drop the event when no instance is registered.
	/// </summary>
	[MonoPInvokeCallback( typeof( DLLKagScript.OnLabelCallBack ) )]
	public static void StaticOnLabelEventFunction( IntPtr basic_kagscript_ptr, bool label_readed ) {
		KagScript	kag_script	= Find( basic_kagscript_ptr );
		if ( kag_script != null ) {
			kag_script.CallOnLabelEvent( label_readed );
		}
	}

	/// <summary>
	/// The destination buffer and its size are passed on as the raw native pointer and length,
	/// untouched here.
	/// </summary>
	[MonoPInvokeCallback( typeof( DLLKagScript.ReplaceCallBack ) )]
	public static void StaticReplaceEventFunction( IntPtr basic_kagscript_ptr, string filename, IntPtr dest, int dest_size ) {
		KagScript	kag_script	= Find( basic_kagscript_ptr );
		if ( kag_script != null ) {
			kag_script.CallReplaceEvent( filename, dest, dest_size );
		}
	}

	[MonoPInvokeCallback( typeof( DLLKagScript.OnScenarioLoadCallBack ) )]
	public static void StaticOnScenarioLoadFunction( IntPtr basic_kagscript_ptr, string filename, string labelname ) {
		KagScript	kag_script	= Find( basic_kagscript_ptr );
		if ( kag_script != null ) {
			kag_script.OnScenarioLoadEvent( filename, labelname );
		}
	}

	/// <summary>
	/// The call, rcall and rreturn callbacks are declared with OnScenarioLoadCallBack because they
	/// share its pointer, file name and label name signature.
	/// </summary>
	[MonoPInvokeCallback( typeof( DLLKagScript.OnScenarioLoadCallBack ) )]
	public static void StaticOnCallFunction( IntPtr basic_kagscript_ptr, string filename, string labelname ) {
		KagScript	kag_script	= Find( basic_kagscript_ptr );
		if ( kag_script != null ) {
			kag_script.CallOnCallEvent( filename, labelname );
		}
	}

	[MonoPInvokeCallback( typeof( DLLKagScript.OnScenarioLoadCallBack ) )]
	public static void StaticOnRCallFunction( IntPtr basic_kagscript_ptr, string filename, string labelname ) {
		KagScript	kag_script	= Find( basic_kagscript_ptr );
		if ( kag_script != null ) {
			kag_script.CallOnRCallEvent( filename, labelname );
		}
	}

	/// <summary>
	/// Return passes a line number instead of a label name, so it has its own delegate type.
	/// </summary>
	[MonoPInvokeCallback( typeof( DLLKagScript.OnReturnCallBack ) )]
	public static void StaticOnReturnFunction( IntPtr basic_kagscript_ptr, string filename, int line ) {
		KagScript	kag_script	= Find( basic_kagscript_ptr );
		if ( kag_script != null ) {
			kag_script.CallOnReturnEvent( filename, line );
		}
	}

	[MonoPInvokeCallback( typeof( DLLKagScript.OnScenarioLoadCallBack ) )]
	public static void StaticOnRReturnFunction( IntPtr basic_kagscript_ptr, string filename, string labelname ) {
		KagScript	kag_script	= Find( basic_kagscript_ptr );
		if ( kag_script != null ) {
			kag_script.CallOnRReturnEvent( filename, labelname );
		}
	}

	/**
	 * @brief インスタンスを追加する関数
	 * @param id 追加するid
	 * @param add_inst 追加するインスタンス
	 */
	public static void AddInstance( UInt64 id, KagScript add_inst ) {
		// Dictionary.Add throws ArgumentException on an id already present, so an id can be
		// registered again only after RemoveInstance has removed it.
		instance_list.Add( id, add_inst );
	}

	/**
	 * @brief インスタンスを削除する関数
	 * @param id 削除するid
	 */
	public static void RemoveInstance( UInt64 id ) {
		// Removing an id that is not present does nothing; afterwards callbacks carrying that id
		// find null and are ignored.
		instance_list.Remove( id );
	}

	/// <summary>
	/// ネイティブのシナリオのポインタからインスタンスを探す(未登録ならnull)
	/// </summary>
	private static KagScript Find( IntPtr basic_kagscript_ptr ) {
		// The native library turns the scenario pointer into its unique id, so both lookups use
		// the same id table.
		return Find( DLLKagScript.GetUniqueIDFromBasicKagScriptPtr( basic_kagscript_ptr ) );
	}

	private static KagScript Find( UInt64 id ) {
		KagScript	kag_script;
		// On a miss TryGetValue leaves kag_script null, which each caller treats as an
		// unregistered scenario.
		instance_list.TryGetValue( id, out kag_script );
		return kag_script;
	}
}
