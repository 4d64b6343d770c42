/*
 * Sets up a single map icon: its sprite, its anchored position, its visibility and an animator
 * trigger. Initialize applies all four and returns the same instance for chaining. The sprite
 * loads asynchronously from the map object type master entry keyed by the enum's name, and the
 * image is resized to the sprite's native size once loaded.
 */
using Pritavex.Core;
using Pritavex.Library;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Pritavex.UI.MainMenu.MapIconElement;

namespace Pritavex.UI.MainMenu
{
    public class MapIconElement : MonoBehaviour
    {
        public enum AnimationType
        {
            NONE,
            ERROR
        }

        public enum IconType
        {
            Treasure,
            PopPoint,
            Reserves,
            Nephtech
        }

        [SerializeField] private Animator _animator;
        [SerializeField] private Image _image;
        

        public MapIconElement Initialize(IconType iconType, Vector3 pos, bool visible, AnimationType animeType)
        {
            SetIconType(iconType);
            SetPos(pos);
            SetVisible(visible);
            SetAnimationTrigger(animeType);

            return this;
        }

        public void SetIconType(IconType type)
        {
            // Rebuilt on every call. Each of the four IconType values has an entry, so the lookup
            // below finds every defined value.
            Dictionary<IconType, string> array = new Dictionary<IconType, string>() {
                {IconType.Treasure,"Treasure"},
                {IconType.PopPoint,"PopPoint"},
                {IconType.Reserves,"Reserves"},
                {IconType.Nephtech,"Nephtech"}};
            AssetUtils.LoadAsset<Sprite>(Singleton<MasterManager>.Instance.MapObjType.Find(array[type]).IconAsset, (sprite) => {
                _image.sprite = sprite;
                _image.SetNativeSize();
                return;
            });
        }

        public void SetPos(Vector3 pos)
        {
            this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
        }

        public void SetVisible(bool visible)
        {
            // Toggles only the image's object, so this object and its animator stay active.
            _image.gameObject.SetActive(visible);
        }

        public void SetAnimationTrigger(AnimationType type)
        {
            Dictionary<AnimationType, string> array = new Dictionary<AnimationType, string>() {
                {AnimationType.NONE,"NONE"},
                {AnimationType.ERROR , "ERORR"}};

            _animator.SetTrigger(array[type]);
        }
    }
}
