/*
 * Shows opening tutorial guides on the HUD: a movement guide picked for the platform, then an
 * attack guide once the player has moved far enough from where it was first seen. MenuInitualize
 * chooses which stick and attack-button variants are visible. MenuUpdate runs the progression each
 * frame, tracking the player's position and three button flags. Every other lifecycle stage that
 * has a body advances the menu sequence at once, with no animation or wait.
 */
using Dogs.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Garvaren.Core;
using Garvaren.Platform;

namespace Garvaren.UI
{
	public class OpeningHudController : MenuSequenceBase
	{
		[SerializeField][Header("移動ガイド")]
		GameObject _moveGuide;
		[SerializeField][Header("移動スティックガイド")]
		GameObject _moveStickGuide;
		[SerializeField][Header("移動スティックガイドSwitch")]
		GameObject _moveStickGuideSwitch;
		[SerializeField][Header("移動ガイドキー操作")]
		GameObject _moveKeyGuide;
		[SerializeField][Header("攻撃ガイド")]
		GameObject _attackGuide;
		[SerializeField][Header("攻撃ガイドSTEAM")]
		GameObject _attackGuideSteam;
		[SerializeField][Header("攻撃ガイドPS4")]
		GameObject _attackGuidePS4;
		[SerializeField][Header("攻撃ガイドPS4SWAP")]
		GameObject _attackGuidePS4Swap;
		[SerializeField][Header("攻撃ガイドキーボード")]
		GameObject _attackGuideKeyBorad;


		/// <summary>
		/// Player 0's object, fetched on the first MenuUpdate; while it is null the update does
		/// only that fetch.
		/// </summary>
		GameObject _playerObject;

		/// <summary>
		/// Position recorded when the player was fetched; movement is measured from here as a
		/// straight-line distance.
		/// </summary>
		Vector3 _startPosition;

		/// <summary>
		/// Each flag is set when its button is held while the attack guide is shown and is never
		/// cleared here, so once all three are set the attack guide stays hidden.
		/// </summary>
		bool _attackGuideBComplete;
		bool _attackGuideYComplete;
		bool _attackGuideXComplete;

		public override void MenuInitualize()
		{
			// Only the platform-specific variants differ between branches; the shared move guide
			// is turned on in each one.
			if (GameManager.IsPlayStation4Platform())
			{
				_moveGuide.SetActive(true);
				_moveStickGuide.SetActive(true);
				_moveStickGuideSwitch.SetActive(false);
				_moveKeyGuide.SetActive(false);
				_attackGuideSteam.SetActive(false);
				_attackGuideKeyBorad.SetActive(false);

				// Picks the PS4 attack guide variant that matches the current button-swap setting,
				// so exactly one of the two is visible.
				if (PS4ButtonBehavior.IsSwappedForPS4Button())
				{
					_attackGuidePS4Swap.SetActive(true);
					_attackGuidePS4.SetActive(false);
				}
				else
				{
					_attackGuidePS4.SetActive(true);
					_attackGuidePS4Swap.SetActive(false);
				}

			}
			else if (GameManager.IsNintendoSwitchPlatform())
			{
				_moveGuide.SetActive(true);
				_moveStickGuide.SetActive(false);
				_moveStickGuideSwitch.SetActive(true);
				_moveKeyGuide.SetActive(false);
				_attackGuideSteam.SetActive(true);
				_attackGuideKeyBorad.SetActive(false);
				_attackGuidePS4.SetActive(false);
				_attackGuidePS4Swap.SetActive(false);
			}
			else
			{
				_moveGuide.SetActive(true);
				_moveStickGuide.SetActive(true);
				_moveStickGuideSwitch.SetActive(false);
				_moveKeyGuide.SetActive(false);
				_attackGuideSteam.SetActive(true);
				_attackGuidePS4.SetActive(false);
				_attackGuidePS4Swap.SetActive(false);
			}

			// The sequence advances right after the guides are chosen, so initialization finishes
			// within this call.
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuStartWait()
		{
		}

		public override void MenuStart()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuIn()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuUpdate()
		{
			// On the first frame the player is read and its start position stored, and the frame
			// ends there, so no distance or button check runs until the next frame.
			if (_playerObject == null)
			{
				_playerObject = GameManager.GetPlayerGameObject(0);
				_startPosition = new Vector3(_playerObject.transform.position.x, _playerObject.transform.position.y, _playerObject.transform.position.z);
				return;
			}
			else
			{
				Vector3 position = new Vector3(_playerObject.transform.position.x,_playerObject.transform.position.y,_playerObject.transform.position.z);
				// The movement guide hides once the player is more than 18 units from the start;
				// for example, moving from (0,0,0) to (15,0,10) gives about 18.03 and hides it.
				if(Vector3.Distance(_startPosition,position) > 18f)
				{
					_moveGuide.SetActive(false);

				}
			}

			// Completion is checked first: when all three buttons have been pressed, the attack
			// guide is turned off each frame and nothing else runs.
			if(_attackGuideBComplete && _attackGuideYComplete && _attackGuideXComplete)
			{
				_attackGuide.SetActive(false);
				return;
			}
			else if(!_moveGuide.activeSelf && !_attackGuide.activeSelf)
			{
				// The attack guide appears only after the movement guide has been hidden, and
				// returning here skips the button checks on the frame it is turned on.
				_attackGuide.SetActive(true);
				return;
			}

			if(_attackGuide.activeSelf)
			{
				// GetButton reads the held state, so holding a button counts; the pad button and
				// its keyboard counterpart set the same flag.
				if (Input.GetButton("Fire Right") || Input.GetButton("Fire Right KeyBoard"))
				{
					_attackGuideXComplete = true;

				}

				if (Input.GetButton("Fire Left") || Input.GetButton("Fire Left KeyBoard"))
				{
					_attackGuideYComplete = true;
				}

				// The center flag uses whichever button GameManager reports as cancel for the
				// current controller.
				if (Input.GetButton(GameManager.GetControllerButtonCancel()) || Input.GetButton("Fire Center KeyBoard"))
				{
					_attackGuideBComplete = true;
				}
			}


			

		}

		public override void MenuEnd()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuOut()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuFinish()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MainMenuOpen()
		{
		}

		public override void MainMenuClose()
		{
		}

		public override void VisibleEnable()
		{
		}
	}
}
