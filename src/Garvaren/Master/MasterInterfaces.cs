using System.Collections.Generic;

namespace Garvaren.Master
{
	public interface IMasterData
	{
		int Count { get; }
	}

	public interface IMasterDataParam
	{
		string Id { get; }
	}

	public interface IMessageTextMaster
	{
		string MsgId { get; }

		IReadOnlyList<string> Text { get; }
	}

	public interface IQuestGuideMaster
	{
		string QuestId { get; }

		string QuestName { get; }

		string Description { get; }

		IReadOnlyList<ICheckPointMaster> CheckPoints { get; }

		/// <summary>
		/// Looks up a checkpoint by its Bit value.
		/// </summary>
		ICheckPointMaster GetCheckPoint( int bit );
	}

	public interface ICheckPointMaster
	{
		int Bit { get; }

		string IndoorScene { get; }

		string IndoorTarget { get; }

		string QuestName { get; }

		string Description { get; }

		string AutoClearSystemFlagName { get; }

		int AutoClearSystemFlagValue { get; }

		IReadOnlyList<IRewardMaster> Rewards { get; }
	}

	/// <summary>
	/// A checkpoint reward row; each game's master defines its contents.
	/// </summary>
	public interface IRewardMaster
	{
	}

	/// <summary>
	/// Has CHN_S as 4, which the Language in Pritavex.Master lacks; the two enums are distinct
	/// types.
	/// </summary>
	public enum Language
	{
		JPN = 0,

		ENG = 1,

		CHN = 2,

		KOR = 3,

		CHN_S = 4,
	}
}
