using System;
using Pritavex.Core;

namespace Pritavex.Library
{
	/// <summary>
	/// One flag condition set in the inspector (flag name and the value it must hold), checked
	/// against the game's integer flags.
	/// </summary>
	[Serializable]
	public class ConditionFlag
	{
		public enum FlagType
		{
			AND,
			OR,
		}

		public string m_flagName;
		public int m_flagValue;

		/// <summary>No conditions pass; AND needs every flag to match, OR any one.</summary>
		public static bool CheckFlag(ConditionFlag[] flags, FlagType flagType)
		{
			if (flags == null || flags.Length == 0) return true;
			GameManager gm = Singleton<GameManager>.Instance;
			foreach (ConditionFlag flag in flags)
			{
				bool match = gm.GetIntegerFlag(flag.m_flagName) == flag.m_flagValue;
				if (match == (flagType == FlagType.OR)) return match;
			}
			return flagType == FlagType.AND;
		}
	}
}
