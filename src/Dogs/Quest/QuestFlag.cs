namespace Dogs.Quest
{
	/// <summary>
	/// Values of a quest's "SF_" + QuestId flag: 0 hidden, NEW listed but not yet departed,
	/// 2 departed at least once, CLEAR cleared.
	/// </summary>
	public enum QuestFlag
	{
		NEW = 1,
		CLEAR = 3,
	}
}
