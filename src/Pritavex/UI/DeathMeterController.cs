/*
 * Shows queued death-meter changes one at a time in a HUD that slides in, counts from the old
 * value to the new one, holds, then slides out. SetDeathMeter appends a request and may show it at
 * once. Otherwise Update starts the front entry once user control is unlocked, neither clock is
 * stopped and nothing is showing. Each show runs a chain of coroutines whose last step removes the
 * front entry and starts the next, while _nowDispFlag marks the chain as busy.
 */
using TMPro;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Pritavex.UI.MainMenu;
using Pritavex.Core;
using System.Collections.Generic;
using System.Collections;

namespace Pritavex.UI {
    /// <summary>
    /// デスメーターの表示コントローラー
    /// </summary>
	public class DeathMeterController : Singleton<DeathMeterController> {
		[System.Serializable]
		private class Hud
		{
			public Animator animator;
			public TextMeshProUGUI textMeh;
		}

        /// <summary>
        /// 数値の増減アニメーションを行うプロパティ
        /// </summary>
        private struct DeathMeterValue
		{
		    public int fluctuations;
		    public int currentDeathMeter;
		}

		// 表示後キャラの動きを止めないためのアニメーション指示 タイミング
		private const float WAIT_FOR_GAUGEUP = 3.5f;

		// カウントアップ、カウントダウンをする際の速度
		private const float GAUGEUP_SPEED = 0.05f;

		[SerializeField] private UiCameraController _uiCamera;

        [SerializeField] private Image _deathMeterImage;
		[SerializeField] private float KEEP_SHOW_TIME;
		[SerializeField] private float WAIT_FOR_SLIDEOUT;
		[SerializeField] private Hud _showHud;

		/// 現在デスメーターの表示をしているかどうか
		private bool _nowDispFlag;

		/// デスメーターの表示中に受け取った、表示要求の値を数値を記憶しておくリスト
		private List<DeathMeterValue> _deathMeterQueue = new List<DeathMeterValue>();

		// PauseManagerのイベント全解除でコルーチンを強制終了する時用の変数
		private int _deathMeterVariable = 100;
		/// <summary>
		/// Holds the unclamped sum of the last shown request, and a request with the same sum is
		/// dropped unshown. Starting at -1 means a first request is shown unless its sum is -1.
		/// </summary>
		private int _lastValueBackup = -1;
		/// <summary>
		/// When false, the count jumps straight to the target in one step instead of moving by one
		/// each tick.
		/// </summary>
		private bool _meterAnimation = true;
		private bool _limitOver;

		/// <summary>
		/// 各種情報クリア
		/// </summary>
		public void CleanUp() { 
			StopAllCoroutines();
			_deathMeterQueue.Clear();

			// Turning off state keeping, then disabling and re-enabling the animator, sends it
			// back to its default state, so a HUD stopped mid-slide does not stay on screen.
			_showHud.animator.keepAnimatorControllerStateOnDisable = false;
			_showHud.animator.enabled = false;
			_showHud.animator.enabled = true;

			_nowDispFlag = false;
		}

        private void Update() {
			// PauseManager無しでコルーチンを終了した時にキューだけのこっているかもしれないので、もしキューが一つでも残っていたら表示
			// 表示要求をするとき、まだ前の表示処理が終わっていなかった時は、キューに数値を記録。終わった時にキューをチェックし、現処理を続ける。
			// ユーザーコントロールがＯＦＦの間は表示しない（キューは表示しなくて良い） MCS-3160 2018.5.2
			if ( ( ( GameManager.Instance.IsUserControlLocked == false ) ) &&
				 TimeManager.SystemTime.IsStopped == false &&
				 TimeManager.InGameTime.IsStopped == false &&
				 (!_nowDispFlag) &&
				 (_deathMeterQueue.Count > 0))
			{
				ShowDeathMeter( _deathMeterQueue[0].fluctuations, _deathMeterQueue[0].currentDeathMeter);
			}
		}

		/// <summary>
		/// メーター出現中か
		/// </summary>
		public bool IsDisp() {
			return _nowDispFlag;
		}

		/// <summary>
		/// 表示要求を送るだけ パラメータ
		/// </summary>
		/// <param name="fluctuations">変動値</param>
		/// <param name="currentDeathMeter">現在のデスメーター</param>
		/// <param name="show_now">ただちに表示</param>
		/// <param name="limitOver">リミットを超えている</param>
		public void SetDeathMeter( int fluctuations, int currentDeathMeter, bool show_now = false, bool limitOver = false)
		{
			// This single field is read when the next HUD is shown, so it applies to whichever
			// queued entry Show handles next, not necessarily the entry added by this call.
			_limitOver = limitOver;

			DeathMeterValue deathMeterValue;
			deathMeterValue.fluctuations = fluctuations;
			deathMeterValue.currentDeathMeter = currentDeathMeter;
			
			_deathMeterQueue.Add( deathMeterValue);

			// 表示要求中 ここで終了。
			if ( _nowDispFlag) {
				return;
			}
			// 表示要求が無い ここで終了
			if ( _deathMeterQueue.Count == 0) {
				return;
			}
			else {
				// 表示要求
				if ( show_now) {
					// Without show_now, the entry waits for Update, which also checks user control
					// and both clocks.
					ShowDeathMeter( _deathMeterQueue[0].fluctuations, _deathMeterQueue[0].currentDeathMeter);
				}
			}
		}

		/// <summary>
		/// デスメーターを表示する
		/// </summary>
		/// <param name="fluctuations">変動値</param>
		/// <param name="currentDeathMeter">現在のデスメーター</param>
		private void ShowDeathMeter( int fluctuations, int currentDeathMeter)
		{
			if( _lastValueBackup != ( currentDeathMeter + fluctuations) )
			{
				/// キューを消して、デスメーターのオブジェクトを表示していく。
				//	コルーチンなどをはさみながら、アニメーションをさせる。
				//	表示が終わったら、Falseに直す。

				_nowDispFlag = true;
				_lastValueBackup = ( currentDeathMeter + fluctuations);

				ReserveShowHud( fluctuations, currentDeathMeter);
			}
			else
			{
				// On a duplicate result, the entry is dropped and the next one is tried directly,
				// so a run of equal sums is consumed in a single call.
				_deathMeterQueue.RemoveAt( 0);

				if ( _deathMeterQueue.Count == 0) {
					_deathMeterQueue.Clear();
					_nowDispFlag = false;

				}
				else
				{
					ShowDeathMeter( _deathMeterQueue[0].fluctuations, _deathMeterQueue[0].currentDeathMeter);
				}
			}
		}

		/// <summary>
		/// 表示をする
		/// </summary>
		/// <returns>The show hud.</returns>
		/// <param name="fluctuations">Fluctuations.</param>
		/// <param name="currentDeathMeter">Current death meter.</param>
		public void ReserveShowHud( int fluctuations, int currentDeathMeter)
		{
			Show( fluctuations, currentDeathMeter);
		}

		private void Show( int fluctuations, int currentDeathMeter)
		{
			int minValue = 1;
			int maxValue = 99;

			/// MCS-2130(ウォンテッド討伐_カラミダ強襲)のイベントスタートによるデスメーター減算を防止
			string flagName = "F_WANTED_KILLED_CATASTROPUS";
			if( GameManager.Instance.GetIntegerFlag( flagName) > 0)
			{	/// フラグがONなので、Deathmeter最低数値を0に変更
				minValue = 0;
			}
			if (_limitOver) {
				maxValue = 100;
			}
			// The target is clamped to 1..99, with 0 allowed once the flag is set and 100 when
			// limitOver was given; for example, 98 plus 5 without limitOver gives 99.
			_deathMeterVariable = Mathf.Clamp( currentDeathMeter + fluctuations, minValue, maxValue);

			_showHud.textMeh.text = currentDeathMeter.ToString();
            _deathMeterImage.fillAmount = currentDeathMeter / 100f;
            _showHud.animator.SetTrigger( "SlideIn");

			StartCoroutine( GaugeUpAnimation( currentDeathMeter, fluctuations));
		}
			
		/// <summary>
		/// デスメーターを数値を足した後の値に上下移動させるアニメーション
		/// </summary>
		/// <param name="currentDeathMeter">Current death meter.</param>
		/// <param name="fluctuations">Fluctuations.</param>
		IEnumerator GaugeUpAnimation( int currentDeathMeter, int fluctuations)
		{
			_showHud.animator.SetBool( "GaugeUp", true);
            yield return new WaitForSecondsRealtime(WAIT_FOR_GAUGEUP);
			int deathMetter = currentDeathMeter;

			// Direction comes from the sign of fluctuations, not from the clamped target, so if
			// clamping moves the target the other way the loop does not run; for example, current
			// 0 with fluctuation -1 gives target 1, and the display stays at 0.
			if( fluctuations < 0)
			{
				while( _deathMeterVariable < deathMetter)
				{
					// The count moves one step every 0.05 real seconds: 40 with -3 reaches 37 in
					// three steps, about 0.15 seconds after the 3.5 second wait.
					yield return new WaitForSecondsRealtime( GAUGEUP_SPEED);

					if( _meterAnimation == false)
					{
						deathMetter = _deathMeterVariable;
					}
					else
					{
						deathMetter--;
					}

					_showHud.textMeh.text = deathMetter.ToString();
					_deathMeterImage.fillAmount = deathMetter / 100f;
					AkSoundEngine.PostEvent( "ZMETER_Count", CamController.Instance.Camera.gameObject);
				}
			}
			else
			{
				while( _deathMeterVariable > deathMetter)
				{
					yield return new WaitForSecondsRealtime( GAUGEUP_SPEED);

					if( _meterAnimation == false)
					{
						deathMetter = _deathMeterVariable;
					}
					else
					{
						deathMetter++;
					}
                
					_showHud.textMeh.text = deathMetter.ToString();
					_deathMeterImage.fillAmount = deathMetter / 100f;
					AkSoundEngine.PostEvent( "ZMETER_Count", CamController.Instance.Camera.gameObject);
				}
			}

			_showHud.animator.SetBool( "GaugeUp", false);

			StartCoroutine( KeepShow());
		}

		/// <summary>
		/// デスメーターを倍率分数秒の間出現させた後にスライドアウトさせる
		/// </summary>
		IEnumerator KeepShow()
		{
			// Realtime waits keep these timings independent of Time.timeScale.
			yield return new WaitForSecondsRealtime( KEEP_SHOW_TIME);

			StartCoroutine( SlideOutAnimation());
		}

		IEnumerator SlideOutAnimation()
		{
			_showHud.animator.SetTrigger( "SlideOut");
			yield return new WaitForSecondsRealtime( WAIT_FOR_SLIDEOUT);
			
			HideCompleted();
		}

		/// <summary>
		/// 表示を完了
		/// </summary>
		private void HideCompleted()
		{
			// Removes the entry that was just shown. The front entry stays in the list for the
			// whole show, which is why Update and the duplicate check read index 0.
			_deathMeterQueue.RemoveAt( 0);

			if ( _deathMeterQueue.Count == 0) {
				_nowDispFlag = false;
				_deathMeterQueue.Clear();

			}
			else
			{
				ShowDeathMeter( _deathMeterQueue[0].fluctuations, _deathMeterQueue[0].currentDeathMeter);
			}
		}

		/// <summary>
		/// デスメーターのアニメーションのオンオフ
		/// </summary>
		/// <param name="setFlag">If set to <c>true</c> set flag.</param>
		public void SetDeathMeterAnimation( bool setFlag)
		{
			_meterAnimation = setFlag;
		}
	}
}
