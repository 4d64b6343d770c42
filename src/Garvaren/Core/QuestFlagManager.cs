/*
 * Stores quest state as 32-bit masks keyed by flag name. Each quest has a release mask under
 * questId + "_RELEASE" and a clear mask under questId + "_CLEAR". The release and clear setters
 * change one bit, and only when turning it on do they invoke a UnityEvent with the bare quest id
 * and the bit. Initialize empties all masks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

using Garvaren.Debugging;
using Dogs.Core;

namespace Garvaren.Core
{
public class QuestFlagManager : Singleton<QuestFlagManager>
{
	public class UpdateQuestFlagEvent : UnityEvent<string, int> {}


	public const int QUEST_ORDERED 	= 0;
	public const int QUEST_CLEARED	= 0;	// 0 は依頼受注フラグ

	public const string QUEST_RELEASE_FLAG_FORMAT = "_RELEASE";
	public const string QUEST_CLEAR_FLAG_FORMAT = "_CLEAR";

	private const uint BIT = 1;
	private Dictionary<string, uint> m_questFlags = new Dictionary<string, uint>();

	[SerializeField]
	UpdateQuestFlagEvent m_onSetClearFlag = new UpdateQuestFlagEvent();
	public UpdateQuestFlagEvent OnSetClearFlag => m_onSetClearFlag;

	[SerializeField]
	UpdateQuestFlagEvent m_onSetReleaseFlag = new UpdateQuestFlagEvent();
	public UpdateQuestFlagEvent OnSetReleaseFlag => m_onSetReleaseFlag;


	protected override void Awake ()
	{
		base.Awake ();
	}

	public void Initialize()
	{
		Garvaren.Debugging.Logger.Important();
		m_questFlags.Clear ();
	}

	/// <summary>
	/// An unknown name reads false for every bit.
	/// </summary>
	public virtual bool GetQuestFlag(string flagName, int bit)
	{
		if(!m_questFlags.ContainsKey(flagName))
		{
			return false;
		}
		// Example: a mask of 8 has bit 3 set, so bit 3 reads true. C# masks an int shift count to
		// five bits, so bit 32 tests the same as bit 0.
		return (((int)m_questFlags [flagName] & (1 << bit)) != 0);
	}
		
	public virtual void SetQuestFlag(string flagName, int bit, bool onoff)
	{
		if (!m_questFlags.ContainsKey (flagName))
		{
			// Setting or clearing a bit on an unknown name first creates it with mask 0.
			m_questFlags.Add (flagName, 0);
		}
		uint num = m_questFlags [flagName];
		if (onoff) 
		{
			num |= (uint)(1 << bit);
		} 
		else 
		{
			num &= ~(uint)(1 << bit);
		}
		m_questFlags.Remove (flagName);
		m_questFlags.Add (flagName, num);
	}

	public bool GetQuestReleaseFlag(string questId, int bit = 0)
	{
		return GetQuestFlag (questId + QUEST_RELEASE_FLAG_FORMAT, bit);
	}

	public void SetQuestReleaseFlag(string questId, int bit, bool onoff)
	{
		SetQuestFlag (questId + QUEST_RELEASE_FLAG_FORMAT, bit, onoff);

		// Turning a bit off raises no event.
		if (onoff)
		{
			OnSetReleaseFlag.Invoke (questId, bit);
		}
	}

	public bool GetQuestClearFlag(string questId, int bit = 0)
	{
		return GetQuestFlag (questId + QUEST_CLEAR_FLAG_FORMAT, bit);
	}

	public void SetQuestClearFlag(string questId, int bit, bool onoff)
	{
		SetQuestFlag (questId + QUEST_CLEAR_FLAG_FORMAT, bit, onoff);

		if (onoff)
		{
			OnSetClearFlag.Invoke (questId, bit);
		}
	}
}
}
