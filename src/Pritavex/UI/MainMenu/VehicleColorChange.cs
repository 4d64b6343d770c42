/*
 * Lets the player recolor a vehicle part by part. Initialize builds a list with one entry per
 * weapon, then the vehicle body, and records each part's current ColorIndex as a backup. Choosing
 * an entry sets _vehicleEntity, _weaponEntity and _choiceID and shows the color panels. The panels
 * call back into FocusColor for a live preview, ChangeColor and ChangeDefault for yes/no-confirmed
 * changes, and ChangeCamouflage for an immediate toggle. Confirmed changes overwrite the backups.
 * Cancel returns to the list and, depending on _changedColor and _defaultChange, either keeps the
 * confirmed color, reapplies a default reset, or restores every part from its backup.
 */
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI.MainMenu
{
	public class VehicleColorChange : MonoBehaviour
	{
		/// <summary>
		/// Each panel is initialized with the chassis id and the four callbacks. Element 0 serves
		/// two roles: its parent object is toggled to show or hide all panels at once, and it
		/// receives the cursor when a part is chosen.
		/// </summary>
		[SerializeField]
		[Header("カラーパネル")]
		private VehicleColorPanel[] _vehicleColorPanelArray;

		[SerializeField]
		[Header("メニューカーソルターゲット")]
		private MenuCursorTarget _menuCursorTarget;

		[SerializeField]
		[Header("ダイヤログ生成位置")]
		private GameObject _dialogRootObject;

		[SerializeField]
		[Header("カラーセレクトの部位リストオブジェクト")]
		private GameObject _selectList;

		[SerializeField]
		[Header("カラーセレクトの部位リスト")]
		private ListController _listColorChange;

		/// <summary>
		/// Holds one entry per weapon, in GetAllWeapons order, followed by the body entry, so a
		/// list id indexes straight into it. colorIndexBackup holds each part's last confirmed
		/// color.
		/// </summary>
		private List<VehicleColorChange.ListControllerParameterColorChange> _listVehicleParam = new List<VehicleColorChange.ListControllerParameterColorChange>();

		private VehicleColorChange.Callback _callback;

		private CommonDialog _commonDialogComponent;

		private VehicleEntity _vehicleEntity;

		private ItemVehicleWeaponEntity _weaponEntity;

		private StatusVehicleData _vehicleData;

		private MenuCursorTarget _lastSelectTarget;

		/// <summary>
		/// Index into _listVehicleParam of the part being edited; confirm and default reset write
		/// that entry's backup.
		/// </summary>
		private int _choiceID;

		/// <summary>
		/// Palette id held while a yes/no dialog waits for its answer.
		/// </summary>
		private int _choicePalleteID;

		/// <summary>
		/// Set to true only by a confirmed change and reset by every focus, so Cancel reads it as
		/// "the last action was a confirm with no preview after it".
		/// </summary>
		private bool _changedColor;

		private bool _camouflageFlag;

		/// <summary>
		/// -1 means no default reset is pending; any other value is the color chosen by
		/// DialogColorUndoYes, which Cancel reapplies.
		/// </summary>
		private int _defaultChange = -1;

		private Dictionary<VehicleColorChange.MessageType, string> _messageDictionary = new Dictionary<VehicleColorChange.MessageType, string>
		{
			{
				VehicleColorChange.MessageType.COLOR_CHANGE,
				"カラーを変更しますか？"
			},
			{
				VehicleColorChange.MessageType.COLOR_UNDO,
				"カラーをデフォルトに戻しますか？"
			}
		};

		/// <summary>
		/// Guide labels are resolved through TextUtils once, when the component is constructed.
		/// </summary>
		private Dictionary<VehicleColorChange.ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<VehicleColorChange.ButtonGuideMessage, string>
		{
			{
				VehicleColorChange.ButtonGuideMessage.DECISION,
				TextUtils.GetMessage("ui_000_00_0086")
			},
			{
				VehicleColorChange.ButtonGuideMessage.RETURN,
				TextUtils.GetMessage("ui_000_00_0087")
			},
			{
				VehicleColorChange.ButtonGuideMessage.REMOVE,
				TextUtils.GetMessage("ui_100_00_0014")
			},
			{
				VehicleColorChange.ButtonGuideMessage.DEFAULT,
				TextUtils.GetMessage("ui_000_00_0090")
			},
			{
				VehicleColorChange.ButtonGuideMessage.CAMOUFLAGE,
				TextUtils.GetMessage("ui_110_10_0100")
			}
		};

		private ButtonGuide _buttonGuide;

		private VehicleColorChange.ButtonGuideType _currentButtonGuideType;

		private MenuTitle _menuTitle;

		/// <summary>
		/// Returns early when the type is unchanged, so repeated focus events do not rebuild the
		/// guide. The field starts at CANCEL_ONLY (enum value 0), so a first call with CANCEL_ONLY
		/// does nothing. Each case fills the leading slots of the six guide elements and hides the
		/// remaining ones.
		/// </summary>
		public void SetButtonGuide(VehicleColorChange.ButtonGuideType type)
		{
			if (this._currentButtonGuideType == type)
			{
				return;
			}
			this._currentButtonGuideType = type;
			switch (type)
			{
			case VehicleColorChange.ButtonGuideType.CANCEL_ONLY:
				this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[VehicleColorChange.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
				this._buttonGuide.InitializeElement(1, false, "", "", false);
				this._buttonGuide.InitializeElement(2, false, "", "", false);
				this._buttonGuide.InitializeElement(3, false, "", "", false);
				this._buttonGuide.InitializeElement(4, false, "", "", false);
				this._buttonGuide.InitializeElement(5, false, "", "", false);
				return;
			case VehicleColorChange.ButtonGuideType.CANCEL_DECISION:
				this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[VehicleColorChange.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
				this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[VehicleColorChange.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
				this._buttonGuide.InitializeElement(2, false, "", "", false);
				this._buttonGuide.InitializeElement(3, false, "", "", false);
				this._buttonGuide.InitializeElement(4, false, "", "", false);
				this._buttonGuide.InitializeElement(5, false, "", "", false);
				return;
			case VehicleColorChange.ButtonGuideType.SELECT_COLOR:
				// Slot order while picking a color: default on Y, camouflage on X, return on B,
				// decide on A.
				this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[VehicleColorChange.ButtonGuideMessage.DEFAULT], UiUtils.IconType.TYPE_Y, false, false);
				this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[VehicleColorChange.ButtonGuideMessage.CAMOUFLAGE], UiUtils.IconType.TYPE_X, false, false);
				this._buttonGuide.InitializeElement(2, true, this._buttonGuideDictionary[VehicleColorChange.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
				this._buttonGuide.InitializeElement(3, true, this._buttonGuideDictionary[VehicleColorChange.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
				this._buttonGuide.InitializeElement(4, false, "", "", false);
				this._buttonGuide.InitializeElement(5, false, "", "", false);
				return;
			case VehicleColorChange.ButtonGuideType.NONE:
				this._buttonGuide.InitializeElement(0, false, "", "", false);
				this._buttonGuide.InitializeElement(1, false, "", "", false);
				this._buttonGuide.InitializeElement(2, false, "", "", false);
				this._buttonGuide.InitializeElement(3, false, "", "", false);
				this._buttonGuide.InitializeElement(4, false, "", "", false);
				this._buttonGuide.InitializeElement(5, false, "", "", false);
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Resets all per-session state before building the list, so the backups capture the colors
		/// as they are before any preview. With intoFlag set, it refreshes the status view, moves
		/// the cursor into the list, and pushes cursor history; CancelWeaponList later pops that
		/// history entry.
		/// </summary>
		public void Initialize(VehicleEntity vehicleEntity, StatusVehicleData vehicleData, ButtonGuide buttonGuide, MenuTitle menuTitle, bool intoFlag = true, VehicleColorChange.Callback callback = null)
		{
			this._vehicleEntity = vehicleEntity;
			this._vehicleData = vehicleData;
			this._weaponEntity = null;
			this._changedColor = false;
			this._defaultChange = -1;
			// Dereferences vehicleEntity, so a null entity throws here.
			this._camouflageFlag = this._vehicleEntity.CamouflagePaint;
			this._callback = callback;
			this._buttonGuide = buttonGuide;
			this._menuTitle = menuTitle;
			this.MakeWeaponList();
			for (int i = 0; i < this._vehicleColorPanelArray.Length; i++)
			{
				this._vehicleColorPanelArray[i].Initialize(this._vehicleEntity.ChassisId, new VehicleColorPanel.Callback(this.ChangeColor), new VehicleColorPanel.Callback(this.ChangeCamouflage), new VehicleColorPanel.Callback(this.ChangeDefault), new VehicleColorPanel.Callback(this.FocusColor));
			}
			this.SetColorPanelActive(false);
			if (intoFlag)
			{
				this._vehicleData.SetUpParameter(this._vehicleEntity, true, false);
				Singleton<MenuCursor>.Instance.MoveInto(this._menuCursorTarget);
				Singleton<MenuCursor>.Instance.MoveHistoryPush();
				this._listColorChange.SetActive(true);
			}
		}

		/// <summary>
		/// The body entry is added last and its weaponEntity is left null; DecideWeaponList and the
		/// handlers use that null to tell the body apart from a weapon. Example: a vehicle with two
		/// weapons gives ids 0 and 1 for the weapons and id 2 for the body.
		/// </summary>
		private void MakeWeaponList()
		{
			this._selectList.SetActive(true);
			this._listVehicleParam.Clear();
			foreach (ItemVehicleWeaponEntity itemVehicleWeaponEntity in this._vehicleEntity.GetAllWeapons(true, false))
			{
				VehicleColorChange.ListControllerParameterColorChange listControllerParameterColorChange = new VehicleColorChange.ListControllerParameterColorChange();
				listControllerParameterColorChange.Initialize(ListController.FactorType.NAME_ONLY, itemVehicleWeaponEntity.MasterData.PublicName, false, -1, -1, 0, false, false);
				listControllerParameterColorChange.weaponEntity = itemVehicleWeaponEntity;
				listControllerParameterColorChange.vehicleEntity = this._vehicleEntity;
				listControllerParameterColorChange.colorIndexBackup = itemVehicleWeaponEntity.ColorIndex;
				this._listVehicleParam.Add(listControllerParameterColorChange);
			}
			VehicleColorChange.ListControllerParameterColorChange listControllerParameterColorChange2 = new VehicleColorChange.ListControllerParameterColorChange();
			listControllerParameterColorChange2.Initialize(ListController.FactorType.NAME_ONLY, this._vehicleEntity.MasterData.PublicName, false, -1, -1, 0, false, false);
			listControllerParameterColorChange2.vehicleEntity = this._vehicleEntity;
			listControllerParameterColorChange2.colorIndexBackup = this._vehicleEntity.ColorIndex;
			this._listVehicleParam.Add(listControllerParameterColorChange2);
			List<ListControllerParameterBase> list = new List<ListControllerParameterBase>();
			// ListController takes the base parameter type, so the entries are copied into a
			// base-typed list.
			list.AddRange(this._listVehicleParam);
			this._listColorChange.SetMode(ListController.Mode.MAIN_MENU, false);
			this._listColorChange.Initialize(list, 0, 8, new ListController.DecideCallback(this.DecideWeaponList), new ListController.CancelCallback(this.CancelWeaponList), new ListController.FocusCallback(this.FocusWeaponList), null, null, null);
		}

		/// <summary>
		/// Makes the chosen entry the edit target; for the body entry, _weaponEntity becomes null.
		/// Hides the list, shows the panels, puts the cursor on the first panel, and adds a title
		/// segment that Cancel removes.
		/// </summary>
		private void DecideWeaponList(int id)
		{
			this._vehicleEntity = this._listVehicleParam[id].vehicleEntity;
			this._weaponEntity = this._listVehicleParam[id].weaponEntity;
			this._choiceID = id;
			this._listColorChange.gameObject.SetActive(false);
			this.SetColorPanelActive(true);
			Singleton<MenuCursor>.Instance.Move(this._vehicleColorPanelArray[0].gameObject.GetComponent<MenuCursorTarget>());
			string text;
			if (this._weaponEntity != null)
			{
				text = this._weaponEntity.MasterData.PublicName;
			}
			else
			{
				text = this._vehicleEntity.MasterData.PublicName;
			}
			this._menuTitle.Add(text);
		}

		/// <summary>
		/// Leaves the color screen entirely: runs the owner's callback, hides the dialog root, pops
		/// the history pushed in Initialize, then moves back.
		/// </summary>
		private void CancelWeaponList(int id)
		{
			if (this._callback != null)
			{
				this._callback();
			}
			this._dialogRootObject.SetActive(false);
			Singleton<MenuCursor>.Instance.MoveHistoryPop();
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		private void FocusWeaponList(int id)
		{
			this.SetButtonGuide(VehicleColorChange.ButtonGuideType.CANCEL_DECISION);
		}

		private void ColorPanelInitialize()
		{
		}

		private void SetColorPanelActive(bool activeFlag)
		{
			this._vehicleColorPanelArray[0].gameObject.transform.parent.gameObject.SetActive(activeFlag);
		}

		/// <summary>
		/// Toggles camouflage on the whole vehicle whatever part is selected, and ignores
		/// paletteID. No dialog is shown, and Cancel does not undo it.
		/// </summary>
		private void ChangeCamouflage(int paletteID)
		{
			if (this._vehicleEntity == null)
			{
				return;
			}
			if (!this._vehicleEntity.CamouflagePaint)
			{
				this._vehicleEntity.CamouflagePaint = true;
			}
			else
			{
				this._vehicleEntity.CamouflagePaint = false;
			}
			this._vehicleData.RepaintVehicleModel();
		}

		/// <summary>
		/// Stores the palette id and the current cursor target, then opens a confirmation dialog.
		/// Both answers move the cursor back to that stored target.
		/// </summary>
		private void ChangeColor(int paletteID)
		{
			if (this._vehicleEntity == null && this._weaponEntity == null)
			{
				return;
			}
			this._choicePalleteID = paletteID;
			this._lastSelectTarget = Singleton<MenuCursor>.Instance.Current;
			this._dialogRootObject.SetActive(true);
			this._commonDialogComponent = UiUtils.InstantiateCommonDialog(this._dialogRootObject);
			this._commonDialogComponent.OpenYesNo("", this._messageDictionary[VehicleColorChange.MessageType.COLOR_CHANGE], new CommonDialog.Callback(this.DialogColorChangeYes), new CommonDialog.Callback(this.DialogColorChangeNo));
		}

		/// <summary>
		/// Preview on focus: the weapon wins when one is selected, otherwise the body gets the
		/// color. Clearing _changedColor means a later Cancel restores the backups unless another
		/// confirm happens first.
		/// </summary>
		private void FocusColor(int paletteID)
		{
			if (this._weaponEntity != null)
			{
				this._weaponEntity.ColorIndex = paletteID;
			}
			else if (this._vehicleEntity != null)
			{
				this._vehicleEntity.ColorIndex = paletteID;
			}
			this._vehicleData.RepaintVehicleModel();
			this._changedColor = false;
			this.SetButtonGuide(VehicleColorChange.ButtonGuideType.SELECT_COLOR);
		}

		/// <summary>
		/// Commits the held palette id, marks the change confirmed, drops any pending default
		/// reset, and stores the id as the part's new backup so UndoToFirstColor keeps it. If the
		/// vehicle has a live VehicleBehavior, it is repainted as well.
		/// </summary>
		private void DialogColorChangeYes()
		{
			if (this._weaponEntity != null)
			{
				this._weaponEntity.ColorIndex = this._choicePalleteID;
			}
			else if (this._vehicleEntity != null)
			{
				this._vehicleEntity.ColorIndex = this._choicePalleteID;
			}
			this._changedColor = true;
			this._defaultChange = -1;
			this._listVehicleParam[this._choiceID].colorIndexBackup = this._choicePalleteID;
			this._vehicleData.RepaintVehicleModel();
			VehicleBehavior vehicleEntityToVehicleBehavior = UiUtils.GetVehicleEntityToVehicleBehavior(this._vehicleEntity);
			if (vehicleEntityToVehicleBehavior != null)
			{
				vehicleEntityToVehicleBehavior.Repaint();
			}
			Singleton<MenuCursor>.Instance.Move(this._lastSelectTarget);
		}

		private void DialogColorChangeNo()
		{
			Singleton<MenuCursor>.Instance.Move(this._lastSelectTarget);
		}

		/// <summary>
		/// Goes back from the panels to the list. Branches in order: a pending default reset is
		/// reapplied, because later previews may have overwritten it; otherwise, if the last action
		/// was a confirm, colors stay as they are; otherwise every preview is undone. Example:
		/// confirm palette 3, then focus palette 5; _changedColor is false, so the part returns to
		/// its backup 3.
		/// </summary>
		public void Cancel()
		{
			this.SetColorPanelActive(false);
			this._listColorChange.gameObject.SetActive(true);
			this._listColorChange.SetActive(true);
			if (this._weaponEntity != null && this._defaultChange != -1)
			{
				this._weaponEntity.ColorIndex = this._defaultChange;
				this._vehicleData.RepaintVehicleModel();
			}
			else if (this._vehicleEntity != null && this._defaultChange != -1)
			{
				this._vehicleEntity.ColorIndex = this._defaultChange;
				this._vehicleData.RepaintVehicleModel();
			}
			else if (!this._changedColor)
			{
				this.UndoToFirstColor();
			}
			this._changedColor = false;
			this._defaultChange = -1;
			this._menuTitle.RemoveLastTitle();
		}

		/// <summary>
		/// Same dialog pattern as ChangeColor, but with the reset prompt and the undo handlers.
		/// </summary>
		private void ChangeDefault(int paletteID)
		{
			if (this._vehicleEntity == null)
			{
				return;
			}
			this._choicePalleteID = paletteID;
			this._lastSelectTarget = Singleton<MenuCursor>.Instance.Current;
			this._dialogRootObject.SetActive(true);
			this._commonDialogComponent = UiUtils.InstantiateCommonDialog(this._dialogRootObject);
			this._commonDialogComponent.OpenYesNo("", this._messageDictionary[VehicleColorChange.MessageType.COLOR_UNDO], new CommonDialog.Callback(this.DialogColorUndoYes), new CommonDialog.Callback(this.DialogColorUndoNo));
		}

		/// <summary>
		/// Applies the vehicle master's DefaultColor to the selected part and records it both as
		/// the pending reset and as the part's backup. The view is refreshed through
		/// SetUpParameter.
		/// </summary>
		private void DialogColorUndoYes()
		{
			if (this._weaponEntity != null)
			{
				this._weaponEntity.ColorIndex = this._vehicleEntity.MasterData.DefaultColor;
				this._defaultChange = this._weaponEntity.ColorIndex;
			}
			else if (this._vehicleEntity != null)
			{
				this._vehicleEntity.ColorIndex = this._vehicleEntity.MasterData.DefaultColor;
				this._defaultChange = this._vehicleEntity.ColorIndex;
			}
			this._listVehicleParam[this._choiceID].colorIndexBackup = this._defaultChange;
			this._vehicleData.SetUpParameter(this._vehicleEntity, true, false);
			Singleton<MenuCursor>.Instance.Move(this._lastSelectTarget);
		}

		private void DialogColorUndoNo()
		{
			Singleton<MenuCursor>.Instance.Move(this._lastSelectTarget);
		}

		/// <summary>
		/// The first loop restores each weapon. In the second loop, every entry, weapon entries
		/// included, references the same vehicle, so the body color is overwritten once per entry
		/// and the body entry's backup, being last, is what remains. Example: with weapon backup 2
		/// and body backup 5, the body is set to 2 and then to 5.
		/// </summary>
		private void UndoToFirstColor()
		{
			foreach (VehicleColorChange.ListControllerParameterColorChange listControllerParameterColorChange in this._listVehicleParam)
			{
				if (listControllerParameterColorChange.weaponEntity != null)
				{
					listControllerParameterColorChange.weaponEntity.ColorIndex = listControllerParameterColorChange.colorIndexBackup;
					this._vehicleData.RepaintVehicleModel();
				}
			}
			foreach (VehicleColorChange.ListControllerParameterColorChange listControllerParameterColorChange2 in this._listVehicleParam)
			{
				if (listControllerParameterColorChange2.vehicleEntity != null)
				{
					listControllerParameterColorChange2.vehicleEntity.ColorIndex = listControllerParameterColorChange2.colorIndexBackup;
				}
			}
			this._vehicleData.RepaintVehicleModel();
		}

		public enum ButtonGuideType
		{
			CANCEL_ONLY,
			CANCEL_DECISION,
			SELECT_COLOR,
			NONE
		}

		public enum ButtonGuideMessage
		{
			DECISION,
			RETURN,
			REMOVE,
			DEFAULT,
			CAMOUFLAGE
		}

		private enum MessageType
		{
			COLOR_CHANGE,
			COLOR_UNDO
		}

		public delegate void Callback();

		/// <summary>
		/// List row that carries the part it edits and that part's last confirmed color.
		/// </summary>
		private class ListControllerParameterColorChange : ListControllerParameterBase
		{
			public ItemVehicleWeaponEntity weaponEntity;

			public VehicleEntity vehicleEntity;

			public int colorIndexBackup;
		}
	}
}
