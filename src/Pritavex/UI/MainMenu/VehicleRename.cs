/*
 * Renames a vehicle, taking text from a TMP input field or from a platform text dialog polled in
 * Update. Decide checks the text first against the word filter, then against the length limit, and
 * shows either a caution or a yes/no confirmation in a dialog instantiated from a prefab. Every
 * dialog outcome ends in Cancel, which runs the owner's callback, hides the dialog root and moves
 * the cursor back; a confirmed rename first stores the name and refreshes vehicle names
 * everywhere.
 */
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using TMPro;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
	public class VehicleRename : MonoBehaviour
	{
		[SerializeField]
		[Header("InputField")]
		private TMP_InputField _inputField;

		[SerializeField]
		[Header("メニューカーソルターゲット")]
		private MenuCursorTarget _menuCursorTarget;

		[SerializeField]
		[Header("ダイヤログ生成位置")]
		private GameObject _dialogRootObject;

		private CommonDialog _commonDialogComponent;

		private VehicleRename.Callback _callback;

		private VehicleEntity _vehicleEntity;

		private StatusVehicleData _vehicleData;

		/// <summary>
		/// The checks below use the literal 8 rather than this constant.
		/// </summary>
		private const int NAME_MAX_COUNT = 8;

		/// <summary>
		/// Keys looked up in MasterManager.MessageTexts to get text in the selected language.
		/// </summary>
		private Dictionary<VehicleRename.MessageType, string> MessageDictionary = new Dictionary<VehicleRename.MessageType, string>
		{
			{
				VehicleRename.MessageType.NAME_CHANGE,
				"ui_N00_00_0010"
			},
			{
				VehicleRename.MessageType.NAME_MAX,
				"ui_N00_00_0020"
			},
			{
				VehicleRename.MessageType.NAME_NG,
				"ui_N00_00_0030"
			}
		};

		/// <summary>
		/// Prefills the field with the current name, so confirming without edits keeps it.
		/// </summary>
		public void Initialize(VehicleEntity vehicleEntity, StatusVehicleData vehicleData, bool intoFlag = true, VehicleRename.Callback callback = null)
		{
			this._vehicleEntity = vehicleEntity;
			this._vehicleData = vehicleData;
			this._inputField.text = this._vehicleEntity.VehicleName;
			this._callback = callback;
			if (intoFlag)
			{
				Singleton<MenuCursor>.Instance.MoveInto(this._menuCursorTarget);
			}
		}

		/// <summary>
		/// Polled every frame: OK copies the platform dialog's text into the field and runs the
		/// normal Decide flow, CANCEL or ERROR leave the screen, and any other result does nothing.
		/// </summary>
		private void Update()
		{
			PlatformDialogManager.Resut result = PlatformDialogManager.GetResult();
			if (result == PlatformDialogManager.Resut.OK)
			{
				this._inputField.text = PlatformDialogManager.GetText();
				this.Decide();
				return;
			}
			if (result != PlatformDialogManager.Resut.CANCEL && result != PlatformDialogManager.Resut.ERROR)
			{
				return;
			}
			this.Cancel();
		}

		/// <summary>
		/// Creates a fresh dialog for every attempt. A caution's only button leads to Cancel, so a
		/// rejected name closes the screen instead of reopening input. Example: a 9-character name
		/// fails the length check, and the caution's &lt;NUM&gt; placeholder is replaced with 8.
		/// </summary>
		public void Decide()
		{
			this._inputField.DeactivateInputField(false);
			this._commonDialogComponent = this.InstantiateCommonDialog();
			this._dialogRootObject.SetActive(true);
			if (this.IsNgWord(this._inputField.text))
			{
				MmMessageText.Param param = Singleton<MasterManager>.Instance.MessageTexts.Find(this.MessageDictionary[VehicleRename.MessageType.NAME_NG]);
				this._commonDialogComponent.OpenCaution("", param.TextSelectLanguage, new CommonDialog.Callback(this.DialogRenameNo));
				return;
			}
			if (this.IsOverNameCount(this._inputField.text))
			{
				string text = Singleton<MasterManager>.Instance.MessageTexts.Find(this.MessageDictionary[VehicleRename.MessageType.NAME_MAX]).TextSelectLanguage.Replace("<NUM>", 8.ToString());
				this._commonDialogComponent.OpenCaution("", text, new CommonDialog.Callback(this.DialogRenameNo));
				return;
			}
			MmMessageText.Param param2 = Singleton<MasterManager>.Instance.MessageTexts.Find(this.MessageDictionary[VehicleRename.MessageType.NAME_CHANGE]);
			this._commonDialogComponent.OpenYesNo("", param2.TextSelectLanguage, new CommonDialog.Callback(this.DialogRenameYes), new CommonDialog.Callback(this.DialogRenameNo));
			// Shows the entered name under the confirmation question.
			this._commonDialogComponent.SetSubMessage(this._inputField.text);
		}

		/// <summary>
		/// After storing the name, refreshes the status view and all displayed vehicle names, then
		/// leaves through Cancel.
		/// </summary>
		private void DialogRenameYes()
		{
			this._vehicleEntity.VehicleName = this._inputField.text;
			this._vehicleData.SetUpParameter(this._vehicleEntity, false, false);
			UiUtils.UpdateAllVehicleName();
			this.Cancel();
		}

		private void DialogRenameNo()
		{
			this.Cancel();
		}

		/// <summary>
		/// Resets the field to the master public name and sends it through the same checks and
		/// confirmation.
		/// </summary>
		public void Undo()
		{
			this._inputField.text = this._vehicleEntity.MasterData.PublicName;
			this.Decide();
		}

		public void Cancel()
		{
			if (this._callback != null)
			{
				this._callback();
			}
			this._dialogRootObject.SetActive(false);
			this._inputField.DeactivateInputField(false);
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		/// <summary>
		/// Length counts UTF-16 code units, so a character outside the BMP counts as 2.
		/// </summary>
		private bool IsOverNameCount(string newName)
		{
			return newName.Length > 8;
		}

		private bool IsNgWord(string word)
		{
			return false;
		}

		/// <summary>
		/// Loads the rename dialog prefab from Resources and parents it under the dialog root; logs
		/// a warning and returns null if the prefab is missing.
		/// </summary>
		private CommonDialog InstantiateCommonDialog()
		{
			GameObject gameObject = Resources.Load<GameObject>("Prefabs/Common/DialogYesNo_Rename");
			if (gameObject == null)
			{
				Debug.LogWarning("InstantiateCommonDialog Resources Not Found.");
				return null;
			}
			return Object.Instantiate<GameObject>(gameObject, this._dialogRootObject.transform).GetComponent<CommonDialog>();
		}

		private enum MessageType
		{
			NAME_CHANGE,
			NAME_MAX,
			NAME_NG
		}

		public delegate void Callback();
	}
}
