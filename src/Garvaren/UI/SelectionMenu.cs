/*
 * Declares a MenuSequenceBase menu with serialized animator and list module references, a callback
 * delegate taking an index, and selection fields, with no behavior of its own.
 */
using UnityEngine;

namespace Garvaren.UI
{
    public class SelectionMenu : MenuSequenceBase
    {
        public delegate void Callback(int index);

        [SerializeField]
        [Header("メニューイン・アウトアニメーション")]
        Animator _animator;

        [SerializeField]
        [Header("リストモジュール")]
        MenuListModule _menuListModule;

        private Callback _serectCallback;

        int _selectIndex;
    }
}
