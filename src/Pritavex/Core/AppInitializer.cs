/*
 * Boot sequence: on start it clears the listed font assets and runs Load as an async job. Load
 * instantiates the persistent system prefabs and, if needed, the GameManager scene. Start waits
 * for that job and for the company logo to finish, then fades out and loads the Title scene. Each
 * step in Load waits for the previous load to complete, so later prefabs can rely on earlier ones
 * being present.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using Pritavex.UI;
using Pritavex.Library;
using Pritavex;
using System.Collections.Generic;
using TMPro;

namespace Pritavex.Core
{
	public class AppInitializer : MonoBehaviour
	{
		/// <summary>
		/// Set only by the done callback that Start passes to LoadEssentials; Start polls it each
		/// frame with WaitUntil.
		/// </summary>
		bool m_load_finish = false;

		[SerializeField]
		private List<TMP_FontAsset> _fontAssetsToClearOnAppStart;
		
		private IEnumerator Start()
		{
			_fontAssetsToClearOnAppStart.ForEach(x => x.ClearFontAssetData());
			LoadEssentials(() => { m_load_finish = true; });
			yield return new WaitUntil(() => m_load_finish == true);
			yield return new WaitUntil(() => CompanyLogo.IsEnd() == true);

			SceneFadeManager.FadeOut(0f);
			SceneManager.LoadScene("Title");
		}
		public static void LoadEssentials(Action done)
		{
			Utils.Async(Load(done), false, null, "[Load Essentials]");
		}

		private static void DisableDiagnosticEventCollector()
		{
			var eventCollectorGameObject = GameObject.Find("EventCollector");
			if (eventCollectorGameObject != null)
			{
				// デバッグ用のイベントコレクタを無効化
				eventCollectorGameObject.SetActive(false);
			}
		}

		static internal IEnumerator Load(Action done)
		{
			//----------------------
			// Rewired 起動
			//----------------------
			yield return LoadAssetBundle("RewiredInputManager", "[Rewired Input Manager]");
			// Raised as soon as the input manager prefab exists, before the remaining loads run.
			CompanyLogo._input_init = true;
			//----------------------
			// ゲーム抽象クラス
			//----------------------
			yield return LoadAssetBundle("SystemScripts", "[System Scripts]");

			//----------------------
			// カメラ
			//----------------------
			yield return LoadAssetBundle("CamController", "[Cam Controller]");

			//----------------------
			// ゲーム総合管理
			//----------------------
			if (UnityEngine.Object.FindObjectOfType<GameManager>() == null)
			{
				// The GameManager scene is added only when no GameManager exists yet, so running
				// Load again does not add a second one.
				yield return SceneManager.LoadSceneAsync("GameManager", LoadSceneMode.Additive);
			}

			DisableDiagnosticEventCollector();

			yield return new WaitUntil(() => CompanyLogo.IsEnd() == true);

			done();
		}

		static internal IEnumerator LoadAssetBundle(string key, string name)
		{
			var al = AssetUtils.LoadAsset<GameObject>(key, (GameObject asset) =>
			{
				var gameObj = Instantiate(asset);
				// Kept across scene loads, so the Title load at the end of Start does not remove
				// the instance.
				DontDestroyOnLoad (gameObj);
				gameObj.name = name;
			}, newLoadOption: true);

			yield return al.WaitLoading();
		}
	}

}
