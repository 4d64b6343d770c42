/*
 * Answers DLC questions for the current platform. Nintendo Switch and PlayStation 4 always report
 * success, and on other platforms the result depends on the Steam client being initialized.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;

using Garvaren.Core;
using Dogs.Master;
using Dogs.Core;

namespace Dogs.DLC
{
	/// <summary>
	/// DLC管理クラス(※現状はSteamのみ)
	/// </summary>
	public class DLCManager : Singleton<DLCManager>
	{
		/// <summary>
		/// Read once when the type is initialized, so master data must be loaded before DLCManager
		/// is first used.
		/// </summary>
		static IReadOnlyList<MMFlagSteamAppID.Param> _flagList = MasterManager.FlagSteamAppID.List;	//!<フラグリスト

		/// <summary>
		/// 初期化
		/// </summary>
		public static bool Initialize()
		{
			if (GameManager.IsNintendoSwitchPlatform() || GameManager.IsPlayStation4Platform())
			{
				return true;
			}

			if (SteamManager.Initialized)
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// DLCが構築されているかどうか
		/// </summary>
		public static bool IsEnabled()
		{
			if (GameManager.IsNintendoSwitchPlatform() || GameManager.IsPlayStation4Platform())
			{
				return true;
			}

			if (SteamManager.Initialized)
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// フラグIDのパーミッションチェック
		/// フラグIDは固定値で３つのフラグを持つ
		/// </summary>
		public static bool IsFlagEnable(string flagId)
		{
			if (GameManager.IsNintendoSwitchPlatform() || GameManager.IsPlayStation4Platform())
			{
				return true;
			}

			if (SteamManager.Initialized)
			{
				foreach (MMFlagSteamAppID.Param param in _flagList)
				{
					// A flagId of "NONE" skips every entry, so it always ends in false here.
					if (flagId == "NONE")
					{
						continue;
					}

					// The first entry that lists flagId in any of its three slots decides the
					// result; an app id that does not parse ends the search with false.
					if (param.FlagsId[0] == flagId || param.FlagsId[1] == flagId || param.FlagsId[2] == flagId)
					{
						// AppIdをuintに変換
						uint appId;
						bool result = uint.TryParse(param.SteamAppId, out appId);
						// 正常に変換できなかった
						if (result == false)
						{
							break;
						}

						// DLCがインストールされているかを確認
						return SteamApps.BIsDlcInstalled(new AppId_t(appId));
					}
				}
			}
			
			return false;
		}
	}
}
