/*
 * Boots the application from a startup component: Start clears cached font data, runs
 * InitApplication, waits for the company logo to end, fades out and loads the Title scene.
 * InitApplication builds the persistent managers in a fixed order. It waits first for master data
 * and later for save data, because later steps read both. It then loads the Menu scene additively
 * and applies the stored volumes before raising IsReady.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dogs.Fx;
using Dogs.Master;
using Dogs.DLC;
using Garvaren.Core;
using Garvaren.Fx;
using Garvaren.Library;
using Garvaren.UI;
using UnityEngine.Events;

namespace Dogs.Core
{
	/// <summary>
	/// アプリケーション初期化管理
	/// </summary>
	public class AppInitializer : MonoBehaviour
	{
		/// <summary>
		/// Set only at the end of InitApplication, so polling it tells other code that the managers
		/// and the Menu scene have been created.
		/// </summary>
		public static bool IsReady { get; private set; }

		[SerializeField]
		private List<TMP_FontAsset> _fontAssetsToClearOnAppStart;

		/// <summary>
		/// マネージャーインスタンスの生成
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		private static T CreateManagerInstance<T>() where T : MonoBehaviour
		{
			// Each manager gets its own GameObject named in brackets, e.g. "[SaveManager]", kept
			// alive across scene loads.
			var manager = new GameObject($"[{typeof(T).Name}]").AddComponent<T>();
			DontDestroyOnLoad(manager.gameObject);
			manager.gameObject.isStatic = true;
			return manager;
		}

		/// <summary>
		/// アプリケーション初期化
		/// </summary>
		private static IEnumerator InitApplication()
		{
			new MasterManager();
			// Master data must finish loading before GlobalParam.Init runs and before the Fx
			// master values are handed to FxManager below.
			yield return new WaitUntil(() => MasterManagerBase.IsLoaded());

			GlobalParam.Init();

			QuestFlagManager questFlagManager = CreateManagerInstance<QuestFlagManager>();
			FlagManager flagManager = CreateManagerInstance<FlagManager>();
			FxManager fxManager = CreateManagerInstance<FxManager>();
			fxManager.SetFxMasterSource(MasterManager.Fx.Dict.Values);
			TimeManager.Start();

			LoadResources("RewiredInputManager");

			LoadResources("SavingPanel");

			// セーブマネージャー生成
			SaveManager saveManager = CreateManagerInstance<SaveManager>();

			// セーブマネージャー読み込み待ち
			yield return new WaitUntil(() => SaveManager.IsReady());

			// GameManager is created only after the wait above confirms save data is ready.
			CreateManagerInstance<GameManager>();

			// FX管理生成
			CreateManagerInstance<FxEmitter>();

			LoadResources("InteractIcon");

			// DLC初期化
			DLCManager.Initialize();

			// メニュー
			yield return SceneManager.LoadSceneAsync("Menu", LoadSceneMode.Additive);

			Garvaren.Core.Singleton<MenuManager>.Instance.Initialize();
			
			// Stored volumes use a 0 to 100 scale; e.g. a BgmVolume of 80 becomes 0.8.
			SoundManager.Instance.SetBgmVolume(SystemConfig.BgmVolume / 100f);
			SoundManager.Instance.SetSeVolume(SystemConfig.SeVolume / 100f);
			SoundManager.Instance.SetVoiceVolume(SystemConfig.VoiceVolume / 100f);

			IsReady = true;
		}

		/// <summary>
		/// 起動
		/// </summary>
		private IEnumerator Start()
		{
			// 起動時に、スタティックにキャッシュされたデータをリセットする
			_fontAssetsToClearOnAppStart.ForEach(x => x.ClearFontAssetData());

			// Runs the whole initialization inside this coroutine, so the logo wait and the fade
			// begin only after IsReady is set.
			yield return InitApplication();

			// 会社ロゴ終了待ち
			yield return new WaitUntil(() => CompanyLogo.IsEnd());

			SceneFadeManager.FadeOut(1.0f);
			yield return new WaitWhile(() => SceneFadeManager.IsFading());

			SceneManager.LoadScene("Title");
		}

		/// <summary>
		/// リソースの読み込み
		/// </summary>
		/// <param name="key"></param>
		private static void LoadResources(string key)
		{
			// A missing resource makes Instantiate throw; the error is logged and startup
			// continues without that object.
			try
			{
				GameObject prefab = Resources.Load<GameObject>(key);
				Object instance = Instantiate(prefab);
				DontDestroyOnLoad(instance);
				instance.name = $"[{prefab.name}]";
			}
			catch(System.Exception ex)
			{
				Debug.LogErrorFormat("Failed to load the resource '{0}'.\n{1}:{2}", key, ex.GetType().Name, ex.Message);
			}
		}

		/// <summary>
		/// AssetBundle読み込み
		/// </summary>
		/// <param name="key"></param>
		/// <param name="name"></param>
		private static IEnumerator LoadAssetBundle(string key, string name)
		{
			// The callback instantiates the loaded asset, keeps it across scene loads and renames
			// it; the coroutine ends when the loader's WaitLoading does.
			AssetUtils loader = AssetUtils.LoadAsset<GameObject>(key, (asset) => {
				Object instance = Instantiate(asset);
				DontDestroyOnLoad(instance);
				instance.name = name;
			});

			yield return loader.WaitLoading();
		}

		/// <summary>
		/// 起動イベント測定を無効化
		/// </summary>
		private static void DisableDiagnosticEventCollector()
		{
			GameObject instance = GameObject.Find("EventCollector");
			if (instance != null)
			{
				instance.SetActive(false);
			}
		}
	}
}
