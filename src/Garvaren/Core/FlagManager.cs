/*
 * Keeps the game's integer flags in one string-keyed dictionary on the FlagManager singleton. The
 * static accessors all reach it through Singleton<FlagManager>.Instance. Float flags share the
 * same store as integer thousandths, and boolean or counter flags are particular integer values.
 * Every accessor catches NullReferenceException and returns a zero result instead of throwing.
 */
using UnityEngine;
using Dogs.Core;
using System.Collections.Generic;

using Garvaren.Debugging;

using Garvaren.Core;

namespace Garvaren.Core
{
public class FlagManager : Singleton<FlagManager>
{
	// 領域フラグ：たとえ同名のシーンに遷移したとしても状態を維持しなければならない
	public const string AREA_FLAG_PREFIX = "AF_";
	// ローカルフラグ：セーブデータ保存時に、ゲームデータから排除する
	public const string LOCAL_FLAG_PREFIX = "LF_";
	// システムフラグ：セーブデータとして保存しない
	public const string SYSTEM_FLAG_PREFIX = "SF_";

	// 開放フラグの値：0 は未開放、NEW は開放直後（NEWマーク）、CLEARED は確認済み
	public enum StoryFlg
	{
		NEW = 1,
		CLEARED = 2,
	}

	private Dictionary<string, int> m_flags = new Dictionary<string, int>();

	public void Initialize()
	{
		Garvaren.Debugging.Logger.Important ();
		m_flags.Clear ();
	}

	/// <summary>
	/// A missing key reads as 0, so an unset flag and a flag cleared to 0 look the same.
	/// </summary>
	public static int GetIntegerFlag(string flagId)
	{
		try{
			return ((Singleton<FlagManager>.Instance.m_flags.ContainsKey(flagId)) ? Singleton<FlagManager>.Instance.m_flags[flagId] : 0);
		}
		catch(System.NullReferenceException e)
		{
			return 0;
		}
	}

	public static float GetFloatFlag(string flagId)
	{
		try{
			// Decodes thousandths: a stored 1234 reads back as 1.234f.
			return (GetIntegerFlag(flagId) / 1000.0f);
		}
		catch(System.NullReferenceException e)
		{
			return 0.0f;
		}
	}

	public static int SetFlag(string flagId, int value)
	{
		try{
			if(Singleton<FlagManager>.Instance.m_flags.ContainsKey(flagId))
			{
				Singleton<FlagManager>.Instance.m_flags.Remove (flagId);
			}
			Singleton<FlagManager>.Instance.m_flags [flagId] = value;
			return value;
		}
		catch(System.NullReferenceException e)
		{
			return 0;
		}
	}

	public static float SetFloatFlag(string flagId, float value)
	{
		try{
			// Stores floor(value × 1000), so 1.2345f becomes 1234 and -0.0005f becomes -1. The
			// unrounded input is what gets returned.
			SetFlag (flagId, Mathf.FloorToInt (value * 1000));
			return value;
		}
		catch(System.NullReferenceException e)
		{
			return 0.0f;
		}
	}

	public static int IncrementFlag(string flagId)
	{
		try{
			// An absent flag counts as 0 and becomes 1; a stored 5 becomes 6.
			int num = 1;
			if(Singleton<FlagManager>.Instance.m_flags.ContainsKey(flagId))
			{
				num = GetIntegerFlag (flagId) + 1;
				Singleton<FlagManager>.Instance.m_flags.Remove (flagId);
			}
			Singleton<FlagManager>.Instance.m_flags [flagId] = num;
			return num;
		}
		catch(System.NullReferenceException e)
		{
			return 0;
		}
	}

	public static int SetTrueBoolFlag(string flagId)
	{
		try{
			int num = GetIntegerFlag(flagId);
			// Only a zero value is raised to 1. Any nonzero value, such as StoryFlg.CLEARED (2),
			// is kept and returned unchanged.
			if (num == 0) {
				num = 1;
				SetFlag (flagId, num);
			}
			return num;
		}
		catch(System.NullReferenceException e)
		{
			return 0;
		}
	}

	public static void ClearLocalFlags()
	{
		try{
			// Iterates a copy of the keys because assigning through the indexer while enumerating
			// the live key collection invalidates the enumerator. LF_ flags are zeroed rather than
			// removed, which reads the same through GetIntegerFlag.
			foreach (string key in new List<string>(Singleton<FlagManager>.Instance.m_flags.Keys)) {
				if (key.StartsWith (LOCAL_FLAG_PREFIX)) {
					Singleton<FlagManager>.Instance.m_flags [key] = 0;
				}
			}
		}
		catch(System.NullReferenceException e)
		{
		}
	}
}
}
