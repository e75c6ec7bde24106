/*
 * Stands in for Unity mouse and key input so that, in VR mode, clicks and wheel movement can be
 * queued from code. Queue calls set pending flags, and SelfUpdateVR, run once per frame, turns
 * them into per-frame down, up and held states and clears them. Getters read those states in VR
 * mode and otherwise pass through to Input.
 */
using UnityEngine;

public class NInput
{
  /// <summary>
  /// Buttons 0 to 4 are tracked; a higher index throws in the queue methods, and in the getters
  /// when VR mode is on.
  /// </summary>
  static private int m_nMouseButtonNo  = 5;
  static private bool m_bIsModeVR = false;
  // VRモードでのクリックを蓄積。直接変数を更新できるようにする。
  static private bool[] m_bQueueDown    = new bool[m_nMouseButtonNo];
  static private bool[] m_bQueueUp      = new bool[m_nMouseButtonNo];
  // VRモードでのフレーム内で操作されたボタン記録
  static private bool[] m_bDownThisFrame = new bool[m_nMouseButtonNo];
  static private bool[] m_bUpThisFrame   = new bool[m_nMouseButtonNo];
  static private bool[] m_bDragThisFrame = new bool[m_nMouseButtonNo];
  // VRモードでのホイール操作記録
  static private float  m_fQueueWheelDelta = 0;
  static private float  m_fWheelDelta = 0;

  // VRモードの設定をするプロパティ
  public static bool IsModeVR{ set{ m_bIsModeVR = value; } }

  // VRモードでキュー入力するメソッド
  public static void QueueMouseDown(int button){ m_bQueueDown[button] = true; }
  public static void QueueMouseUp(int button){ m_bQueueUp[button] = true; }
  /// <summary>
  /// Overwrites, so only the last delta queued before an update is used.
  /// </summary>
  public static void QueueWheelDelta(float delta) { m_fQueueWheelDelta = delta; }

  // inputの代わりとなるメソッド
  public static bool GetMouseButton(int button)
  {
    if( m_bIsModeVR )
    {
      return m_bDragThisFrame[button];
    }
    else
    {
      return Input.GetMouseButton(button);
    }
  }

  public static bool GetMouseButtonDown(int button)
  {
    if( m_bIsModeVR )
    {
      return m_bDownThisFrame[button];
    }
    else
    {
      return Input.GetMouseButtonDown(button);
    }
  }
  
  public static bool GetMouseButtonUp(int button)
  {
    if( m_bIsModeVR )
    {
      return m_bUpThisFrame[button];
    }
    else
    {
      return Input.GetMouseButtonUp(button);
    }
  }

  public static float GetAxis(string axisName)
  {
    if( m_bIsModeVR && axisName == "Mouse ScrollWheel" ) // ホイール操作をサポート
    {
      // The queued delta lasts one update and adds to the real wheel value.
      return (m_fWheelDelta + Input.GetAxis(axisName));
    }
    else
    {
      return Input.GetAxis(axisName);
    }
  }

  public static bool GetKey(KeyCode key) { return Input.GetKey(key); }

  public static bool GetKeyDown(KeyCode key) { return Input.GetKeyDown(key); }

  public static bool GetKeyUp(KeyCode key) { return Input.GetKeyUp(key); }

  /// <summary>
  /// （毎フレーム最後に）NInput独自のUpdateメソッド
  /// フレーム内で操作されたボタンを記録し、キュー状態のマウスボタン状態を更新する。
  /// </summary>
  public static void SelfUpdateVR()
  {
    m_fWheelDelta = 0f;
    if(m_fQueueWheelDelta != 0){
      m_fWheelDelta = m_fQueueWheelDelta;
      m_fQueueWheelDelta = 0;
    }
    for(int i = 0; i < m_nMouseButtonNo; ++i)
    {
      // Real mouse clicks are queued too, so they still register in VR mode.
      if(Input.GetMouseButtonDown(i)){ m_bQueueDown[i] = true; }
      if(Input.GetMouseButtonUp(i)){ m_bQueueUp[i] = true; }

      m_bDownThisFrame[i] = false;
      m_bUpThisFrame[i] = false;
      if( m_bQueueDown[i] )
      {
        m_bDownThisFrame[i] = true;
        m_bDragThisFrame[i] = true;
        m_bQueueDown[i] = false;
      }
      // Up runs after down, so a click queued down and up in one update leaves both frame flags
      // true but the button not held.
      if( m_bQueueUp[i] )
      {
        m_bUpThisFrame[i] = true;
        m_bDragThisFrame[i] = false;
        m_bQueueUp[i] = false;
      }
    }
  }
}
