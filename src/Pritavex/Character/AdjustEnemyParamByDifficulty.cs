/**
 * @file    AdjustEnemyParamByDifficulty.cs
 * @date    2020-09-04
 * @brief   敵の難易度毎のパラメータ増減率
 */
using UnityEngine;
using Pritavex.Core;

namespace Pritavex.Character {

/// <summary>
/// Static lookup of per-difficulty factors for enemy stats and rewards; each getter reads the
/// current difficulty from the GameManager singleton on every access, so a difficulty change takes
/// effect on the next read.
/// </summary>
public class AdjustEnemyParamByDifficulty
{
	/// <summary>
	/// EASY and NORMAL give 1.0, and each harder level raises the factor by one step, up to 5.0 on
	/// RAGNAROK; any value not listed falls to the default of 1.0.
	/// </summary>
	public static float HpMax {
		get {
			switch (Singleton<GameManager>.Instance.Difficulty) {
			case GameManager.SaveData.Difficulty.EASY		: return 1.0f;
			case GameManager.SaveData.Difficulty.NORMAL	    : return 1.0f;
			case GameManager.SaveData.Difficulty.HARD		: return 2.0f;
			case GameManager.SaveData.Difficulty.HELL		: return 3.0f;
			case GameManager.SaveData.Difficulty.HEAVEN	: return 4.0f;
			case GameManager.SaveData.Difficulty.RAGNAROK	: return 5.0f;
			default : return 1.0f;
			}
		}
	}

	/// <summary>
	/// Grows more slowly than HpMax: HARD gives 1.2, HELL 1.5, HEAVEN 2.0 and RAGNAROK 3.0.
	/// </summary>
	public static float Attack {
		get {
			switch (Singleton<GameManager>.Instance.Difficulty) {
			case GameManager.SaveData.Difficulty.EASY		: return 1.0f;
			case GameManager.SaveData.Difficulty.NORMAL	    : return 1.0f;
			case GameManager.SaveData.Difficulty.HARD		: return 1.2f;
			case GameManager.SaveData.Difficulty.HELL		: return 1.5f;
			case GameManager.SaveData.Difficulty.HEAVEN	: return 2.0f;
			case GameManager.SaveData.Difficulty.RAGNAROK	: return 3.0f;
			default : return 1.0f;
			}
		}
	}

	/// <summary>
	/// Same table as Agility: RAGNAROK stays at the HEAVEN value of 2.0 instead of rising further.
	/// </summary>
	public static float Defence {
		get {
			switch (Singleton<GameManager>.Instance.Difficulty) {
			case GameManager.SaveData.Difficulty.EASY		: return 1.0f;
			case GameManager.SaveData.Difficulty.NORMAL	    : return 1.0f;
			case GameManager.SaveData.Difficulty.HARD		: return 1.2f;
			case GameManager.SaveData.Difficulty.HELL		: return 1.5f;
			case GameManager.SaveData.Difficulty.HEAVEN	: return 2.0f;
			case GameManager.SaveData.Difficulty.RAGNAROK	: return 2.0f;
			default : return 1.0f;
			}
		}
	}

	public static float Agility {
		get {
			switch (Singleton<GameManager>.Instance.Difficulty) {
			case GameManager.SaveData.Difficulty.EASY		: return 1.0f;
			case GameManager.SaveData.Difficulty.NORMAL	    : return 1.0f;
			case GameManager.SaveData.Difficulty.HARD		: return 1.2f;
			case GameManager.SaveData.Difficulty.HELL		: return 1.5f;
			case GameManager.SaveData.Difficulty.HEAVEN	: return 2.0f;
			case GameManager.SaveData.Difficulty.RAGNAROK	: return 2.0f;
			default : return 1.0f;
			}
		}
	}

	/// <summary>
	/// Constant 1.0 at every difficulty, as is DodgeRate below, so these two stats do not change
	/// with difficulty.
	/// </summary>
	public static float Accuracy {
		get {
			return 1.0f;
		}
	}

	public static float DodgeRate {
		get {
			return 1.0f;
		}
	}

	/// <summary>
	/// Reward factor matching Gold: HARD 1.5, HELL 2.5, and 5.0 for both HEAVEN and RAGNAROK.
	/// </summary>
	public static float Exp {
		get {
			switch (Singleton<GameManager>.Instance.Difficulty) {
			case GameManager.SaveData.Difficulty.EASY		: return 1.0f;
			case GameManager.SaveData.Difficulty.NORMAL	    : return 1.0f;
			case GameManager.SaveData.Difficulty.HARD		: return 1.5f;
			case GameManager.SaveData.Difficulty.HELL		: return 2.5f;
			case GameManager.SaveData.Difficulty.HEAVEN	: return 5.0f;
			case GameManager.SaveData.Difficulty.RAGNAROK	: return 5.0f;
			default : return 1.0f;
			}
		}
	}

	public static float Gold {
		get {
			switch (Singleton<GameManager>.Instance.Difficulty) {
			case GameManager.SaveData.Difficulty.EASY		: return 1.0f;
			case GameManager.SaveData.Difficulty.NORMAL	    : return 1.0f;
			case GameManager.SaveData.Difficulty.HARD		: return 1.5f;
			case GameManager.SaveData.Difficulty.HELL		: return 2.5f;
			case GameManager.SaveData.Difficulty.HEAVEN	: return 5.0f;
			case GameManager.SaveData.Difficulty.RAGNAROK	: return 5.0f;
			default : return 1.0f;
			}
		}
	}
}

}

/* EOF */
