/*
 * Plays a map name banner. Show writes the quest name and a floor label, then starts a coroutine.
 * The coroutine waits three frames and raises the Animator's Show flag. It keeps the banner up for
 * five real-time seconds, lowers the flag and waits for the playing state to finish. It then
 * invokes the completion callback and deactivates the object. _currentHierarchy remembers the last
 * floor written, so showing the same floor again leaves that label alone.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using TMPro;
using Dogs.Core;
using Garvaren.Core;
using Garvaren.Master;
using Dogs.Master;

namespace Garvaren.UI
{
	/// <summary>
	/// マップ名表示アニメーションを制御するクラス
	/// </summary>
	public class MapNameController : MonoBehaviour
	{

		/// <summary>
		/// AnimatorController
		/// </summary>
		[SerializeField] Animator _animator;
		[SerializeField] TMPro.TextMeshProUGUI _mapName;
		[SerializeField] TMPro.TextMeshProUGUI _subName;

		/// <summary>
		/// int.MinValue matches no real floor, so the first ChangeMap always writes the floor
		/// label.
		/// </summary>
		private int _currentHierarchy = int.MinValue;

		/// <summary>
		/// 強制的にObjectを非表示にする。
		/// ゲームプレイ終了時に使用する
		/// </summary>
		public void ForceDisable ()
		{
			this.gameObject.SetActive (false);
		}

		/// <summary>
		/// Questidとフロア数を入力し、テキスト表示を行う
		/// </summary>
		/// <param name="questId"> Quest.csvのIDを入力</param>
		/// <param name="floorCount">　フロア表示に使用するフロア番号</param>
		private void ChangeMap (string questId, int floorCount)
		{

			// Activating first lets the coroutine that Show starts next run on this object.
			this.gameObject.SetActive(true);

			// Any failure, such as an unknown quest id, is swallowed here, and both labels keep
			// their previous text.
			try
			{
				MmQuest.Param targetQuestData = MasterManager.MmQuests.Find(questId);

				// The name is written only when it differs from the text already shown.
				if ((string)targetQuestData.QuestName != _mapName.text)
				{
					this._mapName.SetText((string)targetQuestData.QuestName);
				}
				
				if(floorCount != _currentHierarchy)
				{
					// For example, floor 3 is shown as "3F".
					this._subName.SetText(string.Format("{0}F", floorCount));
					_currentHierarchy = floorCount;
				}
				

			}
			catch (IdNotFoundException)
			{}
			catch (System.Exception)
			{}


		}


		/// <summary>
		/// コントローラを起動し、アニメーションを開始する
		/// </summary>
		/// <param name="questId">Quest.csvのIDを入力</param>
		/// <param name="floorCount">フロア表示に使用するフロア番号</param>
		/// <param name="completed">アニメーション終了後に呼ばれるコールバック</param>
		public void Show (string questId, int floorCount, UnityAction completed)
		{
			try
			{
				// An empty quest id skips the text update, but the animation still plays with
				// whatever text is already set.
				if (!string.IsNullOrEmpty(questId))
				{
					ChangeMap(questId, floorCount);

				}
				StartCoroutine(StartAnimation(completed));
			}
			catch(System.Exception)
			{
				// If starting fails, the callback still runs, so the caller is not left waiting
				// for a completion that never comes.
				if (completed != null)
				{
					completed.Invoke();
				}
			}

		}


		private IEnumerator StartAnimation (UnityAction completed)
		{
			// Waits three frames before raising the Show flag.
			for (int i = 0; i < 3; i++)
			{
				yield return null;
			}

			yield return StartShow(null);

			// A real-time wait, so the banner stays up for five seconds whatever Time.timeScale
			// is.
			yield return new WaitForSecondsRealtime(5);

			yield return StartHide();

			if (completed != null)
			{
				completed.Invoke();
			}
			
			// The callback runs before deactivation. Deactivating the object also ends any
			// coroutines running on it.
			this.ForceDisable();

		}

		/// <summary>
		/// アニメーションで表示させるコルーチン
		/// </summary>
		/// <param name="completed"></param>
		/// <returns></returns>
		private IEnumerator StartShow (UnityAction completed)
		{

			yield return null;

			_animator.SetBool("Show", true);

			if (completed != null)
			{
				completed.Invoke();
			}
		}

		private IEnumerator StartHide ()
		{
			yield return null;

			_animator.SetBool("Show", false);

			// One frame lets the Animator leave the shown state. Layer 0's normalizedTime is then
			// polled until the current state has played through once.
			yield return null;

			while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				yield return null;
			}
		}

		
	}
}
