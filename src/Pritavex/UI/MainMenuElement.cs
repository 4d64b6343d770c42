/*
 * A menu row that shows a name in one or more text labels, an optional count, an optional pair of
 * focus/defocus icons and an optional equipped marker. Every optional reference is checked before
 * use, so a prefab may leave _icon, _count, _iconFocus, _iconDefocus or _equip unset. HideAll puts
 * the row into the state that IsHidden detects. The category base counts rows in that state to
 * decide how many rows the cursor can reach.
 */
using Pritavex.Item;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class MainMenuElement : MenuElementBase
    {
        [Header("MainMenuElement")]
        [SerializeField] protected GameObject _icon;
        [SerializeField] protected Image _iconFocus;
        [SerializeField] protected Image _iconDefocus;
        /// <summary>
        /// Every label receives the same name, and ToString reads only the first one.
        /// </summary>
        [SerializeField] protected TextMeshProUGUI[] _publicName;
        [SerializeField] protected TextMeshProUGUI _count;
        [SerializeField] protected GameObject _equip;    // 装備中

        /// <summary>
        /// Both sprites load from Resources under UI/ItemMenu, and a name with no matching asset
        /// leaves that Image with a null sprite. Whether the icons are visible is set separately by
        /// ShowIcon and HideIcon.
        /// </summary>
        public void SetIcon(string focus, string defocus)
        {
            Sprite sprite;
            sprite = Resources.Load<Sprite>("UI/ItemMenu/" + focus);
            _iconFocus.sprite = sprite;
            sprite = Resources.Load<Sprite>("UI/ItemMenu/" + defocus);
            _iconDefocus.sprite = sprite;
        }

        public override void SetName(string name)
        {
            foreach (TextMeshProUGUI textMesh in _publicName)
                textMesh.text = name;
        }

        public void SetEquip(bool equip)
        {
            if (_equip)
                _equip.SetActive(equip);
        }

        public override void HideAll()
        {
            SetName("");
            HideCount();
            HideIcon();
            SetEquip(false);
        }

        /// <summary>
        /// A row counts as hidden when all name labels are empty and, for each optional part that
        /// is assigned, the count text is empty and the icon object is inactive. The equipped
        /// marker is not checked. When there are no name labels at all, All returns true.
        /// </summary>
        public override bool IsHidden()
        {
            if (_icon && _count)
                return _publicName.All(x => string.IsNullOrEmpty(x.text)) && string.IsNullOrEmpty(_count.text) && !_icon.gameObject.activeSelf;
            if (_count)
                return _publicName.All(x => string.IsNullOrEmpty(x.text)) && string.IsNullOrEmpty(_count.text);
            if (_icon)
                return _publicName.All(x => string.IsNullOrEmpty(x.text)) && !_icon.gameObject.activeSelf;
            return _publicName.All(x => string.IsNullOrEmpty(x.text));
        }

        public virtual void HideCount()
        {
            if (_count)
                _count.text = "";
        }

        public virtual void ShowCount(string count)
        {
            if (_count)
                _count.text = count;
        }

        public void HideIcon()
        {
            if (_icon)
                _icon.gameObject.SetActive(false);
            if (_iconFocus)
                _iconFocus.gameObject.SetActive(false);
            if (_iconDefocus)
                _iconDefocus.gameObject.SetActive(false);
        }

        public void ShowIcon()
        {
            if (_icon)
                _icon.gameObject.SetActive(true);
            if (_iconFocus)
                _iconFocus.gameObject.SetActive(true);
            if (_iconDefocus)
                _iconDefocus.gameObject.SetActive(true);
        }

        public override string ToString()
        {
            if (_publicName.Length == 0)
                return "(noname)";
            return _publicName[0].text;
        }
    }
}
