/*
 * Saves and loads a JSON string for each numbered slot as a file under the persistent data path.
 * Write or Read creates a temporary helper GameObject and records the request in shared static
 * state; the helper's Update does the file work on a later frame. Storage and broken errors become
 * ERROR one frame after they occur, and the helper destroys itself once the state reaches SUCCCESS
 * or ERROR. A read is finished by polling IsGetReadFileWait and then calling GetReadFile. Only one
 * request can run at a time.
 */
using System.IO;
using Garvaren.Core;
using UnityEngine;

namespace Garvaren.Platform
{
	public class CommonSaveLoad : MonoBehaviour
	{
		private enum STATE
		{
			NONE,
			WRITE_START,
			READ_START,
			READ_GET_WAIT,
			STORAGE_ERROR,
			BROKEN_ERROR,
			SUCCCESS,
			ERROR
		}

		public static string folderPath = Application.persistentDataPath + "/";

		public static bool notErrorDialog = false;

		private static int ms_slot;

		private static STATE ms_state = STATE.NONE;

		private static CommonSaveLoad ms_instance = null;

		private string m_json;

		public static bool IsSaveData(int slot)
		{
			return File.Exists(GetFilePath(slot));
		}

		/// <summary>
		/// Returns false and leaves the state alone while a helper object already exists. The file
		/// is written on the helper's next Update, not inside this call.
		/// </summary>
		public static bool Write(string json_str, int slot)
		{
			if (Create())
			{
				ms_slot = slot;
				ms_state = STATE.WRITE_START;
				ms_instance.m_json = json_str;
				return true;
			}
			return false;
		}

		public static bool Write(SaveManager.JsonSaveData data, int slot)
		{
			return Write(JsonUtility.ToJson(data), slot);
		}

		public static bool Read(int slot)
		{
			if (Create())
			{
				ms_slot = slot;
				ms_state = STATE.READ_START;
				return true;
			}
			return false;
		}

		public static bool IsCurrentWriteRead()
		{
			return ms_instance != null;
		}

		/// <summary>
		/// True while read text is waiting for GetReadFile, and also once the operation has failed.
		/// Callers should check IsWriteReadError before they take the text.
		/// </summary>
		public static bool IsGetReadFileWait()
		{
			if (ms_state != STATE.READ_GET_WAIT)
			{
				return ms_state == STATE.ERROR;
			}
			return true;
		}

		/// <summary>
		/// Hands over the read text and moves the state to SUCCCESS, which lets the next Update
		/// destroy the helper. Until this is called after a successful read, the helper stays alive
		/// and Read or Write keep returning false. In any other state it returns "".
		/// </summary>
		public static string GetReadFile()
		{
			if (ms_state == STATE.READ_GET_WAIT)
			{
				ms_state = STATE.SUCCCESS;
				return ms_instance.m_json;
			}
			return "";
		}

		public static bool IsWriteReadSuccess()
		{
			return ms_state == STATE.SUCCCESS;
		}

		public static bool IsWriteReadError()
		{
			return ms_state == STATE.ERROR;
		}

		private static bool Create()
		{
			if (ms_instance == null)
			{
				ms_instance = new GameObject().AddComponent<CommonSaveLoad>();
				return true;
			}
			return false;
		}

		private static string GetFilePath(int slot)
		{
			// Slot 2 gives folderPath + "save_data2", with no extension.
			return folderPath + "save_data" + slot;
		}

		private void WriteReadEnd()
		{
			ms_instance = null;
			UnityEngine.Object.Destroy(base.gameObject);
		}

		private void WriteFile()
		{
			string jsonString = m_json;
			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
			// FileMode.Create replaces any existing file for the slot. BinaryWriter writes the
			// string with a length prefix, which BinaryReader.ReadString expects when reading.
			FileStream fileStream = new FileStream(GetFilePath(ms_slot), FileMode.Create, FileAccess.Write);
			BinaryWriter binaryWriter = new BinaryWriter(fileStream);
			binaryWriter.Write(jsonString);
			binaryWriter.Close();
			fileStream.Close();
			ms_state = STATE.SUCCCESS;
		}

		private void ReadFile()
		{
			string filePath = GetFilePath(ms_slot);
			// With no file, the read ends in a storage error.
			if (File.Exists(filePath))
			{
				FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
				BinaryReader binaryReader = new BinaryReader(fileStream);
				if (binaryReader != null)
				{
					try
					{
						// A file that cannot be read back as a length-prefixed string is deleted
						// and reported as BROKEN_ERROR.
						m_json = binaryReader.ReadString();
					}
					catch
					{
						binaryReader.Close();
						fileStream.Close();
						File.Delete(filePath);
						ms_state = STATE.BROKEN_ERROR;
						return;
					}
					binaryReader.Close();
					fileStream.Close();
					ms_state = STATE.READ_GET_WAIT;
				}
			}
			else
			{
				ms_state = STATE.STORAGE_ERROR;
			}
		}

		private void Update()
		{
			switch (ms_state)
			{
			case STATE.WRITE_START:
				WriteFile();
				break;
			case STATE.READ_START:
				ReadFile();
				break;
			// Both error kinds are held for one frame and then folded into ERROR. The next frame's
			// default branch then ends the helper.
			case STATE.STORAGE_ERROR:
			case STATE.BROKEN_ERROR:
				ms_state = STATE.ERROR;
				break;
			default:
				if (ms_state == STATE.SUCCCESS || ms_state == STATE.ERROR)
				{
					WriteReadEnd();
				}
				break;
			}
		}

		public static void SaveDataDelete(int slot)
		{
			string filePath = GetFilePath(slot);
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
		}
	}
}
