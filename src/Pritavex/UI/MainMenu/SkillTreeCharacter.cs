/*
 * Fills a skill-tree header panel for one character: name, level, point count, a face sprite from
 * an atlas and a job icon. Initialize sets everything at once. SetLevel and SetPoint let callers
 * refresh just the level or point text afterwards without rebuilding the images.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.U2D;
using UnityEngine.UI;

using Pritavex.Character;
using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
    public class SkillTreeCharacter : MonoBehaviour
    {
        #region インスペクターアサインフィールド

        // キャラクターの顔スプライトのアトラス
        [SerializeField, Header("キャラクターの顔スプライトのアトラス")]
        private SpriteAtlas _charaFaceAtlas;

        // キャラクターのジョブアイコン素材
        [SerializeField, Header("キャラクターのジョブアイコン素材")]
        private Sprite[] _charaIcon;

        // 顔表示
        [SerializeField, Header("顔表示")]
        private Image _charaImage = null;

        // アイコン表示
        [SerializeField, Header("アイコン表示")]
        private Image _iconImage = null;

        // キャラ名文字列
        [SerializeField, Header("キャラ名文字列")]
        private TextMeshProUGUI _nameText = null;

        // ポイントタグ
        [SerializeField, Header("ポイントタグ")]
        private TextMeshProUGUI _skillPointTag = null;

        // ポイント文字列
        [SerializeField, Header("ポイント文字列")]
        private TextMeshProUGUI _skillPointText = null;

        // レベル文字列
        [SerializeField, Header("レベル文字列")]
        private TextMeshProUGUI _levelText = null;

        #endregion

        #region パブリック関数

        /// <summary>
        /// The nephTech flag only changes the label next to the point value; the value itself is
        /// written the same way either way.
        /// </summary>
        public void Initialize(HumanEntity humanEntity, int point, bool nephTech = false)
        {
            _nameText.text = humanEntity.PublicName;
            SetLevel(humanEntity.Level);
            SetPoint(point);

            if (nephTech)
                _skillPointTag.text = "N-POINTS";
            else
                _skillPointTag.text = "POINTS";

            // キャラ画像
            Dictionary<string,Sprite> charaIconDictionary = new ()
            {
                {"PC000",_charaIcon[0]},
                {"PC001",_charaIcon[1]},
                {"PC002",_charaIcon[2]},
                {"PC003",_charaIcon[3]},
                {"PC004",_charaIcon[4]},
                {"PC005",_charaIcon[5]},
                {"PC006",_charaIcon[6]},
                {"DC001",_charaIcon[7]},
                {"PC009",_charaIcon[8]}
            };

            // Looks up the character model for this PcId in master data and turns its ImageMenuTop
            // value into the sprite name used to fetch the face from the atlas.
            string imageMenuTopString = UiUtils.GetCharactorSpriteName(MasterManager.Instance.CharaModels.Find(humanEntity.PcId).ImageMenuTop, false);
            // two dogsのスキル画面のみimageMenuTop名と画像名が異なるため仮名を使用
            if (imageMenuTopString == "dog_status")
            {
                // One returned sprite name is replaced by a different atlas entry, because this
                // screen uses its own image for that character; every other name is used as
                // returned.
                imageMenuTopString = "dog_status_skill";
            }
            _charaImage.sprite = _charaFaceAtlas.GetSprite(imageMenuTopString);
            // The icon lookup throws KeyNotFoundException for a PcId outside the nine mapped keys.
            // The dictionary built above reads _charaIcon[0] through [8] on every call, so the
            // inspector array needs at least nine sprites.
            _iconImage.sprite = charaIconDictionary[humanEntity.PcId];
        }

        public void SetLevel(int level)
        {
            // Writes the number as plain text; Initialize calls it, and it can also be called
            // alone after a level change.
            _levelText.text = level.ToString();
        }

        public void SetPoint(int point)
        {
            _skillPointText.text = point.ToString();
        }

        #endregion
    }
}
