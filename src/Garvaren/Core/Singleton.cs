using UnityEngine;

namespace Garvaren.Core
{
	/// <summary>
	/// A behaviour of which one lives at a time. Instance finds the live one (null when none exists);
	/// the managers themselves are created by AppInitializer or come with their scene.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
					s_instance = FindObjectOfType<T>();
				return s_instance;
			}
		}

		/// <summary>True once the instance exists.</summary>
		public static bool IsInitialized => Instance != null;

		protected virtual void Awake()
		{
			if (s_instance == null)
				s_instance = this as T;
		}
	}
}
