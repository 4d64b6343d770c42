/*
 * Shows floating text above a battle unit for each hit result. Attach puts the component on the
 * unit's "__HIT" locator, records the popup locator and fills the shared static color tables from
 * ConstList. BeAttackedListener then turns one DamageStatement into a series of popups in stages:
 * the number, miss or instant-death text, an item-process line, buff or act-special lines and a
 * broken-part line. A popup made in an earlier stage serves as parent for later ones, and
 * TextPopup links each child to it. The static helpers find the spawner under a brain and show
 * one-off text at its popup locator.
 */
using UnityEngine;
using Pritavex.Character;
using Pritavex.Master;
using Pritavex.Library;
using Pritavex.Item;

namespace Pritavex.Battle
{
    /// <summary>
    /// バトル計算結果をポップアップ表示する
    /// </summary>
    public class DamagePopupSpawner : MonoBehaviour
    {
        /// <summary>
        /// Name of the locator under the unit that both receives this component in Attach and
        /// serves as its hit locator.
        /// </summary>
        private const string DAMAGE_POPUP_LOCATOR_NAME = "__HIT";

        /// <summary>
        /// Attach fills the rows in the order of the ATTRIBUTE_*_COLOR entries it reads, from
        /// physical to instant-death. Column 0 is the top gradient color and column 1 the bottom.
        /// BeAttackedListener picks a row by the integer value of statement.attribute.
        /// </summary>
        private static Color[,] NORMAL_COLOR = new Color[7, 2];
        /// <summary>
        /// These are top/bottom pairs like the NORMAL_COLOR rows. Being static, they hold default
        /// Color values until the first Attach call, and each later Attach overwrites them for
        /// every spawner.
        /// </summary>
        private static Color[] CURE_COLOR = new Color[2];
        private static Color[] CRITICAL_COLOR = new Color[2];
        private static Color[] MISS_COLOR = new Color[2];
        private static Color[] INSTANTDEATH_COLOR = new Color[2];

        /// <summary>
        /// BrokenDamagedConditionPopup indexes this table by the condition value minus one. This
        /// message-id table and the color-id table below must keep the same length and order.
        /// </summary>
        private static string[] brokenDamagedConditionTextId = new string[] {
            "buff_010_10_0190",
            "buff_010_10_0200",
            "buff_010_10_0210",
        };

        private static string[] brokenDamagedConditionColorId = new string[] {
            "BUFFCOLOR_010_10_0190",
            "BUFFCOLOR_010_10_0200",
            "BUFFCOLOR_010_10_0210",
        };

        private Transform _hitLocator;          ///< ダメージ属性エフェクトをくっつけるロケータ
        private Transform _damagePopupLocator;  ///< ポップアップの発生位置に使うヒューマノイドロケータ
        private BattleBrainBase _target;        ///< ワーキング用のターゲット

        /// <summary>
        /// Creates the spawner for one battle unit and refreshes the static color tables. Each call
        /// rereads the same ConstList entries, so the tables always hold the values from the most
        /// recent call.
        /// </summary>
        public static DamagePopupSpawner Attach(BattleBrainBase target)
        {
            Transform locator = LocatorFinder.Find(target.gameObject, DAMAGE_POPUP_LOCATOR_NAME, false, 0);

            // The component goes on the locator object rather than the unit root, which is why the
            // static helpers look it up with GetComponentInChildren.
            var spawner = locator.gameObject.AddComponent<DamagePopupSpawner>();
            spawner._target = target;

            spawner._hitLocator = locator;
            // The popup origin comes from a separate "__DAMAGE_POPUP" locator, while the component
            // itself sits on the "__HIT" locator.
            spawner._damagePopupLocator = LocatorFinder.Find(target.gameObject, "__DAMAGE_POPUP", false, 0);

            ///< 属性用メッセージIDに対応した色を定義する。色はライブラリ・メッセージ表（別案件）より参考
            float[] color = Core.ConstList.Get("ATTRIBUTE_PHYSICAL_COLOR");
            // Each ConstList entry is read as six values on a 0–255 scale. The first three give
            // the top color and the last three give the bottom color, converted by Color256.
            NORMAL_COLOR[0, 0] = spawner.Color256(color[0], color[1], color[2]);
            NORMAL_COLOR[0, 1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("ATTRIBUTE_FIRE_COLOR");
            NORMAL_COLOR[1, 0] = spawner.Color256(color[0], color[1], color[2]);
            NORMAL_COLOR[1, 1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("ATTRIBUTE_BEAM_COLOR");
            NORMAL_COLOR[2, 0] = spawner.Color256(color[0], color[1], color[2]);
            NORMAL_COLOR[2, 1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("ATTRIBUTE_LIGHTNING_COLOR");
            NORMAL_COLOR[3, 0] = spawner.Color256(color[0], color[1], color[2]);
            NORMAL_COLOR[3, 1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("ATTRIBUTE_SONIC_COLOR");
            NORMAL_COLOR[4, 0] = spawner.Color256(color[0], color[1], color[2]);
            NORMAL_COLOR[4, 1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("ATTRIBUTE_COLD_COLOR");
            NORMAL_COLOR[5, 0] = spawner.Color256(color[0], color[1], color[2]);
            NORMAL_COLOR[5, 1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("ATTRIBUTE_INSTADEATH_COLOR");
            NORMAL_COLOR[6, 0] = spawner.Color256(color[0], color[1], color[2]);
            NORMAL_COLOR[6, 1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("CURE_COLOR");
            CURE_COLOR[0] = spawner.Color256(color[0], color[1], color[2]);
            CURE_COLOR[1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("CRITICAL_COLOR");
            CRITICAL_COLOR[0] = spawner.Color256(color[0], color[1], color[2]);
            CRITICAL_COLOR[1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("MISS_COLOR");
            MISS_COLOR[0] = spawner.Color256(color[0], color[1], color[2]);
            MISS_COLOR[1] = spawner.Color256(color[3], color[4], color[5]);
            color = Core.ConstList.Get("BUFFCOLOR_010_10_0230");
            INSTANTDEATH_COLOR[0] = spawner.Color256(color[0], color[1], color[2]);
            INSTANTDEATH_COLOR[1] = spawner.Color256(color[3], color[4], color[5]);

            return spawner;
        }

        /// <summary>
        /// Receives a resolved hit and the final damage value; a negative decidedDamage is treated
        /// as healing. Popups are spawned in stages, each taking its own position noise from the
        /// same base point. The parentPopup variable carries the popup that later stages attach to.
        /// </summary>
        public void BeAttackedListener(DamageStatement statement, int decidedDamage)
        {
            DamagePopup parentPopup = null;
            // Uses the world position set through DamageStatement.SetDamagePopWorldPosition when
            // the flag is on, otherwise the unit's popup locator.
            Vector3 locator_position = statement.isDamagePopWorldPosition ?
                statement.damagePopWorldPosition : _damagePopupLocator.position;
            ///< ダメージ表示~状態異常表示は別表示なので、表示順が上から来る順番としてダメージ＞状態異常で記述

            if (!statement.isNonDamage || statement.isMiss)
            {
                // This first stage runs for any damaging statement and for every miss, even a
                // non-damage one. Only instant death (STATE) or a critical hit (CRITICAL) changes
                // the type from NORMAL.
                DamagePopup.TextType type = DamagePopup.TextType.NORMAL;
                string text;
                Color topColor, bottomColor;

                Vector3 position = locator_position + MakePositionNoise();
                // Instant death takes precedence over miss, healing and critical, and shows a
                // message instead of a number.
                if (statement.isInstantDeath)
                {
                    // 即死バフ即死属性
                    Master.MmMessageText.Param param = Pritavex.Core.Singleton<Core.MasterManager>.Instance.MessageTexts.Find("buff_010_10_0230");
                    text = param.TextSelectLanguage;
                    topColor = INSTANTDEATH_COLOR[0];
                    bottomColor = INSTANTDEATH_COLOR[1];
                    type = DamagePopup.TextType.STATE;
                }
                else
                {
                    // A miss shows the localized miss message. Otherwise the absolute value is
                    // shown, so a decidedDamage of -150 prints "150" and gets cure colors below.
                    text = statement.isMiss ? Core.Singleton<Core.MasterManager>.Instance.MessageTexts.Find("damage_popup_miss_010").TextSelectLanguage : Mathf.Abs(decidedDamage).ToString();

                    // Colors are chosen in this precedence: miss, then healing (negative damage),
                    // then critical, then the attribute color.
                    if (statement.isMiss)
                    {
                        topColor = MISS_COLOR[0];
                        bottomColor = MISS_COLOR[1];
                    }
                    else if (decidedDamage < 0)
                    {
                        topColor = CURE_COLOR[0];
                        bottomColor = CURE_COLOR[1];
                    }
                    else if (statement.isCritical)
                    {
                        topColor = CRITICAL_COLOR[0];
                        bottomColor = CRITICAL_COLOR[1];

                        type = DamagePopup.TextType.CRITICAL;
                    }
                    else
                    {
                        // The attribute's integer value picks the row, so it has to lie in 0–6 to
                        // match the seven rows filled in Attach.
                        topColor = NORMAL_COLOR[(int)statement.attribute, 0];
                        bottomColor = NORMAL_COLOR[(int)statement.attribute, 1];
                    }
                }

                // The result is null when the text is empty, in which case later stages start with
                // no parent.
                parentPopup = TextPopup(type, position, text, topColor, bottomColor, null);
            }

            ///< アイテムセット発動表示はカウンターが無く、汎用化がシビアなので即値で記載
            if (!statement.isMiss)
            {
                // Item stage, skipped on a miss. The switch picks a message id and a color id for
                // the process types that have a banner.
                string text_id = null;
                string text;
                string color_id = null;

                Vector3 position = locator_position + MakePositionNoise();
                switch (statement.itemProcessType)
                {
                    case ProcessType.SKILL_RESET:
                        text_id = "item_popup_SkillResetter_010";
                        color_id = "SKILLRESSETER_COLOR";
                        break;

                    case ProcessType.LV_METAFIN:
                        text_id = "item_popup_LvMetafin_010";
                        color_id = "LVMETAFIN_COLOR";
                        break;

                    case ProcessType.NEFUTEKURI_SETTA:
                        text_id = "item_popup_NephTecResseter_010";
                        color_id = "NEPHTECRESSETER_COLOR";
                        break;

                    case ProcessType.KAIHI_IMPLANT:
                        text_id = "item_popup_AccuracyImplant_010";
                        color_id = "ACCURACYIMPLANT_COLOR";
                        break;

                    case ProcessType.MEICYUU_IMPLANT:
                        text_id = "item_popup_DodgeImplant_010";
                        color_id = "DODGEIMPLANT_COLOR";
                        break;

                    case ProcessType.WANWAN_GURUME:
                        text_id = "item_popup_WanwanGurume_010";
                        color_id = "WANWAN_GURUME_COLOR";
                        break;

                    // These two cases, like NONE and any value not listed, leave text_id null, so
                    // no item popup is spawned.
                    case ProcessType.KAIZOU_GOUKIN:
                        break;

                    case ProcessType.NEFIRIMU_HENNI:
                        break;
                }
                if (text_id != null)
                {
                    float[] color = Core.ConstList.Get(color_id);
                    Color topColor = Color256(color[0], color[1], color[2]);
                    Color bottomColor = Color256(color[3], color[4], color[5]);
                    Master.MmMessageText.Param param = Core.Singleton<Core.MasterManager>.Instance.MessageTexts.Find(text_id);
                    text = param.TextSelectLanguage;
                    // The item popup is created without a parent and replaces any damage popup as
                    // parentPopup for the stages that follow.
                    parentPopup = TextPopup(DamagePopup.TextType.STATE, position, text, topColor, bottomColor, null);
                }
            }

            ///< miss時、ドレイン攻撃の全快メッセージ出力無となっていた為、ドレインかどうかはパラメータとして無いので、missを出力しない
            if (!statement.isMiss && !statement.isSlipDamage)
            {
                // Buff stage, skipped for misses and slip damage. A set statement.buff wins over
                // act-special effects; the attacker's act-special buffs are listed only when buff
                // is null and actSpecialEnable is true.
                Vector3 position = locator_position + MakePositionNoise();
                if (statement.buff != null)
                {
                    {
                        float[] color = Core.ConstList.Get(statement.buff.TextColorId);
                        Color topColor = Color256(color[0], color[1], color[2]);
                        Color bottomColor = Color256(color[3], color[4], color[5]);
                        ///< バフは複数ありえるが、ヒットはダメージ
                        ///< ダメージが先に表示できればよいので上書き（ダメージ順でスポーンした場合後から入る）し親ポップアップ化
                        var popup = MessageTextPopup(DamagePopup.TextType.STATE, position, statement.buff.Text, topColor, bottomColor, parentPopup);
                        // Keeps an existing parent, so the buff popup becomes the parent only when
                        // no earlier stage produced one.
                        parentPopup = parentPopup == null ? popup : parentPopup;
                    }
                }
                else if (statement.actSpecialEnable)
                {
                    // Both Attacker and Defender must be BattleBrainBase for these casts. One
                    // popup is spawned for each act-special buff whose BuffGroup the defender does
                    // not resist.
                    foreach (var actSpecial in ((BattleBrainBase)statement.Attacker).ActSpecialBuffEnum(true, null))
                    {
                        if (!((BattleBrainBase)statement.Defender)._isBuffResistance(actSpecial.BuffGroup))
                        {
                            {
                                float[] color = Core.ConstList.Get(actSpecial.TextColorId);
                                Color topColor = Color256(color[0], color[1], color[2]);
                                Color bottomColor = Color256(color[3], color[4], color[5]);
                                ///< バフは複数ありえるが、ヒットはダメージ
                                ///< ダメージが先に表示できればよいので上書き（ダメージ順でスポーンした場合後から入る）し親ポップアップ化
                                var popup = MessageTextPopup(DamagePopup.TextType.STATE, position, actSpecial.Text, topColor, bottomColor, parentPopup);
                                parentPopup = parentPopup == null ? popup : parentPopup;

                            }
                        }
                    }
                }
            }

            // The broken-part stage runs even on a miss whenever the condition is not NORMAL. It
            // passes the un-noised base position, and BrokenDamagedConditionPopup adds its own
            // noise.
            if (statement.brokenDamagedCondition != BrokenVehiclePartUtils.DamagedCondition.NORMAL)
            {
                var popup = BrokenDamagedConditionPopup(locator_position, statement.brokenDamagedCondition, statement.brokenSelectedPart, parentPopup);
                parentPopup = parentPopup == null ? popup : parentPopup;
            }
        }

        public DamagePopup BrokenDamagedConditionPopup(
            Vector3 position, BrokenVehiclePartUtils.DamagedCondition condition, BrokenVehiclePartUtils.IBrokenVhiclePart brokenSelectedPart, DamagePopup parent = null
        ){
            // The condition's integer value minus one indexes the two parallel id tables, so a
            // condition with value 1 uses their first entries. BeAttackedListener never passes
            // NORMAL.
            int column = (int)condition;
            --column;

            var pos = position + MakePositionNoise();
            float[] color = Core.ConstList.Get(brokenDamagedConditionColorId[column]);
            Color topColor = Color256(color[0], color[1], color[2]);
            Color bottomColor = Color256(color[3], color[4], color[5]);


            // The part name and the condition message share the same noised position. If the name
            // is empty there is no name popup, and the message is spawned under whatever parent
            // was passed in.
            var popup2 = TextPopup(DamagePopup.TextType.STATE, pos, brokenSelectedPart.GetName(), topColor, bottomColor, parent);
            parent = parent == null ? popup2 : parent;

            ///< バフは複数ありえるが、ヒットはダメージ
            ///< ダメージが先に表示できればよいので上書き（ダメージ順でスポーンした場合後から入る）し親ポップアップ化
            MessageTextPopup(DamagePopup.TextType.STATE, pos, brokenDamagedConditionTextId[column], topColor, bottomColor, parent);

            // Returns the name popup rather than the message; it is null when the part name is
            // empty.
            return popup2;
        }

        /// <summary>
        /// Follows the same two-line pattern as BrokenDamagedConditionPopup, showing the weapon
        /// name followed by a fixed message, both using one fixed color entry.
        /// </summary>
        public DamagePopup UnexplodedPopup(Vector3 position, ItemVehicleWeaponEntity weapon, DamagePopup parent = null)
        {
            Vector3 pos = position + MakePositionNoise();
            {
                float[] color = Core.ConstList.Get("BUFFCOLOR_010_10_0220");
                Color topColor = Color256(color[0], color[1], color[2]);
                Color bottomColor = Color256(color[3], color[4], color[5]);

                var popup2 = TextPopup(DamagePopup.TextType.STATE, pos, weapon.GetName(), topColor, bottomColor, parent);
                parent = parent == null ? popup2 : parent;

                ///< バフは複数ありえるが、ヒットはダメージ
                ///< ダメージが先に表示できればよいので上書き（ダメージ順でスポーンした場合後から入る）し親ポップアップ化
                MessageTextPopup(DamagePopup.TextType.STATE, pos, "buff_010_10_0220", topColor, bottomColor, parent);

                return popup2;
            }
        }

        public DamagePopup MessageTextPopup(DamagePopup.TextType type, Vector3 position, string messageId, Color topColor, Color bottomColor, DamagePopup parent)
        {
            if (messageId == "")
            {
                return null;
            }

            // Only an empty id is filtered before the lookup. TextPopup then drops the popup if
            // the localized text itself is empty.
            Master.MmMessageText.Param param = Core.Singleton<Core.MasterManager>.Instance.MessageTexts.Find(messageId);
            return TextPopup(type, position, param.TextSelectLanguage, topColor, bottomColor, parent);
        }

        public DamagePopup TextPopup(DamagePopup.TextType type, Vector3 position, string text, Color topColor, Color bottomColor, DamagePopup parent)
        {
            if (text == "")
            {
                return null;
            }

            // The parent is handed to Create and is also told about the child through SetChild.
            DamagePopup damagePopup = DamagePopup.Create(type, position, text, topColor, bottomColor, parent);

            if (parent != null)
            {
                parent.SetChild(damagePopup);
            }

            return damagePopup;
        }

        /// <summary>
        /// BattleBrainのテキストを直接テキストIDで指定して表示するときのユーティリティ
        /// </summary>
        public static DamagePopup BattleBrainTextIdPopup(BattleBrainBase brain, string text_id, string color_id, DamagePopup parent = null)
        {
            if (text_id == "" || color_id == "")
            {
                return null;
            }

            // Finds the spawner that Attach added in the brain's hierarchy. The text appears at
            // the popup locator with type STATE and no position noise.
            var spawner = brain.GetComponentInChildren<DamagePopupSpawner>();
            float[] color = Core.ConstList.Get(color_id);
            Color topColor = spawner.Color256(color[0], color[1], color[2]);
            Color bottomColor = spawner.Color256(color[3], color[4], color[5]);
            Master.MmMessageText.Param param = Core.Singleton<Core.MasterManager>.Instance.MessageTexts.Find(text_id);
            string text = param.TextSelectLanguage;
            Vector3 position = spawner.GetLocatorPosition_DAMAGE_POPUP();
            return spawner.TextPopup(DamagePopup.TextType.STATE, position, text, topColor, bottomColor, parent);
        }

        /// <summary>
        /// Works like BattleBrainTextIdPopup but takes already-resolved text instead of a message
        /// id.
        /// </summary>
        public static DamagePopup BattleBrainTextPopup(BattleBrainBase brain, string text, string color_id, DamagePopup parent = null)
        {
            if (text == "" || color_id == "")
            {
                return null;
            }

            var spawner = brain.GetComponentInChildren<DamagePopupSpawner>();
            float[] color = Core.ConstList.Get(color_id);
            Color topColor = spawner.Color256(color[0], color[1], color[2]);
            Color bottomColor = spawner.Color256(color[3], color[4], color[5]);
            Vector3 position = spawner.GetLocatorPosition_DAMAGE_POPUP();
            return spawner.TextPopup(DamagePopup.TextType.STATE, position, text, topColor, bottomColor, parent);
        }

        /// <summary>
        /// 行動失敗時の失敗表示
        /// </summary>
        public static DamagePopup FailedPopup(CharacterBrainBase brain)
        {
            // Uses the miss message and the static miss colors from the latest Attach, with type
            // NORMAL, no parent and no position noise.
            var spawner = brain.GetComponentInChildren<DamagePopupSpawner>();
            DamagePopup.TextType type = DamagePopup.TextType.NORMAL;
            Vector3 position = spawner.GetLocatorPosition_DAMAGE_POPUP();
            string text = Core.Singleton<Core.MasterManager>.Instance.MessageTexts.Find("damage_popup_miss_010").TextSelectLanguage;
            Color topColor = MISS_COLOR[0];
            Color bottomColor = MISS_COLOR[1];
            return spawner.TextPopup(type, position, text, topColor, bottomColor, null);
        }

        public Vector3 GetLocatorPosition_DAMAGE_POPUP()
        {
            return _damagePopupLocator.position;
        }

        public Vector3 GetLocatorPosition_HIT()
        {
            return _hitLocator.position;
        }

        /// <summary>
        /// ポップアップ表示ポジションのランダム値を作成
        /// </summary>
        public Vector3 MakePositionNoise()
        {
            // Passes the same spread for the first two arguments and zero for the third. Each
            // stage of BeAttackedListener calls this separately, so every stage gets its own
            // offset.
            const float Rand = 0.2f;
            return Utils.MakePositionNoise(Rand, Rand, 0.0f);
        }


        private Color Color256(float r, float g, float b)
        {
            // Maps 0–255 channels to Unity's 0–1 range with alpha left at 1; for example, 255,
            // 128, 0 gives about (1, 0.502, 0).
            return new Color(r / 255, g / 255, b / 255);
        }
    }
}
