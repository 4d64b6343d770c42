// Stand-in for Steamworks.NET's SteamManager behaviour: one kept object that starts SteamAPI.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	private static SteamManager s_instance;
	private bool m_bInitialized;

	private static SteamManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return s_instance;
		}
	}

	/// <summary>True once SteamAPI.Init has succeeded (the object is made on first use).</summary>
	public static bool Initialized { get { return Instance != null && Instance.m_bInitialized; } }

	private void Awake()
	{
		if (s_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);
		m_bInitialized = SteamAPI.Init();
	}

	private void Update()
	{
		if (m_bInitialized) SteamAPI.RunCallbacks();
	}

	private void OnDestroy()
	{
		if (s_instance != this) return;
		s_instance = null;
		if (m_bInitialized) SteamAPI.Shutdown();
		m_bInitialized = false;
	}
}
