/*
 * A debug menu that shows or hides its first child panel and jumps the game clock to one of four
 * fixed times of day. Each decide handler stores the hour with zero minutes and seconds, then
 * passes the three values to TimeUtils.TimeSpecification.
 */
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.UI;
using UnityEngine;

namespace Pritavex.DebugMenu {
  public class DebugTimeMenu : Singleton<DebugTimeMenu> {

    [SerializeField]
    MenuCursorTarget _defaultCursor = null;

    /// <summary>
    /// Holds the last time chosen; minutes and seconds are always reset to 0.
    /// </summary>
    int _hours;
    int _minutes;
    int _seconds;

    //------------------------------------------------------------
    /// <summary>
    /// 開く
    /// </summary>
    public void Open() {
      // Only the first child is toggled, so the component itself stays active; GetChild(0) throws
      // if there is no child.
      transform.GetChild(0).gameObject.SetActive(true);
      MenuCursor.Instance.ResetCurrent(_defaultCursor);
    }
    //------------------------------------------------------------
    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close() {
      // Hides the same child without touching the cursor.
      transform.GetChild(0).gameObject.SetActive(false);
    }
    //------------------------------------------------------------
    /// <summary>
    /// 0に設定
    /// </summary>
    public void OnDecide_0hours() {
      _hours   = 0;
      _minutes = 0;
      _seconds = 0;

      TimeUtils.TimeSpecification(_hours, _minutes, _seconds);
    }
    //------------------------------------------------------------
    /// <summary>
    /// 6に設定
    /// </summary>
    public void OnDecide_6hours() {
      _hours   = 6;
      _minutes = 0;
      _seconds = 0;

      TimeUtils.TimeSpecification(_hours, _minutes, _seconds);
    }
    //------------------------------------------------------------
    /// <summary>
    /// 12に設定
    /// </summary>
    public void OnDecide_12hours() {
      _hours   = 12;
      _minutes = 0;
      _seconds = 0;

      TimeUtils.TimeSpecification(_hours, _minutes, _seconds);
    }
    //------------------------------------------------------------
    /// <summary>
    /// 18に設定
    /// </summary>
    public void OnDecide_18hours() {
      _hours   = 18;
      _minutes = 0;
      _seconds = 0;

      // With 18, the call receives (18, 0, 0).
      TimeUtils.TimeSpecification(_hours, _minutes, _seconds);
    }
    //------------------------------------------------------------
  }
}
