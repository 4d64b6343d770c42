/*
 * Shows a map's name and subtitle through an animated banner. Show can first update the labels
 * from map master data. It then runs a coroutine that waits a few frames, raises the Animator's
 * Show flag, holds for five seconds, lowers the flag and calls back. Lookup failures are
 * swallowed, so a bad id keeps the previous text.
 */
using System;
using System.Collections;
using Pritavex.Core;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Pritavex.UI
{
    public class MapNameController : Singleton<MapNameController>
    {
        [SerializeField]
        Animator _animator;
        [SerializeField]
        TextMeshProUGUI _mapName;
        [SerializeField]
        TextMeshProUGUI _subName;

        //=============================================================
        public static void ForceDisable()
        {
            // Does nothing when no instance exists. Show reactivates the object through ChangeMap
            // only when it is given a map id.
            if (MapNameController.Instance != null)
            {
                MapNameController.Instance.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// UI Font for LowGrade Android Update Text Label
        /// 低性能のAndroidでテキスト更新時にNot Enough Memory IndexOutOfRangeExceptionが発生する問題の対策
        /// </summary>
        /// <param name="label">更新するTextMeshProUGUIコンポーネント</param>
        /// <param name="text">更新する文字列</param>
        static void UpdateLabelText(TextMeshProUGUI label, string text)
        {
            //CHECK: キャッシュをクリアするとキャッシュにないキャラクター参照時に限りNot Enough Memoryが発生する
            //GC.Collect()とタイミングが密接しているが再現できる状態ではない
            label.font.ClearFontAssetData(false);
            label.text = text;
        }

        //==============================================================

        public void ChangeMap(string mapId)
        {
            MapNameController.Instance.gameObject.SetActive(true);
            try
            {
                MmMap.Param data = MasterManager.Instance.Map.Find(mapId);

                // Each label is rewritten only when its text differs, which also avoids clearing
                // the font cache when nothing changed.
                if (data.PublicName != _mapName.text)
                    UpdateLabelText(_mapName, data.PublicName);
                if (data.SubName != _subName.text)
                    UpdateLabelText(_subName, data.SubName);
            }
            catch (IdNotFoundException) { }
            catch (Exception) { }
        }

        public void Show(string mapId, UnityAction completed)
        {
            try
            {
                if (!string.IsNullOrEmpty(mapId))
                {
                    ChangeMap(mapId);
                }

                // If anything in this block throws, the catch still invokes the callback so the
                // caller hears back.
                StartCoroutine(StartAnimation(completed));
            }
            catch (Exception)
            {
                completed?.Invoke();
            }
        }

        IEnumerator StartAnimation(UnityAction completed)
        {
            // 3フレーム待つ
            for (int i = 0; i < 3; ++i) yield return null;

            yield return StartShow(null);

            // This is a real-time wait, so the banner stays up for five seconds even when the time
            // scale is changed or set to zero.
            yield return new WaitForSecondsRealtime(5.0f);

            yield return StartHide();

            completed?.Invoke();
        }

        IEnumerator StartShow(UnityAction completed)
        {
            yield return null;
            _animator.SetBool("Show", true);
            completed?.Invoke();
        }

        IEnumerator StartHide()
        {
            yield return null;
            _animator.SetBool("Show", false);
        }
    }
}
