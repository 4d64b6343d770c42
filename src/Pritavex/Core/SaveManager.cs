/*
 * Persists game progress and system settings as encrypted JSON in eleven numbered slots through
 * CommonSaveLoad, and keeps a cached header per game slot for save-list screens. Save and Load
 * serialize or request a file and set a static state, and the component's Update then polls
 * CommonSaveLoad each frame. When the operation finishes, Update completes it through WriteEnd, or
 * through SetReadFile followed by ReadEnd. While the state is not NONE, further save or load calls
 * return without effect. At startup a coroutine reads the system slot and every game slot once to
 * fill the header cache, then sets the ready flag.
 */
using Garvaren.Platform;
using Crypt = Garvaren.Library.Crypt;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using Pritavex.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Pritavex.Core;

public class SaveManager : MonoBehaviour
{
	/// <summary>
	/// Summary of one game slot that can be shown without loading the whole save; the constructor
	/// captures it from GameManager flags at that moment.
	/// </summary>
	public class SaveDataHeader
	{
		public DateTime m_time;

		public string m_strtime;

		public string m_place;

		public bool m_cleared;

		public bool m_survival;

		/// <summary>
		/// One entry per DLC flag read in the constructor; index i matches DLC number i + 1 in
		/// CheckDLC.
		/// </summary>
		public bool[] m_dlc;

		public SaveDataHeader(string place)
		{
			m_time = DateTime.Now;
			// JsonUtility does not serialize DateTime, so the time is stored as text in the invariant
			// culture and parsed back in SetReadFile.
			m_strtime = m_time.ToString(System.Globalization.CultureInfo.InvariantCulture);
			m_place = place;
			m_cleared = Singleton<GameManager>.Instance.GetIntegerFlag("F_SYS_GAME_CLEARED") != 0;
			m_survival = Singleton<GameManager>.Instance.SurvivalModeFlag;
			string[] array = new string[7] { "F_DLC_GET_010", "F_DLC_GET_020", "F_DLC_GET_030", "F_DLC_GET_040", "F_DLC_GET_050", "F_DLC_GET_060", "F_DLC_GET_070" };
			m_dlc = new bool[7];
			for (int i = 0; i < 7; i++)
			{
				m_dlc[i] = Singleton<GameManager>.Instance.GetIntegerFlag(array[i]) != 0;
			}
		}

		/// <summary>
		/// Returns false as soon as the save records a DLC that Aoc.IsHave reports as not held; a
		/// header without the array counts as usable.
		/// </summary>
		public bool CheckDLC()
		{
			for (int i = 0; i < 7; i++)
			{
				if (m_dlc != null && m_dlc[i] && !Aoc.IsHave(i + 1))
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Outer record written to disk; both parts are nested JSON strings, and an empty header string
	/// marks the system save when reading.
	/// </summary>
	public class JsonSaveData
	{
		public string m_SaveDataHeader;

		public string m_SaveDataClass;
	}

	/// <summary>
	/// Slots 0 to 3 are rotated autosaves, 4 to 9 are manual slots and 10 is the system save.
	/// AutoSave shares 0 with AutoSave_1, so Save(0) means pick an autosave slot, and SystemSave
	/// shares 10 with SlotMax.
	/// </summary>
	public enum Slot
	{
		AutoSave = 0,
		AutoSave_1 = 0,
		AutoSave_2 = 1,
		AutoSave_3 = 2,
		AutoSave_4 = 3,
		Slot_1 = 4,
		Slot_2 = 5,
		Slot_3 = 6,
		Slot_4 = 7,
		Slot_5 = 8,
		Slot_6 = 9,
		SlotMax = 10,
		SystemSave = 10,
		Max = 11
	}

	private enum STATE
	{
		NONE,
		SAVE,
		LOAD
	}

	public static readonly int AUTO_SAVE_SLOT_MAX = 4;

	public static readonly int MANUAL_SAVE_SLOT_MAX = 6;

	/// <summary>
	/// Last manual slot (4 to 9) that was saved to or loaded from; autosave and system operations
	/// leave it unchanged.
	/// </summary>
	public static int m_CurrentSaveLoadSlot = 0;

	private static bool m_IsInit = false;

	/// <summary>
	/// Slot of the operation in progress; SetReadFile stores the header it parses at this index, so
	/// it must be set before each read is processed.
	/// </summary>
	private static int ms_saveLoadSlot = 0;

	/// <summary>
	/// Single gate for all operations: only one save or load may be pending, and Update returns it
	/// to NONE when the operation ends.
	/// </summary>
	private static STATE ms_state = STATE.NONE;

	private static bool m_IsReady = false;

	/// <summary>
	/// Settings parsed from the system slot, held until SetSystemSaveData hands them to
	/// GameManager.
	/// </summary>
	private static GameManager.SystemSaveData m_systemSaveData = null;

	/// <summary>
	/// Header of the save being written; WriteEnd copies it into the cache on success and then
	/// clears it.
	/// </summary>
	private static SaveDataHeader m_curHeader;

	/// <summary>
	/// Indexed by slot 0 to 9; null means no readable save there.
	/// </summary>
	private static SaveDataHeader[] m_allHeader;

	[SerializeField]
	public List<string> _flags_key;

	[SerializeField]
	public List<string> _flags_val;

	[SerializeField]
	public List<int> _messageVariables_key;

	[SerializeField]
	public List<string> _messageVariables_val;

	[SerializeField]
	public List<string> _map_obj_key;

	[SerializeField]
	public List<double> _map_obj_val;

	[SerializeField]
	public List<string> _spawnerDestroyed_key;

	[SerializeField]
	public List<double> _spawnerDestroyed_val;

	[SerializeField]
	public List<string> _activeQuestIds_val;

	[SerializeField]
	public List<string> _questFlags_key;

	[SerializeField]
	public List<uint> _questFlags_val;

	[SerializeField]
	public List<ItemHumanOtherEntity> _tempHumanItems;

	[SerializeField]
	public List<ItemScrapEntity> _tempHumanScrap;

	private static List<string> weaponRecipeList;

	private static List<MmShop.ShopItem> shopItemList;

	private static int debugSlot = 0;

	public static bool IsReady()
	{
		return m_IsReady;
	}

	/// <summary>
	/// Requires Awake to have allocated the cache; true when any of the ten slots has a header.
	/// </summary>
	public static bool IsSaveDataPresence()
	{
		int count = 0;
		SaveDataHeader[] headers = m_allHeader;
		for (int i = 0; i < headers.Length; i++)
		{
			if (headers[i] != null)
			{
				count++;
			}
		}
		return count > 0;
	}

	public static SaveDataHeader GetSaveDataHeader(int slot)
	{
		return m_allHeader[slot];
	}

	/// <summary>
	/// Only the first instance initializes the static state; later instances remove this component
	/// and leave their GameObject in place.
	/// </summary>
	private void Awake()
	{
		if (m_IsInit)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		m_IsInit = true;
		m_allHeader = new SaveDataHeader[10];
	}

	/// <summary>
	/// Reads slot 10 first so the settings apply early, then reads each game slot in turn with
	/// prod_load false. That fills the header cache without replacing the live GameManager save.
	/// ms_saveLoadSlot is set before each read because SetReadFile stores the header at that index.
	/// </summary>
	private IEnumerator Start()
	{
		int systemSlot = 10;
		if (CommonSaveLoad.IsSaveData(systemSlot))
		{
			ms_saveLoadSlot = systemSlot;
			ReadFile(systemSlot);
			while (!IsGetReadFileWait())
			{
				yield return null;
			}
			SetReadFile(false);
			// GameManager.Start has run before this read ends, so the settings are applied here.
			SetSystemSaveData();
			yield return null;
		}
		for (int i = 0; i < 10; i++)
		{
			if (CommonSaveLoad.IsSaveData(i))
			{
				ms_saveLoadSlot = i;
				ReadFile(i);
				while (!IsGetReadFileWait())
				{
					yield return null;
				}
				// A malformed save throws inside SetReadFile; catching here logs it and lets the
				// remaining slots still be scanned.
				try
				{
					SetReadFile(false);
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
				yield return null;
			}
			else
			{
				m_allHeader[i] = null;
			}
		}
		// Headers are complete only from here on, so callers should wait for IsReady before
		// listing saves.
		m_IsReady = true;
	}

	private bool IsAutoSaveSlot(int slot)
	{
		if (slot <= 3)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks the first empty autosave slot or, when all four are used, the one with the earliest
	/// time. Example: times 15:00, 13:00, 14:00 and 16:00 in slots 0 to 3 give slot 1. On a tie the
	/// lower slot wins, because only a strictly earlier time replaces the candidate.
	/// </summary>
	private static int GetAutoSaveSlot()
	{
		int emptySlot = -1;
		int oldestSlot = -1;
		for (int i = 0; i < 4; i++)
		{
			if (m_allHeader[i] == null)
			{
				emptySlot = i;
				break;
			}
			if (oldestSlot < 0)
			{
				oldestSlot = i;
				continue;
			}
			if (m_allHeader[i].m_time < m_allHeader[oldestSlot].m_time)
			{
				oldestSlot = i;
			}
		}
		if (emptySlot < 0)
		{
			emptySlot = oldestSlot;
		}
		return emptySlot;
	}

	private static void SerializeSystemSaveData(JsonSaveData jsonSaveData)
	{
		// SetReadFile uses the null header to tell the system save apart from game saves.
		jsonSaveData.m_SaveDataHeader = null;
		jsonSaveData.m_SaveDataClass = JsonUtility.ToJson(Singleton<GameManager>.Instance.systemSaveData);
	}

	/// <summary>
	/// Nulls the flat copies named below once the JSON has been written or the dictionaries
	/// rebuilt; SerializeSaveData recreates them before each write.
	/// </summary>
	private static void SaveLoadPostFunc(GameManager.SaveData saveData)
	{
		saveData._flags_key = null;
		saveData._flags_val = null;
		saveData._flags_int_val = null;
		saveData._messageVariables_key = null;
		saveData._messageVariables_val = null;
		saveData._map_obj_key = null;
		saveData._map_obj_val = null;
		saveData._spawnerDestroyed_key = null;
		saveData._spawnerDestroyed_val = null;
		saveData._activeQuestIds_val = null;
		saveData._questFlags_key = null;
		saveData._questFlags_val = null;
		saveData._tempHumanScrap = null;
		saveData._tempHumanItems = null;
	}

	/// <summary>
	/// JsonUtility cannot write dictionaries or hash sets, so each one is copied into parallel key
	/// and value lists on the live save object before it is turned into JSON. SaveLoadPostFunc then
	/// nulls most of those lists. Keys and Values of one dictionary enumerate in matching order,
	/// which keeps index i of both lists paired.
	/// </summary>
	private static void SerializeSaveData(JsonSaveData jsonSaveData)
	{
		jsonSaveData.m_SaveDataHeader = JsonUtility.ToJson(m_curHeader);
		GameManager.SaveData saveData = Singleton<GameManager>.Instance.saveData;
		if (saveData._flags != null)
		{
			saveData._flags_key = new List<string>(saveData._flags.Keys);
			saveData._flags_int_val = new List<int>(saveData._flags.Values);
		}
		if (saveData._messageVariables != null)
		{
			saveData._messageVariables_key = new List<int>(saveData._messageVariables.Keys);
			saveData._messageVariables_val = new List<string>(saveData._messageVariables.Values);
		}
		if (saveData._map_obj != null)
		{
			saveData._map_obj_key = new List<string>(saveData._map_obj.Keys);
			saveData._map_obj_val = new List<double>(saveData._map_obj.Values);
		}
		if (saveData._destroyCount != null)
		{
			saveData._destroyCount_key = new List<string>(saveData._destroyCount.Keys);
			saveData._destroyCount_val = new List<int>(saveData._destroyCount.Values);
		}
		if (saveData._spawnerDestroyed != null)
		{
			saveData._spawnerDestroyed_key = new List<string>(saveData._spawnerDestroyed.Keys);
			saveData._spawnerDestroyed_val = new List<double>(saveData._spawnerDestroyed.Values);
		}
		if (saveData._activeQuestIds != null)
		{
			saveData._activeQuestIds_val = new List<string>(saveData._activeQuestIds);
		}
		if (saveData._haveTalkedTo != null)
		{
			saveData._haveTalkedTo_key = new List<string>(saveData._haveTalkedTo.Keys);
			saveData._haveTalkedTo_val = new List<int>(saveData._haveTalkedTo.Values);
		}
		if (Singleton<QuestFlagManager>.Instance?.QuestFlags != null)
		{
			saveData._questFlags_key = new List<string>(Singleton<QuestFlagManager>.Instance.QuestFlags.Keys);
			saveData._questFlags_val = new List<uint>(Singleton<QuestFlagManager>.Instance.QuestFlags.Values);
		}
		// Items are split by ItemId: the two scrap ids go into a list typed ItemScrapEntity and
		// the rest into the general list, and SetReadFile joins them back with the scrap placed
		// after the others.
		saveData._tempHumanItems = new List<ItemHumanOtherEntity>();
		saveData._tempHumanScrap = new List<ItemScrapEntity>();
		foreach (ItemHumanOtherEntity humanItem in saveData._humanItems)
		{
			if (humanItem.ItemId == "HOID_IRON_SCRAP" || humanItem.ItemId == "HOID_HIGHTECH_SCRAP")
			{
				saveData._tempHumanScrap.Add((ItemScrapEntity)(object)humanItem);
			}
			else
			{
				saveData._tempHumanItems.Add(humanItem);
			}
		}
		jsonSaveData.m_SaveDataClass = JsonUtility.ToJson(saveData);
		SaveLoadPostFunc(saveData);
	}

	/// <summary>
	/// Writes the settings to slot 10 and does nothing while another operation is pending; the
	/// state is set only when the write request is accepted.
	/// </summary>
	public static void SystemSave()
	{
		if (ms_state != STATE.NONE)
		{
			return;
		}
		int systemSlot = 10;
		JsonSaveData jsonSaveData = new JsonSaveData();
		SerializeSystemSaveData(jsonSaveData);
		SavingPanel.Show();
		if (WriteFile(jsonSaveData, systemSlot))
		{
			ms_state = STATE.SAVE;
			ms_saveLoadSlot = systemSlot;
		}
	}

	public static void SystemLoad()
	{
		if (ms_state != STATE.NONE)
		{
			return;
		}
		int systemSlot = 10;
		if (ReadFile(systemSlot))
		{
			ms_state = STATE.LOAD;
			ms_saveLoadSlot = systemSlot;
		}
	}

	/// <summary>
	/// Slot 0 is replaced by the autosave slot that GetAutoSaveSlot chooses; any other value,
	/// including 1 to 3, is written as given. The header is captured here so WriteEnd can cache it
	/// once the write succeeds.
	/// </summary>
	public static void Save(int slot, string place = "どこか")
	{
		if (ms_state != STATE.NONE)
		{
			return;
		}
		if (slot == 0)
		{
			slot = GetAutoSaveSlot();
		}
		SavingPanel.Show();
		m_curHeader = new SaveDataHeader(place);
		JsonSaveData jsonSaveData = new JsonSaveData();
		SerializeSaveData(jsonSaveData);
		if (WriteFile(jsonSaveData, slot))
		{
			ms_state = STATE.SAVE;
			ms_saveLoadSlot = slot;
		}
	}

	/// <summary>
	/// Only requests the read; the data replaces the live save later in Update, once CommonSaveLoad
	/// reports the file is available.
	/// </summary>
	public static void Load(int slot)
	{
		if (ms_state != STATE.NONE)
		{
			return;
		}
		if (ReadFile(slot))
		{
			ms_state = STATE.LOAD;
			ms_saveLoadSlot = slot;
		}
	}

	private static bool WriteFile(JsonSaveData json, int slot)
	{
		// The [END] marker appended before encrypting lets SetReadFile cut off anything after the
		// JSON in the decrypted text.
		return CommonSaveLoad.Write(Crypt.Encrypt(JsonUtility.ToJson(json) + "[END]"), slot);
	}

	/// <summary>
	/// Runs once no write is in progress. The cache and current slot change only on success and
	/// only for game slots, but the panel is hidden and the gate reopened either way.
	/// </summary>
	private void WriteEnd()
	{
		if (CommonSaveLoad.IsWriteReadSuccess() && ms_saveLoadSlot != 10)
		{
			m_allHeader[ms_saveLoadSlot] = m_curHeader;
			if (!IsAutoSaveSlot(ms_saveLoadSlot))
			{
				m_CurrentSaveLoadSlot = ms_saveLoadSlot;
			}
		}
		SavingPanel.Hide();
		m_curHeader = null;
		ms_state = STATE.NONE;
	}

	private static bool ReadFile(int slot)
	{
		return CommonSaveLoad.Read(slot);
	}

	/// <summary>
	/// Decrypts the last file read and rebuilds GameManager.SaveData from it; with prod_load false,
	/// only the header cache and any pending settings are updated. An empty or unparseable text
	/// returns without changing anything.
	/// </summary>
	private static void SetReadFile(bool prod_load = true)
	{
		string json = Crypt.Decrypt(CommonSaveLoad.GetReadFile());
		// Removes the [END] marker written by WriteFile together with the text after it on the
		// same line.
		json = Regex.Replace(json, "\\[END\\].*$", "");
		if (json == null || !(json.Length > 0))
		{
			return;
		}
		JsonSaveData jsonSaveData;
		try
		{
			jsonSaveData = JsonUtility.FromJson<JsonSaveData>(json);
		}
		catch (Exception)
		{
			return;
		}
		// No header means the system save: its settings are held in m_systemSaveData until
		// SetSystemSaveData applies them.
		if (jsonSaveData.m_SaveDataHeader == null || jsonSaveData.m_SaveDataHeader == "")
		{
			m_systemSaveData = JsonUtility.FromJson<GameManager.SystemSaveData>(jsonSaveData.m_SaveDataClass);
			return;
		}
		SaveDataHeader saveDataHeader = JsonUtility.FromJson<SaveDataHeader>(jsonSaveData.m_SaveDataHeader);
		// A header without a time string is not placed in the cache, so that slot keeps its
		// earlier entry.
		if (saveDataHeader.m_strtime != null && saveDataHeader.m_strtime != "")
		{
			// Older saves hold the time in the culture they were written in: these are read in the
			// current one, and a text that reads in neither leaves the oldest time.
			if (!DateTime.TryParse(saveDataHeader.m_strtime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out saveDataHeader.m_time))
			{
				DateTime.TryParse(saveDataHeader.m_strtime, out saveDataHeader.m_time);
			}
			m_allHeader[ms_saveLoadSlot] = saveDataHeader;
		}
		GameManager.SaveData saveData = JsonUtility.FromJson<GameManager.SaveData>(jsonSaveData.m_SaveDataClass);
		saveData._flags = new Dictionary<string, int>();
		// Flag values come in two layouts, strings in _flags_val or integers in _flags_int_val,
		// and the list whose count matches the key count decides which is used; the string layout
		// is tested first.
		if (saveData._flags_key.Count == saveData._flags_val.Count)
		{
			Debug.Log("### 旧フラグデータ復元");
			for (int i = 0; i < saveData._flags_key.Count; i++)
			{
				// A decimal value is stored as thousandths, floored, so "2.25" becomes 2250; text
				// that fails to parse yields 0.
				if (saveData._flags_val[i].IndexOf(".") >= 0)
				{
					float.TryParse(saveData._flags_val[i], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out var result);
					int value = Mathf.FloorToInt(result * 1000f);
					saveData._flags.Add(saveData._flags_key[i], value);
				}
				else
				{
					int.TryParse(saveData._flags_val[i], out var result2);
					saveData._flags.Add(saveData._flags_key[i], result2);
				}
			}
		}
		else if (saveData._flags_key.Count == saveData._flags_int_val.Count)
		{
			Debug.Log("### 新フラグデータ移行済み");
			for (int j = 0; j < saveData._flags_key.Count; j++)
			{
				saveData._flags.Add(saveData._flags_key[j], saveData._flags_int_val[j]);
			}
		}
		else
		{
			Debug.LogError("### フラグデータ破損");
		}
		saveData._messageVariables = new Dictionary<int, string>();
		// Each rebuild pairs key i with value i. A value list shorter than its key list, or a
		// repeated key, makes the loop throw, and during the startup scan Start catches and logs
		// it.
		for (int k = 0; k < saveData._messageVariables_key.Count; k++)
		{
			saveData._messageVariables.Add(saveData._messageVariables_key[k], saveData._messageVariables_val[k]);
		}
		saveData._map_obj = new Dictionary<string, double>();
		for (int l = 0; l < saveData._map_obj_key.Count; l++)
		{
			saveData._map_obj.Add(saveData._map_obj_key[l], saveData._map_obj_val[l]);
		}
		saveData._destroyCount = new Dictionary<string, int>();
		for (int m = 0; m < saveData._destroyCount_key.Count; m++)
		{
			saveData._destroyCount.Add(saveData._destroyCount_key[m], saveData._destroyCount_val[m]);
		}
		saveData._spawnerDestroyed = new Dictionary<string, double>();
		for (int n = 0; n < saveData._spawnerDestroyed_key.Count; n++)
		{
			saveData._spawnerDestroyed.Add(saveData._spawnerDestroyed_key[n], saveData._spawnerDestroyed_val[n]);
		}
		saveData._activeQuestIds = new HashSet<string>();
		for (int num = 0; num < saveData._activeQuestIds_val.Count; num++)
		{
			saveData._activeQuestIds.Add(saveData._activeQuestIds_val[num]);
		}
		saveData._haveTalkedTo = new Dictionary<string, int>();
		for (int num2 = 0; num2 < saveData._haveTalkedTo_key.Count; num2++)
		{
			saveData._haveTalkedTo.Add(saveData._haveTalkedTo_key[num2], saveData._haveTalkedTo_val[num2]);
		}
		Dictionary<string, uint> dictionary = new Dictionary<string, uint>();
		for (int num3 = 0; num3 < saveData._questFlags_key.Count; num3++)
		{
			dictionary.Add(saveData._questFlags_key[num3], saveData._questFlags_val[num3]);
		}
		// Scrap items are appended to the end of the restored list, so their position among the
		// other items differs from before saving.
		saveData._humanItems = saveData._tempHumanItems;
		foreach (ItemScrapEntity item in saveData._tempHumanScrap)
		{
			saveData._humanItems.Add((ItemHumanOtherEntity)(object)item);
		}
		SaveLoadPostFunc(saveData);
		// The save object and quest flags are installed only for a real load; during the startup
		// scan only the header is kept.
		if (prod_load)
		{
			Singleton<GameManager>.Instance.saveData = saveData;
			Singleton<QuestFlagManager>.Instance.QuestFlags = dictionary;
		}
	}

	/// <summary>
	/// Autosave and system loads do not change which manual slot counts as current.
	/// </summary>
	private void ReadEnd()
	{
		if (ms_saveLoadSlot != 10 && !IsAutoSaveSlot(ms_saveLoadSlot))
		{
			m_CurrentSaveLoadSlot = ms_saveLoadSlot;
		}
		ms_state = STATE.NONE;
	}

	/// <summary>
	/// A save counts as finished once no operation is active, while a load counts as finished
	/// through the read-file wait flag.
	/// </summary>
	private static bool IsWriteReadEnd()
	{
		return !CommonSaveLoad.IsCurrentWriteRead();
	}

	private static bool IsGetReadFileWait()
	{
		return CommonSaveLoad.IsGetReadFileWait();
	}

	public static bool IsCurrentSaveLoad()
	{
		return ms_state != STATE.NONE;
	}

	public static bool IsSaveLoadSuccess()
	{
		return CommonSaveLoad.IsWriteReadSuccess();
	}

	/// <summary>
	/// Meant to follow a system-slot read; it hands the parsed settings over once and clears them,
	/// so a second call does nothing.
	/// </summary>
	public static void SetSystemSaveData()
	{
		if (m_systemSaveData != null)
		{
			Singleton<GameManager>.Instance.systemSaveData = m_systemSaveData;
			m_systemSaveData = null;
		}
	}

	private void OnGUI()
	{
		_ = m_IsReady;
	}

	/// <summary>
	/// Polls the pending operation each frame; finishing a load runs SetReadFile with prod_load
	/// true.
	/// </summary>
	private void Update()
	{
		switch (ms_state)
		{
		case STATE.SAVE:
			if (IsWriteReadEnd())
			{
				WriteEnd();
			}
			break;
		case STATE.LOAD:
			if (IsGetReadFileWait())
			{
				SetReadFile();
				ReadEnd();
			}
			break;
		}
	}

	public static void SaveDataDelete()
	{
	}

	public static void SystemSaveDataDelete()
	{
	}
}
