/*
 * Shows or hides one party member's status panel each frame and picks its alive or dead sub-panel
 * from current HP. The panel shows while the action menu is open, someone is acting or a battle is
 * running, and for 2.5 seconds afterwards. Static hide requests from any caller suppress it. Every
 * instance shares the static state: the hide counter, the extension timer (counted down only by
 * the party index 0 instance) and a layout flag that LateUpdate uses to rebuild the vertical
 * layout after a panel toggles.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.Battle;

namespace Pritavex.UI.Hud
{
	public class MemberParameter : MonoBehaviour {

		//-------------------------------------
		// static メンバ

		static int s_countRequestHide = 0;

		static float s_extensionShowTime = 0;

		/// <summary>
		/// Set whenever a panel is toggled. The first instance whose LateUpdate sees it clears it
		/// and rebuilds its own layout group.
		/// </summary>
		static bool DirtyLayout { get; set; }

		public static void RequestHide( [CallerFilePath] string filePath = "" ) {
			++s_countRequestHide;
		}
		public static void ReleaseHide( [CallerFilePath] string filePath = "" ) {

			--s_countRequestHide;
			// Clamped so unbalanced releases cannot go below zero and cancel a later request.
			if ( s_countRequestHide < 0 ) { s_countRequestHide = 0; }
		}

		public static void SetExtensionShowTime(float time) {
			s_extensionShowTime = time;
		}

		public static bool IsExtensionShowTime() {
			return s_extensionShowTime > 0.0f;
		}

		//-------------------------------------
		// private メンバ

		// 表示するパーティメンバーの添え字を指定 ※犬は「3」固定
		[Tooltip("表示するパーティメンバーの添え字を指定 ※犬は「3」固定")]
		[SerializeField]
		private int					_partyIndex;

		[SerializeField]
		private VerticalLayoutGroup	_verticalLayoutGroup	;
		[SerializeField]
		private GameObject			_layout_panel			;
		[SerializeField]
		private GameObject			_alive_panel			;
		[SerializeField]
		private GameObject			_dead_panel				;

		private MemberParameterInfo _alive_info				;
		private MemberParameterInfo _dead_info				;

		private bool				_hasBeenActivatedBefore	;

		//-------------------------------------

		// Use this for initialization
		private void Start() {

			_alive_info = _alive_panel.GetComponent<MemberParameterInfo>();
			_alive_info.SetPartyIndex( _partyIndex );

			_dead_info = _dead_panel.GetComponent<MemberParameterInfo>();
			_dead_info.SetPartyIndex( _partyIndex );

			Hide();
		}

		// Update is called once per frame
		private void Update() {

			if ( !GameManager.IsPlaying () ) {
				Hide();
				return;
			}

			Refresh();
		}

		private void LateUpdate() {
			if ( !GameManager.IsPlaying() ) {
				return;
			}
			if ( DirtyLayout ) {
				DirtyLayout = false;
				_verticalLayoutGroup.CalculateLayoutInputHorizontal();
				_verticalLayoutGroup.CalculateLayoutInputVertical();
				_verticalLayoutGroup.SetLayoutHorizontal();
				_verticalLayoutGroup.SetLayoutVertical();
			}
		}

		private void Hide() {

			// Returns early when already hidden, so the layout is not marked dirty every frame.
			if (!_layout_panel.activeSelf)
			{
				return;
			}

			_layout_panel.SetActive( false );

			DirtyLayout = true;
		}
		private void Show() {

			SwitchPanel();

			// The first Show always activates the panel and marks the layout, even if the panel is
			// already active.
			if ( !_layout_panel.activeSelf || !_hasBeenActivatedBefore ) {
				_layout_panel.SetActive( true );

				DirtyLayout = true;

				_hasBeenActivatedBefore = true;
			}
		}

		private void SwitchPanel() {

			HumanEntity pcData = GameManager.Instance.GetPartyMenber(_partyIndex);		

			if(pcData.Hp > 0)
			{
				// Switches only when the target sub-panel is inactive, so the info Refresh runs
				// once per change rather than every frame.
				if(!_alive_panel.activeSelf)
				{
					_alive_panel.SetActive(true);
					_dead_panel.SetActive(false);
					_alive_info.Refresh();
				}
			}
			else
			{
				if(!_dead_panel.activeSelf)
				{
					_alive_panel.SetActive(false);
					_dead_panel.SetActive(true);
					_dead_info.Refresh();
				}
			}
		}

		/// <summary>
		/// 画面更新
		/// </summary>
		private void Refresh( )
		{
			HumanEntity human = GameManager.Instance.GetPartyMenber( _partyIndex );
			bool isBattling = BattleManager.IsInWar;					// 戦闘中
			bool isWaiting = BattleManager.IsAnyoneActioning();	// 誰かが行動中
			bool isShowCondition = ActionMenu.Instance.IsOpened || isWaiting || isBattling;

			// Only the index 0 instance updates the shared timer, so it is refreshed or counted
			// down once per frame rather than once per member. After the conditions end, it takes
			// 2.5 seconds of scaled game time to reach zero.
			if ( _partyIndex == 0 ) {
				if (isShowCondition)
				{
					SetExtensionShowTime(2.5f);
				}
				else
				{
					if (s_extensionShowTime > 0.0f)
					{
						s_extensionShowTime -= Time.deltaTime;
						if (s_extensionShowTime < 0)
						{
							s_extensionShowTime = 0.0f;
						}
					}
				}
			}

			if ( human != null ) {

				// 表示可能場面
				if (isShowCondition || IsExtensionShowTime() ) {

					if ( s_countRequestHide == 0 ) {
						Show();
						return;
					}

				}
			}

			Hide();
		}
	}
}
