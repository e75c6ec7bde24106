using System.Runtime.InteropServices;

/**
 * @class DelegateHandleSet
 * @brief C/C++とやり取りするデリゲートとハンドルを保持する
 *
 * ガベージコレクターにデータを保持させないための対策用クラス
 */
public class DelegateHandleSet<T> where T: class {
	/// <summary>
	/// C/C++とやり取りするデリゲートのオブジェクト
	/// </summary>
	/// <remarks>このオブジェクトが消されると外部とやり取りできなくなる</remarks>
	public T			delegate_object_;

	/// <summary>
	/// GC対策用のハンドル
	/// </summary>
	public GCHandle		handle_;


	public DelegateHandleSet() {
	}


	/// <summary>
	/// オブジェクトの作成
	/// </summary>
	/// <param name="function">delegate型の関数</param>
	public void Create( T function ) {
		// Free comes first, so a second Create releases the old handle before replacing it.
		Free();
		
		delegate_object_	= function; 
		// A Normal handle keeps the delegate reachable while native code holds it. It does not pin
		// it.
		handle_				= GCHandle.Alloc( delegate_object, GCHandleType.Normal );
	}

	/// <summary>
	/// 解放
	/// </summary>
	public void Free() {
		// 参照を手放すことで、ガーベージコレクタからデータを守る必要がなくなる
		delegate_object_	= null;
		// The check lets Free run on a never-created set, or twice in a row, without throwing.
		if ( handle_.IsAllocated ) {
			handle_.Free();
		}
	}


	//=========================================================================
	// プロパティ

	/// <summary>
	/// delegateオブジェクト
	/// </summary>
	public T delegate_object {
		get { return delegate_object_; }
	}

	/// <summary>
	/// handle
	/// </summary>
	public GCHandle handle {
		get { return handle_; }
	}

}
