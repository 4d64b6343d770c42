/*
 * Persists game progress and system settings as encrypted JSON in numbered slots through
 * CommonSaveLoad, and keeps a header (time, place, clear and DLC state) for each game slot. Save,
 * Load, SystemSave and SystemLoad only start an asynchronous write or read and set the shared
 * static state to SAVE or LOAD. Update then polls each frame and finishes the operation in
 * WriteEnd or ReadEnd, returning to NONE. While the state is not NONE, every new request is
 * ignored. At startup, Start reads the system slot first, then only the headers of the game slots,
 * and finally sets IsReady.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dogs.Core;
using Garvaren.UI;
using Garvaren.Library;
using Garvaren.Platform;
using Cinemachine;

using Garvaren.Core;

namespace Garvaren.Core
{
public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// With the Slot values below this is 0 and MANUAL_SAVE_SLOT_MAX is 2, so slot 0 is the only
    /// auto-save slot and slots 1–2 are manual.
    /// </summary>
    public static readonly int AUTO_SAVE_SLOT_MAX = (int)Slot.AutoSave_1;
    public static readonly int MANUAL_SAVE_SLOT_MAX = (int)Slot.Slot_2;

    private static SaveDataHeader m_curHeader;
    private static SaveDataHeader[] m_allHeader;

    /// <summary>
    /// Set by WriteEnd after a successful manual save and by ReadEnd after a manual-slot load;
    /// auto-save slot 0 never becomes current.
    /// </summary>
    public static int m_CurrentSaveLoadSlot = 0;

    private static bool m_IsInit = false;
	private static int ms_saveLoadSlot = 0;
	private enum STATE
    {
		NONE,
		SAVE,
		LOAD,
	}
	/// <summary>
	/// Several names share values: AutoSave and AutoSave_1 are 0, SlotMax and SystemSave are 3, and
	/// Max is 4. Game slots are therefore 0–2, and the system save uses slot 3.
	/// </summary>
	public enum Slot
    {
        AutoSave = 0,
        AutoSave_1 = 0,
        Slot_1 = 1,
        Slot_2 = 2,
        SlotMax = 3,
        SystemSave = 3,
        Max = SlotMax + 1,
    }
	private static STATE ms_state = STATE.NONE;

    private static bool m_IsReady = false;
    /// <summary>
    /// Holds settings parsed from the system slot until Start passes them to
    /// SystemConfig.Initialize. It stays null when no system save exists.
    /// </summary>
    private static SystemSaveData m_temporarySystemSaveData = null;
    public static bool IsReady() { return m_IsReady; }
    /// <summary>
    /// True once any game slot 0–2 has a header stored.
    /// </summary>
    public static bool IsSaveDataPresence()
    {
        int count = 0;
        foreach(var s in m_allHeader)
        {
            if (s != null)
            {
                count++;
            }
        }

		return (count > 0) ? true : false;
    }
    public static SaveDataHeader GetSaveDataHeader(int slot)
    {
        return m_allHeader[slot];
    }

    public class SaveDataHeader
    {
        public System.DateTime m_time;
        /// <summary>
        /// JsonUtility does not serialize DateTime, so the time is also kept as an
        /// invariant-culture string, and SetReadFile rebuilds m_time from it.
        /// </summary>
        public string m_strtime;
        public string m_place;
        public bool m_cleared;
        public bool[] m_dlc;

        public SaveDataHeader(string place)
        {
            m_time = System.DateTime.Now;
            m_strtime = m_time.ToString(System.Globalization.CultureInfo.InvariantCulture);
            m_place = place;
            m_cleared = FlagManager.GetIntegerFlag("F_SYS_GAME_CLEARED") != 0;

			string[] flg =
			{
				"F_DLC_GET_010",
				"F_DLC_GET_020",
				"F_DLC_GET_030",
				"F_DLC_GET_040",
				"F_DLC_GET_050",
				"F_DLC_GET_060",
				"F_DLC_GET_070"
			};
			// m_dlc[0] mirrors F_DLC_GET_010 and m_dlc[6] mirrors F_DLC_GET_070.
			m_dlc = new bool[7];
			for (int i = 0; i < 7; i++)
            {
				m_dlc[i] = FlagManager.GetIntegerFlag(flg[i]) != 0;
			}
		}

		/// <summary>
		/// Fails if the save recorded a DLC the player lacks. For example, m_dlc[2] set requires
		/// Aoc.IsHave(3). A null m_dlc passes.
		/// </summary>
		public bool CheckDLC()
        {
			for (int i = 0; i < 7; i++)
            {
				if (m_dlc != null && m_dlc[i])
                {
					if (!Aoc.IsHave(i + 1))
                    {
						return false;
                    }
                }
            }
			return true;
        }
    }

	/// <summary>
	/// Record written to disk: an empty header marks system settings, and a non-empty one marks
	/// game data.
	/// </summary>
	public class JsonSaveData
    {
		public string m_SaveDataHeader;
		public string m_SaveDataClass;
	}

	void Awake()
	{
		// m_IsInit is static, so every SaveManager after the first removes itself and leaves the
		// shared static state untouched.
		if (m_IsInit)
		{
			// 複数起動されたら自身を削除
			Destroy(this);
			return;
		}
		// 起動
		m_IsInit = true;

        // ヘッダー情報初期化
        m_allHeader = new SaveDataHeader[(int)Slot.Max-1];
    }

    /// <summary>
    /// Runs while ms_state stays NONE, so Update does not touch these reads. Each read is awaited
    /// and applied with prod_load false, so only headers and system settings are kept and no game
    /// data reaches the managers.
    /// </summary>
    IEnumerator Start()
    {
        // 保存データ読み込み（システム設定が先）
        {
            int slot = (int)Slot.SystemSave;
			if (CommonSaveLoad.IsSaveData(slot))
			{
				// ロード予約
				ms_saveLoadSlot = slot;
				// 読み込み開始
				ReadFile(slot);
				// IOイベントが終わるまで待機
				while (!IsGetReadFileWait())
				{
					yield return null;
				}
				// 保存データ読み込み
				SetReadFile(false);
				yield return null;
			}
			// temporaryをSystemConfigに入れる
			SystemConfig.Initialize(m_temporarySystemSaveData);
		}

		// 保存データ読み込み
		for (int i=0; i<(int)Slot.Max-1; i++)
        {
			if (CommonSaveLoad.IsSaveData(i))
			{
				// ロード予約
				ms_saveLoadSlot = i;
				// 読み込み開始
				ReadFile(i);
				// IOイベントが終わるまで待機
				while (!IsGetReadFileWait())
				{
					yield return null;
				}
				// 保存データ読み込み
				SetReadFile(false);
				yield return null;
			}
			else
			{
				// A slot without a save file gets no header.
				m_allHeader[i] = null;
			}
		}
		m_IsReady = true;
	}

	private bool IsAutoSaveSlot(int slot)
    {
        // True only for slot 0 and negative values.
        if (slot > AUTO_SAVE_SLOT_MAX) return false;
        return true;
    }

    /// <summary>
    /// Picks the first empty auto-save slot, otherwise the one with the oldest time. With
    /// AUTO_SAVE_SLOT_MAX at 0 the loop checks only slot 0, so the result is always 0.
    /// </summary>
    private static int GetAutoSaveSlot()
    {
		int idx_empty = -1;
		int idx_oldest = -1;
        for (int i = 0; i < AUTO_SAVE_SLOT_MAX+1; i++)
        {
			if (m_allHeader[i] == null)
			{
				idx_empty = i;
				break;
			}
			if (idx_oldest < 0)
			{
				idx_oldest = i;
				continue;
			}
            if (m_allHeader[i].m_time < m_allHeader[idx_oldest].m_time)
            {
				idx_oldest = i;
            }
        }
        if (idx_empty < 0)
        {
            idx_empty = idx_oldest;
        }
        return idx_empty;
    }

	/// <summary>
	/// Reads SystemConfig's private static s_instance by reflection. Leaving the header null is
	/// what marks the record as system settings when SetReadFile reads it back.
	/// </summary>
	private static void SerializeSystemSaveData(JsonSaveData jsonSaveData)
	{
		// システム設定
		var si_field = typeof(SystemConfig).GetField("s_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField);
		jsonSaveData.m_SaveDataHeader = null;
		jsonSaveData.m_SaveDataClass = JsonUtility.ToJson(si_field.GetValue(null));
	}

	private static void SerializeSaveData(JsonSaveData jsonSaveData)
	{
		// Reaches GameManager's private m_saveData by reflection and stores it beside the header
		// that Save built.
		GameSaveData gameSaveData = 
			(GameSaveData)(Singleton<GameManager>.Instance.GetType().GetField("m_saveData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetField))
			.GetValue(Singleton<GameManager>.Instance);

		jsonSaveData.m_SaveDataHeader = JsonUtility.ToJson(m_curHeader);
		jsonSaveData.m_SaveDataClass = JsonUtility.ToJson(gameSaveData);
	}

	// システム設定　セーブ
	public static void SystemSave()
	{
		if (ms_state != STATE.NONE)
		{
			// セーブ状態ならばセーブ抑制
			return;
		}

		int slot = (int)Slot.SystemSave;

		JsonSaveData jsonSaveData = new JsonSaveData();
		SerializeSystemSaveData(jsonSaveData);
		// セーブ中表示
        MenuManager.Instance.ShowSavingIcon();
        // 保存
        if (WriteFile(jsonSaveData, slot))
		{
			ms_state = STATE.SAVE;
			// セーブスロットを保存
			ms_saveLoadSlot = slot;
		}
	}

	public static void SystemLoad()
	{
		if (ms_state != STATE.NONE)
		{
			// ロード状態ならばロード抑制
			return;
		}

		int slot = (int)Slot.SystemSave;
		if (ReadFile(slot))
		{
			ms_state = STATE.LOAD;
			// ロードスロットを保存
			ms_saveLoadSlot = slot;
		}
	}

	public static void Save(int slot, string place = "どこか")
	{
		if(ms_state != STATE.NONE)
        {
			// セーブ状態ならばセーブ抑制
			return;
        }
		// Slot 0 means auto-save and is resolved by GetAutoSaveSlot, which with the current layout
		// returns 0 again.
		if (slot == 0)
        {
			// オートセーブ指定
			slot = GetAutoSaveSlot();
        }
		// セーブ中表示
		MenuManager.Instance.ShowSavingIcon();
		// セーブ情報
		m_curHeader = new SaveDataHeader(place);
		JsonSaveData jsonSaveData = new JsonSaveData();
		SerializeSaveData(jsonSaveData);
		// 保存
		if (WriteFile(jsonSaveData, slot))
		{
			// Only a write that CommonSaveLoad accepted enters SAVE and records the slot for
			// WriteEnd.
			ms_state = STATE.SAVE;
			// セーブスロットを保存
			ms_saveLoadSlot = slot;
		}
	}

	public static void Load(int slot)
    {
		if (ms_state != STATE.NONE)
		{
			// ロード状態ならばロード抑制
			return;
		}
		if (ReadFile(slot))
		{
			ms_state = STATE.LOAD;
			// ロードスロットを保存
			ms_saveLoadSlot = slot;
		}
	}

	private static bool WriteFile(JsonSaveData json, int slot)
	{
		// The [END] terminator is appended before encryption and stripped again in SetReadFile.
		string jsonString = JsonUtility.ToJson(json) + "[END]";
		return CommonSaveLoad.Write(Crypt.Encrypt(jsonString), slot);
	}

	/// <summary>
	/// Called from Update once no write is in progress. On success, a game slot's header becomes
	/// m_curHeader. The icon, header and state are reset either way, so a failed save still frees
	/// the manager.
	/// </summary>
	private void WriteEnd()
    {
        if (CommonSaveLoad.IsWriteReadSuccess())
        {
            if (ms_saveLoadSlot != (int)Slot.SystemSave)
            {
				// セーブ成功なら
				m_allHeader[ms_saveLoadSlot] = m_curHeader;
                if(!IsAutoSaveSlot(ms_saveLoadSlot)) // アップスロット書き込み
                {
					m_CurrentSaveLoadSlot = ms_saveLoadSlot;
				}
            }
        }
        // セーブ中非表示
        MenuManager.Instance.HideSavingIcon();
        // セーブ情報破棄
        m_curHeader = null;
        // 状態を初期化
        ms_state = STATE.NONE;
	}

	private static bool ReadFile(int slot)
	{
		return CommonSaveLoad.Read(slot);
	}

	/// <summary>
	/// Decrypts the last read buffer and applies it. With prod_load false (startup), only headers
	/// and system settings are kept; with true, the game data is also exported into the managers.
	/// </summary>
	private static void SetReadFile(bool prod_load = true)
	{
		// データを取得して
		string jsonString = Crypt.Decrypt(CommonSaveLoad.GetReadFile());
		// [END]以降の余分な情報を除去
		jsonString = Regex.Replace(jsonString, @"\[END\].*$", "");
		// An empty result after stripping changes nothing.
		if (jsonString != null && jsonString.Length > 0)
		{
			// A parse failure returns silently, leaving headers and managers as they were. The
			// header test below accepts both null and "" because JsonUtility writes a null string
			// field as an empty string.
			JsonSaveData jsonSaveData;
			try
			{
				// データパース
				jsonSaveData = JsonUtility.FromJson<JsonSaveData>(jsonString);
			}
			catch (System.Exception ex)
			{
				// セーブデータが壊れてるならば終了する。
				return;
			}
			// ヘッダかクラスを捨てる。
			if (jsonSaveData.m_SaveDataHeader == null || jsonSaveData.m_SaveDataHeader == "")
			{
				// システム設定を取り出す
				m_temporarySystemSaveData = JsonUtility.FromJson<SystemSaveData>(jsonSaveData.m_SaveDataClass);
            }
            else
            {
				// ゲームヘッダとセーブデータを取り出す
				var header = JsonUtility.FromJson<SaveDataHeader>(jsonSaveData.m_SaveDataHeader);

				DateTime time;
				// 文字列で保持しているのでパース
				if (header.m_strtime != null && header.m_strtime != "")
				{
					// Parsed with the same invariant culture used to write m_strtime. An
					// unparseable string falls back to 1970-01-01, which makes that slot the
					// oldest for GetAutoSaveSlot.
					if (DateTime.TryParse(header.m_strtime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out time))
					{
						// 年月日時分秒
						header.m_time = time;
					}
					else
					{
						string unixTimeFirst = "1970/01/01 00:00:00";
						header.m_time = DateTime.Parse(string.Format("{0:yyyy/MM/dd HH:mm:ss}", unixTimeFirst));
					}
					// A header without a time string is not stored, so the slot keeps its previous
					// entry.
					m_allHeader[ms_saveLoadSlot] = header;
				}

				var data = JsonUtility.FromJson<GameSaveData>(jsonSaveData.m_SaveDataClass);

				if (prod_load)
				{
					// ゲームデータをIOへロード
					data.ExportToGameManager();
					data.ExportToFlagManager();
					data.ExportToQuestFlagManager();
					data.ExportToInventoryManager();      // アイテム、武器、アクセサリ、カスタムパーツ、お守り
					data.ExportToDungeonManager();        // 鍵
				}

			}
		}
	}

	/// <summary>
	/// Marks a manual slot as current without checking IsSaveLoadSuccess, then frees the state.
	/// </summary>
	private void ReadEnd()
    {
		// 状態を初期化
		if (ms_saveLoadSlot != (int)Slot.SystemSave)
		{
            // 今回のロードのスロットを補完したければヘッダのコピー
            if (!IsAutoSaveSlot(ms_saveLoadSlot)) // アップスロット書き込み
			{
				m_CurrentSaveLoadSlot = ms_saveLoadSlot;
			}
		}
		ms_state = STATE.NONE;
    }

	private static bool IsWriteReadEnd()
	{
		// A write has ended once CommonSaveLoad stops reporting one in progress, whether or not it
		// succeeded.
		return (CommonSaveLoad.IsCurrentWriteRead()) ? false : true;
	}

	private static bool IsGetReadFileWait()
	{
		return CommonSaveLoad.IsGetReadFileWait();
	}

	public static bool IsCurrentSaveLoad()
    {
		return (ms_state != STATE.NONE) ? true : false;
    }

	public static bool IsSaveLoadSuccess()
	{
		return CommonSaveLoad.IsWriteReadSuccess();
	}

	// 保存/読み込みを制御する 
	void Update()
	{
		// The only place where a started save or load is completed; NONE does nothing.
		switch (ms_state)
		{
			case STATE.SAVE:
				if (IsWriteReadEnd())
				{
					// セーブ終了を行う
					WriteEnd();
				}
				break;
			case STATE.LOAD:
				// For the system slot, SetReadFile only refills m_temporarySystemSaveData, which
				// is not passed to SystemConfig here.
				if (IsGetReadFileWait())
				{
					// 保存情報をゲームの情報に反映
					SetReadFile(true);
					// ロード終了を行う
					ReadEnd();
				}
				break;
			default:
				break;
		}
	}

    // セーブデータ削除
    public static void SaveDataDelete()
    {
    }

    // システムセーブデータ削除
    public static void SystemSaveDataDelete()
    {
    }
}
}
