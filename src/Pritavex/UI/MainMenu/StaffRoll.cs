/*
 * Plays a timed credits sequence. Open instantiates the StaffRollRoot prefab from Resources,
 * stores it as the shared instance, and Init splits the total time evenly across the sheet
 * prefabs. After StartStaffRoll, Update waits out startWaitTime, then hides the current sheet and
 * shows the next each time its share runs out. After the last sheet it shows the true or fake
 * ending object and starts WaitFinishTime. That coroutine waits, then waits for Decide, fades to
 * black and sets the flag IsFinish reports.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Pritavex.Core;
using UnityEngine.SceneManagement;

namespace Pritavex.UI.MainMenu
{
	public class StaffRoll : MenuRoot
	{
		// 開始前のウエイト
		[SerializeField, Header("開始前のウエイト")]
		private float startWaitTime = 1.0f;

		// スタッフロールで表示するプレハブリスト
		[SerializeField, Header("スタッフロールで表示するプレハブ")]
		private GameObject[] _prefabArray;
		// フェイクエンディング用の文字列プレハブ
		[SerializeField, Header("フェイクエンディング用")]
		private GameObject _prefabFakeEnd;
		// トゥルーエンディング用
		[SerializeField, Header("トゥルーエンディング用")]
		private GameObject _prefabTrueEnd;

		// TrueEnd/FakeEndのウエイト
		[SerializeField, Header("TrueEndのウエイト")]
		private float trueEndWaitTime = 1.0f;
		[SerializeField, Header("FakeEndのウエイト")]
		private float fakeEndWaitTime = 1.0f;

		// プレハブの表示系リスト
		private List<StaffRollSheet> _listStaffRollSheet = new List<StaffRollSheet>();

		// スタッフロールの再生速度----インスペクタで指定はできない
		[SerializeField, Header("全体の秒数")]
		private float	TOTAL_TIME;
		/// <summary>
		/// Static, so it is shared by every instance; Open sets it before Init divides by it.
		/// </summary>
		public static float _playSpeed = 1.0f;

		// 全体ウエイト
		private float _waitTime;

		// スタッフロールを呼び出したときにオープンされる
		public static StaffRoll Open( float fastForwardSpeed, bool trueEnding = true)
		{
			// インスタンスの生成
			GameObject prefab = Resources.Load<GameObject>("Prefabs/Common/StaffRollRoot");
			_instance = GameObject.Instantiate( prefab).GetComponent<StaffRoll>();

 			_playSpeed = fastForwardSpeed;
			_trueEndingFlag = trueEnding;
			_instance.Init();

			return _instance;
		}

		// シート数を管理し、次のシートの処理をするために使用する
		private int	_sheetCount;

		// 実行検査
		private bool	_playing;

		// 終了検査した際に立てるフラグ
		private bool	_finishFlag;
		public static StaffRoll _instance;
		private bool _keyWaitFlag;
		private bool _fadeStartFlag;
		public static bool _trueEndingFlag = true;

		private class StaffRollSheet
		{
			public GameObject	sheet;
			public float		time;
		}

		// 初期化処理
		protected override void Init()
		{
			// シートリストをクリアして初期化
			_listStaffRollSheet.Clear();
			for (int i = 0; i < _prefabArray.Length; i++)
			{
				StaffRollSheet data = new StaffRollSheet();
				// For example, TOTAL_TIME 60, speed 2 and three sheets give each sheet 10 seconds.
				data.time = TOTAL_TIME / _playSpeed / _prefabArray.Length;
				data.sheet = _prefabArray[i];
				_listStaffRollSheet.Add( data); 
			}
			
			if( _prefabTrueEnd != null)
			{
				_prefabFakeEnd.SetActive( false);
				_prefabTrueEnd.SetActive( false);
			}

			// 初期値はこうしておく
			_waitTime = _listStaffRollSheet[0].time;
			_sheetCount = 0;
			_finishFlag = false;
			_skipFlag = false;
		}

		// 再生開始のトリガー
		public void StartStaffRoll()
		{
			_playing = true;
		}

		// 終了検査関数
		public bool IsFinish()
		{
			return _finishFlag;
		}

		private bool _skipFlag;

		// 毎フレーム処理
		void Update()
		{
			// 決定ボタンが押されたら、次のフェードを始める
			if (_keyWaitFlag)
			{
				if (Input.GetButtonDown("Decide"))
				{
					this._fadeStartFlag = true;
				}
			}

			// キャンセルを押したらすぐに終了する-----再生速度を最高にすればいい
			if( Input.GetButtonDown( "Cancel" ))
			{
				for (int i = 0; i < _listStaffRollSheet.Count; i++)
				{
					_listStaffRollSheet[i].time = 0.0f;
					// Zeroing _waitTime makes the current sheet end on the next played frame, and
					// the zeroed durations advance the rest about one per frame. Cancel is read
					// before the _playing check, so it also takes effect before StartStaffRoll.
					this._waitTime = 0.0f;
					this._skipFlag = true;
				}
			}

			// スタートコールされていない場合は処理しない
			if( _playing == false)
				return ;

			// フレーム加算
			float deltaTime = Time.unscaledDeltaTime;
			// Unscaled time keeps the roll running while Time.timeScale is zero.
			this.startWaitTime -= deltaTime;

			if (startWaitTime > 0f)
			{
				return;
			}
			// Pinned below zero so the start delay stays passed on later frames.
			this.startWaitTime = -1.0f;

			// フレーム加算
			this._waitTime -= deltaTime;
			if( this._waitTime < 0.0f)
			{
				// The sheet that just finished is hidden before the next one is shown.
				_listStaffRollSheet[_sheetCount].sheet.SetActive( false);
				_sheetCount++;
				if( _listStaffRollSheet.Count > _sheetCount) 
				{
					_waitTime = _listStaffRollSheet[_sheetCount].time;
					_listStaffRollSheet[_sheetCount].sheet.SetActive( true);
				}
				else
				{
					// TrueEndとFakeEndを表示
					if( _trueEndingFlag)
					{
						if( _prefabTrueEnd != null)
						{
							_prefabTrueEnd.SetActive( true);
						}
					}
					else
					{
						if( _prefabFakeEnd != null)
						{
							_prefabFakeEnd.SetActive( true);
						}
					}
					// 終了チェックを行う
					if( _playing == true)
					{
						// _playing is checked before it is cleared, so the coroutine starts only
						// once.
						StartCoroutine("WaitFinishTime");
					}
					_playing = false;
				}
			}

		}

		// ウェイト終了での処理
		IEnumerator WaitFinishTime()
		{
			float endWaitTime = 0.0f;
			
			// どっちのウエイトを使うかで分岐
			if( _trueEndingFlag)
			{
				endWaitTime = this.trueEndWaitTime;
			}
			else
			{
				endWaitTime = this.fakeEndWaitTime;
			}

			// 終了待ち
			while (endWaitTime > 0f)
			{
				endWaitTime -= Time.unscaledDeltaTime;
				yield return null;
			}

			// The bell sound event is posted only when the fake ending object is showing.
			if (_prefabFakeEnd != null && _prefabFakeEnd.activeSelf)
				AkSoundEngine.PostEvent("SE_EVT_FAKEEND_BELL", CamController.Instance.Camera.gameObject);

			// キー待ち
			this._keyWaitFlag = true;
			// Update sets _fadeStartFlag when Decide is pressed, but only after _keyWaitFlag has
			// been raised above.
			while (!_fadeStartFlag)
			{
				yield return null;
			}

			// UnscaleTimeだとフェードアウト失敗する
			FadeSystem.Instance.FadeOut(1f, Color.black);
			// 1.5 seconds of unscaled waiting covers the one-second fade before the roll reports
			// finished.
			float fadeWait = 1.5f;
			while (fadeWait > 0f)
			{
				fadeWait -= Time.unscaledDeltaTime;
				yield return null;
			}

			// Callers poll IsFinish to see this flag.
			this._finishFlag = true;
			yield return null;
		}

		protected override void OnDestroy()
		{
		}
	} 
}
