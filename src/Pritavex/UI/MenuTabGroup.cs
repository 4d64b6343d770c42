/*
 * Moves between a list of tabs with previous and next input buttons, closing the current tab
 * before opening the new one. Input is ignored for the first three frames after the group is
 * enabled, and the ends of the list either stop or wrap according to two flags. The group also
 * listens to each member's open event, so a tab opened by other code becomes the current one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.UI
{
    public class MenuTabGroup : MonoBehaviour
    {
        /// <summary>
        /// Input button names; an empty name turns that direction off.
        /// </summary>
        [SerializeField] private string _prevTabKey;
        [SerializeField] private string _nextTabKey;
        [SerializeField] private bool _loopEndToTop;
        [SerializeField] private bool _loopTopToEnd;
        [SerializeField] private List<MenuTab> _members;

        private const int SAFE_FRAME = 3;

        public IReadOnlyList<MenuTab> Members { get { return _members; } }

        /// <summary>
        /// Starts at the first member.
        /// </summary>
        private int _currentIndex = 0;
        private int _inputSafeFrame = 0;

        private void Awake()
        {
            foreach(var t in _members)
            {
                t.OnOpen.AddListener(MemberListener);
            }
        }

        private void OnEnable()
        {
            _inputSafeFrame = 0;
        }

        void Update()
        {
            if (_members.Count > 0)
            {
                // The counter is reset in OnEnable, so input is first accepted on the fourth frame
                // after enabling; counts 1 to 3 fail the check.
                if (++_inputSafeFrame > SAFE_FRAME)
                {
                    if (!string.IsNullOrEmpty(_prevTabKey) && Input.GetButtonDown(_prevTabKey))
                    {
                        var index = _currentIndex - 1;
                        // From the first tab, previous moves to the last tab only when
                        // _loopTopToEnd is set. Otherwise index stays at -1 and nothing changes.
                        if (index < 0 && _loopTopToEnd)
                        {
                            index = _members.Count - 1;
                        }
                        if (index >= 0)
                        {
                            _members[_currentIndex].Close();
                            _currentIndex = index;
                            _members[index].Open();
                        }
                    }
                    if (!string.IsNullOrEmpty(_nextTabKey) && Input.GetButtonDown(_nextTabKey))
                    {
                        var index = _currentIndex + 1;
                        // Likewise, next wraps from the last tab to the first only when
                        // _loopEndToTop is set.
                        if (index >= _members.Count && _loopEndToTop)
                        {
                            index = 0;
                        }
                        if (index < _members.Count)
                        {
                            _members[_currentIndex].Close();
                            _currentIndex = index;
                            _members[index].Open();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs whenever a member opens, including opens made by Update, where the index is already
        /// current.
        /// </summary>
        private void MemberListener(MenuTab member)
        {
            var index = _members.IndexOf(member);
            if (index != _currentIndex)
            {
                _currentIndex = index;
            }
        }
    }
}
