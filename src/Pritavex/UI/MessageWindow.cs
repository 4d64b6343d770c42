/*
 * Writes a message into a TextMeshPro label, either at once or at a set number of letters per
 * second, and waits for the "Decide" button to advance the page. ShowText starts ObservePageEject,
 * which watches input, and ShowTextEffect, which reveals the text; the two share _showTextEffect
 * and _skipShowTextEffect. A Decide press while text is still appearing reveals all of it, and a
 * later press ends the page and runs the callbacks. It also shows the speaker's name and remembers
 * that speaker's id.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Core;
using UnityEngine.Networking;

namespace Pritavex.UI {

	public class MessageWindow : MonoBehaviour {

		/// ウインドウ表示直後にボタンを押しても何も起こらない猶予時間
		private const int COUNT_SAFE_FRAME = 3;
		// メッセージウインドウの見た目
		[SerializeField]
		private CanvasGroup _canvasGroup = null;
		// メッセージウインドウの入力者のテキストコンポーネント
		[SerializeField]
		protected TextMeshProUGUI _nameText;
		// メッセージウインドウのメッセージ文字列のテキストコンポーネント
		[SerializeField]
		protected TextMeshProUGUI _messageText;
		// 入力専用のイベント
		[SerializeField]
		private UnityEvent _onInput;
		private IEnumerator _pageEjectObserver;
		private IEnumerator _showTextEffect;
		private bool _skipShowTextEffect;

		private enum Selector {
			WORDS,
			TAG
		}
		private string _oldCaraId = "";
		public string OldCharaId { get { return _oldCaraId; } }

		private void Awake() {
			_messageText.text = "";
		}

		/// <summary>
		/// ページ送りの購読
		/// </summary>
		private IEnumerator ObservePageEject(UnityAction pageEject) {
			int safeFrame = 0;
			while (true) {
				safeFrame = Mathf.Clamp(safeFrame + 1, 0, COUNT_SAFE_FRAME);
				if (safeFrame >= COUNT_SAFE_FRAME && Input.GetButtonDown("Decide")) {
					if (_showTextEffect == null) {
						break;
					} else {
						_skipShowTextEffect = true;
						// Resetting the count means the press that skipped the effect cannot also
						// end the page; another press is needed at least three frames later.
						safeFrame = 0;
					}
				}
				yield return null;
			}
			_pageEjectObserver = null;
			pageEject?.Invoke();
			_onInput?.Invoke();
		}

		/// <summary>
		/// テキスト表示
		/// </summary>
		public void ShowText(string text, bool immediate, string voiceLabel, UnityAction pageEject, UnityAction completed) {
			// まずページ送りの購読を開始する。
			_pageEjectObserver = ObservePageEject(pageEject);
			StartCoroutine(_pageEjectObserver);
			if (!string.IsNullOrEmpty(voiceLabel)) {
				// Posts the voice label as a Wwise event on the camera's game object.
				AkSoundEngine.PostEvent(voiceLabel, Singleton<CamController>.Instance.Camera.gameObject);
			}
			// テキストを１文字ずつ表示する処理を開始するか判断する
			if (!immediate) {
				_showTextEffect = ShowTextEffect(text, () => {
					// テキストを１文字ずつ表示する処理が完了
					_showTextEffect = null;
					completed?.Invoke();
				});
				StartCoroutine(_showTextEffect);
			} else {
				// テキストを１文字ずつ表示せず即表示
				_messageText.text = text;
				completed?.Invoke();
			}
		}

		/// <summary>
		/// テキスト１文字ずつ表示
		/// </summary>
		private IEnumerator ShowTextEffect(string text, UnityAction done) {
			_skipShowTextEffect = false;
			float timePerLetter = 1f / Singleton<GameManager>.Instance.LettersPerSecond;
			float time = 0;
			bool textEqualCutText = false;
			for (; ;) {
				yield return null;
				if (_skipShowTextEffect) {
					_messageText.text = text;
					break;
				}
				time += TimeManager.RealDeltaTime;
				// e.g. at 20 letters per second each letter takes 0.05 s, so after 0.12 s
				// ceil(2.4) = 3 visible letters are shown.
				int unit = Mathf.CeilToInt(time / timePerLetter);
				textEqualCutText = CutText(text, unit, out string drawText);
				_messageText.text = drawText;
				if (textEqualCutText) {
					break;
				}
			}
			done();
		}

		// <>タグの中は文字数に数えずに、指定した文字数まで切り出す
		private bool CutText(string src, int length, out string result) {
			Selector selector = Selector.WORDS;
			int finText = 0;
			// Characters from "<" through ">" are copied but not counted, so rich-text tags are
			// never cut in half. e.g. "a<b>cd" with length 2 gives "a<b>c" and false; with length
			// 3 it gives the whole string and true.
			for (int counter = 0; finText < src.Length && counter < length; finText++) {
				switch (selector) {
					case Selector.WORDS:
						if(src.Substring(finText, 1) == "<") {
							selector = Selector.TAG;
						} else {
							counter++;
						}
						break;
					case Selector.TAG:
						if (src.Substring(finText, 1) == ">") {
							selector = Selector.WORDS;
						}
						break;
				}
			}
			result = src.Substring(0, finText);
			return (finText == src.Length)? true:false;
		}

		/// <summary>
		/// 名前表示
		/// </summary>
		public void ShowName(string charaId)
		{
			string publicName;
			// The first lookup only checks whether such an entity exists; the name then comes from
			// a second call with other flags, or from the character master table when there is
			// none.
			if (Singleton<GameManager>.Instance.GetHumanEntity(charaId, false, false) != null) {
				publicName = Singleton<GameManager>.Instance.GetHumanEntity(charaId, true, false).PublicName;
			} else {
				publicName = Singleton<MasterManager>.Instance.Characters.Find(charaId).PublicName;
			}
			_nameText.text = publicName;
			// MessageController compares this id with the next speaker's to decide whether to
			// clear the name.
			_oldCaraId = charaId;
		}

		/// <summary>
		/// 名前プレート表示切替
		/// </summary>
		public void SetActiveNamePlate(string charaId)
		{
			// The whole plate, which is the label's parent, is hidden when no speaker id is given.
			_nameText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(charaId));
		}

		/// <summary>
		/// 名前非表示
		/// </summary>
		public void ClearName()
		{
			_nameText.text = "";
		}

		/// <summary>
		/// テキスト非表示
		/// </summary>
		public void ClearText()
		{
			_messageText.text = "";
		}

		/// <summary>
		/// 話者ID初期化
		/// </summary>
		public void ClearOldCaraId()
		{
			_oldCaraId = "";
		}
	}
}
