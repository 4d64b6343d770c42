using UnityEngine;

namespace Pritavex.Core
{
	/// <summary>
	/// MonoBehaviour singleton. The managers come with their scene (the "GameManager" scene, loaded
	/// additively at start, or a field scene) or from AppInitializer's prefabs: each registers itself
	/// in Awake, so Instance works even once it hides itself, and the newest wins, so a scene's own
	/// object takes over from the one of the scene being unloaded. Before that Instance looks for a
	/// live one; it is null while none exists, which callers wait on.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null) _instance = FindObjectOfType<T>();
				return _instance;
			}
		}

		public static bool IsInitialized => _instance != null;

		protected virtual void Awake()
		{
			_instance = (T)this;
			OnSetInstance();
		}

		/// <summary>Runs once this object has become the instance.</summary>
		protected virtual void OnSetInstance() { }
	}
}
