/*
 * Shows one message from the master table in one of several animated windows, chosen by the
 * message's type, and also opens choice lists and closes the windows. ShowMessage fills in
 * variables and sets the animator's integer "Type" parameter to pick a window. For most types it
 * then waits in WaitAnimation until the animator reaches that window's steady state, and only then
 * writes the text. The window's ShowText receives the caller's page callback. CloseMessage sets
 * Type back to 0 and reports once the "closed" state is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.Events;

using Pritavex.Core;
using Pritavex.Master;


namespace Pritavex.UI {

	public class MessageController
		: Singleton<MessageController>
	{
		// メッセージ表示パラメーター
		private const int PARAMETER_TYPE_CLOSED = 0;
		/// <summary>
		/// Values written to the animator's integer parameter "Type"; each one selects one window's
		/// open animation.
		/// </summary>
		private const int PARAMETER_TYPE_SYSTEM_WINDOW = 1;
		private const int PARAMETER_TYPE_TALK_WINDOW = 2;
		private const int PARAMETER_TYPE_SYSTEM_TRANSPARENT = 3;
		private const int PARAMETER_TYPE_CALL_UP = 4;
		private const int PARAMETER_TYPE_CALL_BOTTOM = 5;
		private const int PARAMETER_TYPE_TUTORIAL_IMAGE = 6;
		private const int PARAMETER_TYPE_TUTORIAL_DEFAULT = 7;
		private const int PARAMETER_TYPE_TERMINAL = 8;
		[SerializeField]
		private MessageWindow _talkWindow = null;
		[SerializeField]
		private MessageWindow _systemWindow = null;
		[SerializeField]
		private MessageWindow _systemTransparentWindow = null;
		[SerializeField]
		private CallMessageWindow _callWindow = null;
		[SerializeField]
		private TutorialMessageWindow _tutorialWindow = null;
		[SerializeField]
		private Animator _animator = null;
		[SerializeField]
		private SelectionWindow _selection = null;
		[SerializeField]
		private NextController _talkNext;
		[SerializeField]
		private NextController _callNext;

		/// <summary>
		/// メッセージ表示
		/// </summary>
		public void ShowMessage(string msgId, UnityAction pageEjectCallback)
		{
			string message = TextUtils.GetMessage(msgId);
			// Placeholders such as <1> are filled from the game's message variables before any
			// window is picked.
			string textMessage = TextBuilder(message, Singleton<GameManager>.Instance.MessageVariables);
			MmMessageText.Param mmMsg = Singleton<MasterManager>.Instance.MessageTexts.Find(msgId);
			switch (mmMsg.MsgType) {
				case MmMessageText.MsgType.TALK:
					_talkWindow.SetActiveNamePlate(mmMsg.CharacterId);
					_animator.SetInteger("Type", PARAMETER_TYPE_TALK_WINDOW);
					// The name is cleared only when the speaker changes, so consecutive lines from
					// the same character keep the name on screen.
					if (mmMsg.CharacterId != _talkWindow.OldCharaId) {
						_talkWindow.ClearName();
					}
					_talkWindow.ClearText();
					_talkNext.HideNext();
					StartCoroutine(WaitAnimation("keepTalkWindow", () => {
						// そこに誰がいるか教える
						if (!string.IsNullOrEmpty(mmMsg.CharacterId)) {
							_talkWindow.ShowName(mmMsg.CharacterId);
						}
						// テキストを表示する
						_talkWindow.ShowText(textMessage, false, mmMsg.VoiceLabel, pageEjectCallback, () => {
							_talkNext.ShowNext();
						});
					}));
					break;
				case MmMessageText.MsgType.SYSTEM:
				// Any type not listed falls through to the plain system window, just as SYSTEM
				// does.
				default:
					_animator.SetInteger("Type", PARAMETER_TYPE_SYSTEM_WINDOW);
					_systemWindow.ClearText();
					StartCoroutine(WaitAnimation("keepSystemWindow", () => {
						// テキストを表示する
						_systemWindow.ShowText(textMessage, false, mmMsg.VoiceLabel, pageEjectCallback, null);
					}));
					break;
				case MmMessageText.MsgType.SYSTEM_TRANSPARENT:
					_animator.SetInteger("Type", PARAMETER_TYPE_SYSTEM_TRANSPARENT);
					_systemTransparentWindow.ClearText();
					StartCoroutine(WaitAnimation("keepSystemTransparentWindow", () => {
						// テキストを表示する
						_systemTransparentWindow.ShowText(textMessage, false, mmMsg.VoiceLabel, pageEjectCallback, null);
					}));
					break;
				case MmMessageText.MsgType.CALL_UP:
					_animator.SetInteger("Type", PARAMETER_TYPE_CALL_UP);
					_callWindow.ClearText();
					_callNext.HideNext();
					StartCoroutine(WaitAnimation("keepCallUpWindow", () => {
						// terminalの向こう側の情報を表示する
						_callWindow.ShowImage(msgId, (bool replaced) => {
							// テキストを表示する
							_callWindow.ShowText(textMessage, false, mmMsg.VoiceLabel, pageEjectCallback, () => {
								_callNext.ShowNext();
							});
						});
					}));
					break;
				case MmMessageText.MsgType.CALL_BOTTOM:
					_animator.SetInteger("Type", PARAMETER_TYPE_CALL_BOTTOM);
					_callWindow.ClearText();
					StartCoroutine(WaitAnimation("keepCallBottomWindow", () => {
						// terminalの向こう側の情報を表示する
						_callWindow.ShowImage(msgId, (bool replaced) => {
							// テキストを表示する
							_callWindow.ShowText(textMessage, false, mmMsg.VoiceLabel, pageEjectCallback, null);
						});
					}));
					break;
				case MmMessageText.MsgType.TUTORIAL:
					_tutorialWindow.ClearText();
					// The tutorial image is loaded first; the animator is switched and the text
					// written only inside its callback.
					_tutorialWindow.ShowImage(msgId, (bool replaced) => {
						_tutorialWindow.SetTitle(msgId);
						_tutorialWindow.SetPage(msgId);
						_tutorialWindow.ShowText(textMessage, false, mmMsg.VoiceLabel, pageEjectCallback, null);
						_animator.SetInteger("Type", PARAMETER_TYPE_TUTORIAL_DEFAULT);
						StartCoroutine(WaitAnimation("keepTutorialWindow", () => { }));
					});
					break;
			}
			StartCoroutine(WaitAnimation("closed"));
		}

		private IEnumerator WaitAnimation(string finalState, UnityAction done = null) {
			// Without this delay, the state left over from the previous message could match
			// finalState at once, before the new Type value has started a transition.
			yield return new WaitForSecondsRealtime(0.1f);
			yield return new WaitWhile(()=> !_animator.GetCurrentAnimatorStateInfo(0).IsName(finalState));
			done?.Invoke();
		}

		/// <summary>
		/// メッセージ非表示
		/// </summary>
		public void CloseMessage(UnityAction done)
		{
			_animator.SetInteger("Type", PARAMETER_TYPE_CLOSED);
			StartCoroutine(WaitAnimation("closed", () => done?.Invoke()));
		}

		/// <summary>
		/// コールウィンドウ画像非表示
		/// </summary>
		public void ClearCallImage()
		{
			_callWindow.ClearImage();
		}

		/// <summary>
		/// チュートリアルウィンドウ画像非表示
		/// </summary>
		public void ClearTutorialImage()
		{
			_tutorialWindow.ClearImage();
		}

		/// <summary>
		/// メッセージウィンドウ話者ID非表示
		/// </summary>
		public void ClearTalkCaraId()
		{
			_talkWindow.ClearOldCaraId();
		}

		public void ShowSelection(string[] msgIds, UnityAction<int> callback)
		{
			List<string> selectList = new List<string>();
			foreach (string msgId in msgIds) {
				selectList.Add(TextUtils.GetMessage(msgId));
			}
			_selection.Open(selectList.ToArray(), callback);
		}

		public string TextBuilder(string message, Dictionary<int, string> strDict = null) {
			if (strDict == null) {
				return message;
			}
			while (true) {
				// Finds the first "<digit>" token on each pass; only a single digit matches, so
				// "<12>" is left as it is.
				string regex = Regex.Match(message, @"<[0-9]>").Value;
				if (string.IsNullOrEmpty(regex)) {
					break;
				}
				// e.g. "Hi <1>" with {1: "Ann"} reads 1 from "<1>" and gives "Hi Ann"; Replace
				// swaps every copy of that token at once. A digit with no entry in the dictionary
				// throws KeyNotFoundException.
				string replaceStr = strDict[int.Parse(regex.Substring(1, 1))];
				message = message.Replace(regex, replaceStr);
			}
			return message;
		}
	}
}
