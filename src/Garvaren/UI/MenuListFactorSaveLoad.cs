/*
 * Extends a menu list entry for save/load slots. Its extra text is taken from a fixed-position
 * string list: name, date, type, character key, save kind and difficulty. The character key picks
 * a face sprite. The last two entries switch the autosave and hardcore markers by exact string
 * match.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// セーブロード用ファクター管理クラス
    /// </summary>
    public class MenuListFactorSaveLoad : MenuListFactor
    {
        [SerializeField]
        [Header("名前")]
        private GameObject _textName;

        [SerializeField]
        [Header("時間")]
        private GameObject _textDate;

        [SerializeField]
        [Header("タイプ")]
        private GameObject _textType;

        [SerializeField]
        [Header("顔アイコン表示先")]
        private Image _imageCharcter;

        [SerializeField]
        [Header("顔アイコンリソース")]
        private CharcterSprites _charcterSprites;
        
        //オートセーブオブジェクト
        [SerializeField]
        [Header("オートセーブ")]
        private GameObject _objectAutoSave;

        [SerializeField]
        [Header("ハードコア")]
        private GameObject _objectHard;

        //拡張テキストの設定
        //_textName, _textDate
        public override void SetExtensionText(List<string> textList)
        {
            // A null list leaves the slot unchanged. A non-null list must have at least six
            // entries, or the indexing throws.
            if (textList == null)
            {
                return;
            }

            TMP_Text nameText = _textName.GetComponent<MenuText>();
            nameText.SetText(textList[0], true);
            TMP_Text dateText = _textDate.GetComponent<MenuText>();
            dateText.SetText(textList[1], true);
            TMP_Text typeText = _textType.GetComponent<MenuText>();
            typeText.SetText(textList[2], true);
            //キャラクターアイコンの変更を調整する
            if (_charcterSprites != null)
            {

                // The face image is hidden when the sprite resource returns null for the key, so
                // an unknown character shows no icon.
                Sprite icon = _charcterSprites.GetCharacterSprite(textList[3]);
                if (_imageCharcter != null)
                {
                    _imageCharcter.gameObject.SetActive(icon != null);
                    _imageCharcter.sprite = icon;
                }
            }

            // Both comparisons are exact and case-sensitive. Any other string hides the marker.
            _objectAutoSave.SetActive(textList[4] == "AutoSave");
            _objectHard.SetActive(textList[5] == "HARD");
        }
    }
}
