/*
 * Turns master message text into display text by expanding inline tags. GetMessage fetches the
 * first text line for a message ID. It replaces each "<NAME:id>" tag with an orange-coloured name
 * from master data or game state, strips the page and title tags, and empties the platform tags.
 * Finally it pads colour tags with spaces. GetReplaceValue instead expands "<VALUE...>" tags with
 * optional arithmetic on a given integer. GetTitle and the page getters read the first matching
 * tag's argument rather than replacing it. A failed message lookup yields an "<ERROR> 'id'"
 * string, or -1 for the page getters.
 */
using Pritavex.Character;
using Pritavex.Master;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Pritavex.Core
{
    public static class TextUtils
    {

        /// <summary>
        /// Replace and Search match these as "&lt;TAG:argument&gt;". VALUE alone takes the form
        /// "&lt;VALUE&gt;" or "&lt;VALUE" plus an operator and operand.
        /// </summary>
        private const string ITEM_NAME = "ITEM_NAME";
        private const string MAP_NAME = "MAP_NAME";
        private const string MONSTER_NAME = "MONSTER_NAME";
        private const string CHARA_NAME = "CHARA_NAME";
        private const string VEHICLE_NAME = "VEHICLE_NAME";
        private const string PARTY_NAME = "PARTY_NAME";
        private const string PAGE_LAST_TAG = "PAGE_LAST";
        private const string PAGE_CURRENT_TAG = "PAGE_CURRENT";
        private const string TITLE_TAG = "TITLE";
        private const string PLATFORM_SWITCH_TAG = "PF_SWITCH";
        private const string PLATFORM_PS4_TAG = "PF_PS4";
        private const string VALUE = "VALUE";

        /// <summary>
        /// メッセージIDから文字列を取得する
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public static string GetMessage(string msgId)
        {
            // Any exception from the lookup, such as an unknown ID or an empty Text array, returns
            // the error marker without any tag processing.
            var ret = "";
            try
            {
                ret = Singleton<MasterManager>.Instance.MessageTexts.Find(msgId).Text[0];
            }
            catch (Exception)
            {
                ret = string.Format("<ERROR> '{0}'", msgId);
                return ret;
            }

            // アイテム名
            ret = Replace(ret, ITEM_NAME);
            // マップ名
            ret = Replace(ret, MAP_NAME);
            // モンスター名
            ret = Replace(ret, MONSTER_NAME);
            // キャラ名
            ret = Replace(ret, CHARA_NAME);
            // ビークル名
            ret = Replace(ret, VEHICLE_NAME);
            // パーティ名
            ret = Replace(ret, PARTY_NAME);

            //>>>>>>>>>>>>>>>>>>>以下 本システムで使用しないTAG 破棄しておく
            // ページ次
            ret = Replace(ret, PAGE_LAST_TAG);
            // ページ残り
            ret = Replace(ret, PAGE_CURRENT_TAG);
            // タイトル
            ret = Replace(ret, TITLE_TAG);

            // platform switch
            ret = ReplaceByPlatform(ret, PLATFORM_SWITCH_TAG);

            // platform ps 4
            ret = ReplaceByPlatform(ret, PLATFORM_PS4_TAG);
            //<<<<<<<<<<<<<<<<<<<

            ret = InsertBlankForCollorTag(ret);

            return ret;
        }

        /// <summary>
        /// value で置換えた文字列を取得する
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetReplaceValue(string text, int value)
        {
            // Example: "<VALUE*1.5>" with value 3 gives 4.5, which rounds up to 5. The result is
            // wrapped in orange and then space-padded.
            text = ReplaceByValue(text, VALUE, value);
            text = InsertBlankForCollorTag(text);

            return text;
        }

        /// <summary>
        /// メッセージIDからタイトルを取得する
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public static string GetTitle(string msgId)
        {
            var ret = "";
            try
            {
                ret = Singleton<MasterManager>.Instance.MessageTexts.Find(msgId).Text[0];
            }
            catch (Exception)
            {
                ret = string.Format("<ERROR> '{0}'", msgId);
                return ret;
            }
            // Search returns null when the text has no TITLE tag, and that null is returned as is.
            ret = Search(ret, TITLE_TAG);
            return ret;
        }

        /// <summary>
        /// メッセージIDからページ数を取得する
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public static int GetPageCurrent(string msgId)
        {
            var ret = "";
            try
            {
                ret = Singleton<MasterManager>.Instance.MessageTexts.Find(msgId).Text[0];
            }
            catch (Exception)
            {
                ret = string.Format("<ERROR> '{0}'", msgId);
                // A missing message and a missing tag both give -1.
                return -1;
            }
            ret = Search(ret, PAGE_CURRENT_TAG);
            // A non-numeric tag argument makes int.Parse throw FormatException, which is not
            // caught here.
            return ret == null ? -1 : int.Parse(ret);
        }

        /// <summary>
        /// メッセージIDからページ数を取得する
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public static int GetPageLast(string msgId)
        {
            var ret = "";
            try
            {
                ret = Singleton<MasterManager>.Instance.MessageTexts.Find(msgId).Text[0];
            }
            catch (Exception)
            {
                ret = string.Format("<ERROR> '{0}'", msgId);
                return -1;
            }

            ret = Search(ret, PAGE_LAST_TAG);
            return ret == null ? -1 : int.Parse(ret);
        }

        /// <summary>
        /// 特定のタグを検索して引数で整形した文字列を返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static string Replace(string src, string tag)
        {
            // The pattern needs a colon and at least one character before ">", e.g.
            // "<ITEM_NAME:sword01>".
            var matchCollection = Regex.Matches(src, "<" + tag + ":[^>]+>");
            var replaced = src;

            foreach (Match match in matchCollection)
            {
                // These tags carry layout data only, so they are deleted outright.
                if (tag == PAGE_LAST_TAG || tag == PAGE_CURRENT_TAG || tag == TITLE_TAG)
                {
                    //置き換え用のTagなので空白に置換
                    replaced = replaced.Replace(match.Value, "");
                    continue;
                }
                // Strips "<", the tag name, ":" and the closing ">". For "<MAP_NAME:m01>" (length
                // 14, tag length 8), it starts at 10 with length 14 - 11 = 3, giving "m01".
                var value = match.Value.Substring(tag.Length + 2, match.Value.Length - (tag.Length + 3));
                string stbRep = null;
                switch (tag)
                {
                    case ITEM_NAME:
                        // The item tables are checked in this order and the first table holding
                        // the ID supplies the name.
                        if (Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.ContainsKey(value)) stbRep = Singleton<MasterManager>.Instance.ItemHumanOthers.Find(value).PublicName;
                        else if (Singleton<MasterManager>.Instance.ItemHumanProtectors.Dict.ContainsKey(value)) stbRep = Singleton<MasterManager>.Instance.ItemHumanProtectors.Find(value).PublicName;
                        else if (Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.ContainsKey(value)) stbRep = Singleton<MasterManager>.Instance.ItemHumanWeapons.Find(value).PublicName;
                        else if (Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(value)) stbRep = Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(value).PublicName;
                        else if (Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Dict.ContainsKey(value)) stbRep = Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Find(value).PublicName;
                        else if (Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(value)) stbRep = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(value).PublicName;
                        break;
                    case MAP_NAME:
                        if (Singleton<MasterManager>.Instance.Map.Dict.ContainsKey(value)) stbRep = Singleton<MasterManager>.Instance.Map.Find(value).PublicName;
                        break;
                    case MONSTER_NAME:
                        if (Singleton<MasterManager>.Instance.Enemies.Dict.ContainsKey(value)) stbRep = Singleton<MasterManager>.Instance.Enemies.Find(value).Name;
                        break;
                    case CHARA_NAME:
                        if (Singleton<MasterManager>.Instance.Characters.Dict.ContainsKey(value))
                        {
                            // A live HumanEntity's PublicName takes priority; the master name is
                            // the fallback. Both are used only when the ID exists in the
                            // Characters master.
                            var humanEntity = Singleton<GameManager>.Instance.GetHumanEntity(value);
                            if (humanEntity != null)
                            {
                                stbRep = humanEntity.PublicName;
                            }
                            else
                            {
                                stbRep = Singleton<MasterManager>.Instance.Characters.Find(value).PublicName;
                            }
                        }
                        break;
                    case VEHICLE_NAME:
                        if (Singleton<MasterManager>.Instance.Chassises.Dict.ContainsKey(value)) stbRep = Singleton<MasterManager>.Instance.Chassises.Find(value).PublicName;
                        break;
                    case PARTY_NAME:
                        {
                            HumanEntity humanEntity;
                            try
                            {
                                // A negative index, e.g. "<PARTY_NAME:-1>", selects the leader.
                                // Zero or more selects that party slot. A non-numeric argument
                                // falls back to the leader through the catch.
                                int id = int.Parse(value);
                                if (id < 0)
                                {
                                    humanEntity = Singleton<GameManager>.Instance.GetLeaderHumanEntity();
                                }
                                else
                                {
                                    humanEntity = Singleton<GameManager>.Instance.GetPartyMenber(id);
                                }
                            }
                            catch (Exception)
                            {
                                humanEntity = Singleton<GameManager>.Instance.GetLeaderHumanEntity();
                            }
                            stbRep = humanEntity.PublicName;
                        }
                        break;
                    default:
                        break;
                }

                // Unresolved IDs show a visible marker instead of a blank.
                if (stbRep == null)
                {
                    // 無効なID指定がない事を確認するために 不正な場合はその旨を表示する.
                    stbRep = "[不正なIDです]";
                }

                stbRep = InsertColorTag(stbRep, Pritavex.UI.MainMenu.UiUtils.ColorType.ORANGE);
                // String.Replace swaps every occurrence of this exact tag text, so a repeated tag
                // is resolved on its first match.
                replaced = replaced.Replace(match.Value, stbRep);
            }
            return replaced;
        }

        // platform Tag置き換え
        private static string ReplaceByPlatform(string src, string tag)
        {
            // Both known platform tags have their content cleared, so each one becomes an empty
            // orange colour pair.
            var matchCollection = Regex.Matches(src, "<" + tag + ":[^>]+>");
            var replaced = src;

            foreach (Match match in matchCollection)
            {
                var value = match.Value.Substring(tag.Length + 2, match.Value.Length - (tag.Length + 3));

                if (tag == PLATFORM_PS4_TAG)
                {
                    value = "";
                }

                if (tag == PLATFORM_SWITCH_TAG)
                {
                    value = "";
                }

                string stbRep = InsertColorTag(value, Pritavex.UI.MainMenu.UiUtils.ColorType.ORANGE);

                replaced = replaced.Replace(match.Value, stbRep);
            }
            return replaced;
        }

        /// <summary>
        /// 特定のタグを検索して引数で整形した文字列を返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static string ReplaceByValue(string src, string tag, int value)
        {
            // No colon here: this matches "<VALUE>", "<VALUE+2>", "<VALUE/4>" and so on.
            var matchCollection = Regex.Matches(src, "<" + tag + "[^>]*>");
            var replaced = src;
            foreach (Match match in matchCollection)
            {
                int int_value = value;
                // The character right after the tag name selects the operation. For "<VALUE-3>"
                // with value 10 it is "-", giving 7. ">" (the bare tag) and any other character
                // leave the value unchanged.
                string it = match.Value.Substring(tag.Length + 1, 1);
                switch (it)
                {
                    case "+":
                        {
                            var str = match.Value.Substring(tag.Length + 2, match.Value.Length - (tag.Length + 3));
                            int_value += int.Parse(str);
                            break;
                        }
                    case "-":
                        {
                            var str = match.Value.Substring(tag.Length + 2, match.Value.Length - (tag.Length + 3));
                            int_value -= int.Parse(str);
                            break;
                        }
                    case "*":
                        {
                            var str = match.Value.Substring(tag.Length + 2, match.Value.Length - (tag.Length + 3));
                            // The factor is parsed with the invariant culture, so "." is always
                            // the decimal separator. CeilToInt rounds up: 7 * 0.5 = 3.5 gives 4.
                            int_value = Mathf.CeilToInt(int_value * float.Parse(str, System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        }
                    case "/":
                        {
                            var str = match.Value.Substring(tag.Length + 2, match.Value.Length - (tag.Length + 3));
                            // Also rounds up: 7 / 2 = 3.5 gives 4.
                            int_value = Mathf.CeilToInt(int_value / float.Parse(str, System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        }

                    case ">":
                        break;
                }
                string stbRep = int_value.ToString();
                stbRep = InsertColorTag(stbRep, Pritavex.UI.MainMenu.UiUtils.ColorType.ORANGE);

                replaced = replaced.Replace(match.Value, stbRep);
            }
            return replaced;
        }

        /// <summary>
        /// 特定のタグを検索して引数で整形した文字列を返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static string Search(string src, string tag)
        {
            // Only the first match is read. Multiple tags of the same name are ignored after it.
            var matchCollection = Regex.Matches(src, "<" + tag + ":[^>]+>");
            foreach (Match match in matchCollection)
            {
                var value = match.Value.Substring(tag.Length + 2, match.Value.Length - (tag.Length + 3));
                // Only the first matching tag is read; null is returned when none exists.
                return value;
            }
            return null;
        }

        /// <summary>
        /// Puts a space before each "&lt;color=" unless it is at the start or after a newline, and
        /// after each "&lt;/color&gt;" unless it is at the end or before a newline. E.g.
        /// "a&lt;color=#f&gt;b&lt;/color&gt;c" becomes "a &lt;color=#f&gt;b&lt;/color&gt; c".
        /// </summary>
        private static string InsertBlankForCollorTag(string src)
        {
            string ret = src;
            string colorStart = "<color=";
            int idx = ret.IndexOf(colorStart);

            while (idx >= 0)
            {
                bool added = false;
                if (!(idx == 0 || ret.Substring(idx - 1, 1) == "\n"))
                {
                    ret = ret.Insert(idx, " ");
                    added = true;
                }
                // カラータグを変更した場合は本体文字列内に別カラータグの可能性も含めて再検査する(一部被らないと検査されないかも)
                idx = added ? ret.IndexOf(colorStart, idx + 2) : ret.IndexOf(colorStart, idx + 1);
            }

            string colorEnd = "</color>";
            idx = ret.IndexOf(colorEnd);

            while (idx >= 0)
            {
                bool added = false;
                if (!((idx + colorEnd.Length) == ret.Length || ret.Substring(idx + colorEnd.Length, 1) == "\n"))
                {
                    ret = ret.Insert(idx + colorEnd.Length, " ");
                    added = true;
                }

                // カラータグを変更した場合は本体文字列内に別カラータグの可能性も含めて再検査する(一部被らないと検査されないかも)
                idx = added ? ret.IndexOf(colorEnd, idx + 2) : ret.IndexOf(colorEnd, idx + 1);
            }

            return ret;
        }

        /// <summary>
        /// テキストを色タグで囲む
        /// </summary>
        /// <param name="src">対象テキスト</param>
        /// <param name="colorType">色</param>
        /// <returns></returns>
        public static string InsertColorTag(string src, Pritavex.UI.MainMenu.UiUtils.ColorType colorType)
        {
            // The opening tag comes from UiUtils for the colour type, and the closing "</color>"
            // is fixed.
            return UI.MainMenu.UiUtils.GetTextColorTag(colorType) + src + "</color>";
        }

        /// <summary>
        /// N番目のタグの長さを返す（存在しない場合は0
        /// </summary>
        /// <param name="src"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static int SearchLengthTag(string src, int num)
        {
            // Counts every "<...>" tag of any kind. num is zero-based: for "<b>x</b>", num 1
            // returns the length of "</b>", which is 4.
            var matchCollection = Regex.Matches(src, "<[^>]+>");

            if (matchCollection.Count > num)
            {
                return matchCollection[num].Value.Length;
            }

            return 0;
        }
    }
}
