/*
 * Lets the player pick a background or frame image for the dog view from the master image list,
 * previewing each entry before applying it to scene objects. MenuInitualize builds one mode object
 * per image type, and each mode's constructor starts loading preview sprites on a separate
 * persistent loader object and looks up the scene Image components it will change. MenuStart
 * chooses a mode from the startup data, and Start on that mode fills the menu list, whose focus
 * callbacks update the preview and whose decide callbacks load the full sprite and then close the
 * menu. MenuIn holds the menu sequence behind a loading icon until the chosen mode reports its
 * previews loaded.
 */
using Dogs;
using Dogs.Core;
using Dogs.DLC;
using Dogs.Master;
using Garvaren.Core;
using Garvaren.Library;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Garvaren.UI
{
	/// <summary>
	/// Each phase method below ends by calling MenuSequenceNext, directly or after an animation or
	/// wait, except MenuStartWait, which does nothing.
	/// </summary>
	public class DogViewImageConifgMenu : MenuSequenceBase
	{
		#region Component
		/// <summary>
		/// Empty component whose only job is to host the preview loading coroutine, since the mode
		/// classes are not MonoBehaviours.
		/// </summary>
		private class PreviewImageLoader : MonoBehaviour { }
		#endregion

		#region Mode
		/// <summary>
		/// Shared list-building, unlock check and apply flow for one image type; subclasses supply
		/// the preview sprites, the scene objects and how a chosen entry is applied.
		/// </summary>
		private abstract class DogViewImageConfigeModeBase
		{
			protected DogViewImageConifgMenu Menu;

			//読み込めているかを外部へ伝える
			public bool isPreviewImageLoaded = false;

			/// <summary>画像タイプ</summary>
			protected MmDogViewImageData.DogViewImageType _imagetype;
			/// <summary>画像タイプ</summary>
			public MmDogViewImageData.DogViewImageType ImageType { get { return _imagetype; } }
			/// <summary>プレビュー画像のサフィクス</summary>
			protected const string _previewSuffix = "_Preview";
			/// <summary>メニュー項目</summary>
			protected const string _unOpenedText = "????";

			/// <summary>背景データリスト</summary>
			protected IReadOnlyList<MmDogViewImageData.Param> _imageDataList = new List<MmDogViewImageData.Param>();

			/// <summary>
			/// Preview loading begins here, so it runs from MenuInitualize onward, before the menu
			/// is ever opened. In C# derived field initializers run before this constructor, so the
			/// subclass preview dictionaries already exist when the first load callback arrives.
			/// </summary>
			public DogViewImageConfigeModeBase(DogViewImageConifgMenu menu)
			{
				Menu = menu;
				_imageDataList = MasterManager.DogViewImageData.List;
				var obj = new GameObject("[PreviewImageLoader]");
				// Kept across scene loads so loading is not cut off; Load destroys this object
				// once the previews are done.
				DontDestroyOnLoad(obj);
				var loader = obj.AddComponent<PreviewImageLoader>();
				loader.StartCoroutine(Load(loader));
				// Runs before the subclass constructor body, so _imagetype still has its default
				// value at this point.
				GetImageObject();
			}
			/// <summary>
			/// Waits for the subclass LoadPreviewImage to finish, flags the mode as loaded and
			/// removes the temporary loader object.
			/// </summary>
			public IEnumerator Load(PreviewImageLoader loader)
			{
				yield return loader.StartCoroutine(LoadPreviewImage());
				isPreviewImageLoaded = true;
				Destroy(loader.gameObject);
			}
			/// <summary>
			/// スタート時の実行
			/// </summary>
			public void Start()
			{
				// Subclass hook first, then the title for this mode, then the list rows.
				OnStart();
				Menu.SetTile(_imagetype);
				MakeMenuList();
			}

			/// <summary>メニューリストを作る</summary>
			private void MakeMenuList()
			{
				var menuItems = new List<MenuListModuleParameterBase>();
				for (int i = 0; i < _imageDataList.Count; i++)
				{
					// Items whose add-on flag is off are left out entirely rather than shown as
					// hidden, so callbacks use the captured data index rather than the row index.
					if (ThroughDlcDisplay(i))
					{
						continue;
					}
					// For example, with entries A, B and C where B needs a disabled add-on flag,
					// the rows are A and C, and C's callbacks receive 2, not 1.
					var dataIndex = i;
					var menuParam = new MenuListModuleParameterBase();
					if (CanDisplay(i))
					{
						menuParam.SetName(GetImageName(i));
						menuParam.decideCallback = (_) => OnDecide(dataIndex);
						menuParam.focusCallback = (_) => OnFocus(dataIndex);
						// Unlocked rows whose decoration MenuManager reports as new get the
						// QuestMenuListFactor._newKey extension text.
						if (MenuManager.Instance.IsDogViewDecorationNew(_imageDataList[i].DogViewDecorationType))
						{
							menuParam.extensionText.Add(QuestMenuListFactor._newKey);
						}
					}
					else
					{
						menuParam.SetName(_unOpenedText);
						// Locked rows are given only a focus callback that shows the placeholder;
						// no decide callback is set for them here.
						menuParam.focusCallback = OnFocusUnOpened;
					}
					// Cancel closes the whole menu from any row, locked or not.
					menuParam.cancelCallback = Close;
					menuItems.Add(menuParam);
				}

				var isStartFromCursorPosition = false;
				// MenuOut records the last closed type, so reopening the list for the same type
				// passes true for isStartFromCursorPosition; the first opening never does, because
				// _previousImagType starts as NONE.
				if(_imagetype == Menu._previousImagType)
				{
					isStartFromCursorPosition = true;
				}
				Menu._menuList.Initialize(menuItems, 10, isStartFromCursorPosition);
			}
			/// <summary>
			/// The menu closes only after the apply coroutine has finished, so the new sprite is in
			/// place before closing begins.
			/// </summary>
			public IEnumerator SetImage(int id)
			{
				yield return Menu.StartCoroutine(SetImageCoroutine(id));
				Close(0);
			}
			public void OnDecide(int id)
			{
				// Started on the menu's MonoBehaviour because the mode object cannot start
				// coroutines itself.
				Menu.StartCoroutine(SetImage(id));
			}
			/// <summary>
			/// The id parameter is ignored; the signature only matches the list's int callbacks.
			/// </summary>
			public void Close(int id)
			{
				Menu.MenuClose();
			}
			/// <summary>
			/// Displayable only when the decoration is unlocked in MenuManager and, if the entry
			/// names an add-on flag, that flag is enabled; an empty NeedDLCFlagId means no add-on
			/// requirement.
			/// </summary>
			public bool CanDisplay(int id)
			{
				var canDisplay = MenuManager.Instance.IsDogViewDecoration(_imageDataList[id].DogViewDecorationType);
				if (canDisplay && 
					!string.IsNullOrEmpty(_imageDataList[id].NeedDLCFlagId) && 
					!DLCManager.IsFlagEnable(_imageDataList[id].NeedDLCFlagId))
				{
					canDisplay = false;
				}
				return canDisplay;
			}

			/// <summary>
			/// True when the entry needs an add-on flag that is not enabled; MakeMenuList skips
			/// such entries.
			/// </summary>
			private bool ThroughDlcDisplay(int id)
			{
				var isNGTargetDlcNotEnabled = false;
				if (!string.IsNullOrEmpty(_imageDataList[id].NeedDLCFlagId)
					&& !DLCManager.IsFlagEnable(_imageDataList[id].NeedDLCFlagId))
				{
					isNGTargetDlcNotEnabled = true;
				}

				return isNGTargetDlcNotEnabled;
			}

			public virtual void OnStart() { }

			/// <summary>
			/// These hooks receive the data index into _imageDataList, not the list row.
			/// </summary>
			public abstract void OnFocus(int id);
			public abstract void OnFocusUnOpened(int id);
			public abstract void GetImageObject();
			public abstract string GetImageName(int id);
			public abstract IEnumerator LoadPreviewImage();
			public abstract IEnumerator SetImageCoroutine(int id);
		}

		/// <summary>
		/// Background mode: one preview image and one scene Image found at _bgObjectPath.
		/// </summary>
		private class BGChangeMode : DogViewImageConfigeModeBase
		{
			private const string _bgObjectPath = "Canvas_ScreenSpaceCamera/BG";
			private Image _bg;
			private Dictionary<string, Sprite> _previewDictionary = new Dictionary<string, Sprite>();
			public BGChangeMode(DogViewImageConifgMenu menu) : base(menu)
			{
				_imagetype = MmDogViewImageData.DogViewImageType.BG;
			}
			/// <summary>
			/// Loads previews one at a time: the request for BgFileName plus "_Preview" must call
			/// back before the next entry is requested.
			/// </summary>
			public override IEnumerator LoadPreviewImage()
			{
				foreach (var dogViewImageData in _imageDataList)
				{
					bool loaded = false;
					AssetUtils.LoadAsset<Sprite>(dogViewImageData.BgFileName + _previewSuffix, (sprite) =>
					{
						// Stored under the entry's Id; Dictionary.Add throws on a repeated key, so
						// Ids must be unique in the master list.
						AddPreviewDictionary(dogViewImageData.Id, sprite);
						loaded = true;
					}, false);
					yield return new WaitUntil(() => loaded);
				}
				isPreviewImageLoaded = true;
				yield return null;
			}

			/// <summary>
			/// The background preview uses only the first preview image, so the second one, which
			/// frame mode uses, is hidden.
			/// </summary>
			public override void OnStart()
			{
				Menu._previeImage1.gameObject.SetActive(true);
				Menu._previeImage2.gameObject.SetActive(false);
			}

			private void AddPreviewDictionary(string key, Sprite sprite)
			{
				_previewDictionary.Add(key, sprite);
			}
			public override string GetImageName(int id)
			{
				return _imageDataList[id].BgName;
			}

			/// <summary>
			/// If the object is not found, _bg stays null and choosing an entry only closes the
			/// menu without changing the background.
			/// </summary>
			public override void GetImageObject()
			{
				var bgObj = GameObject.Find(_bgObjectPath);
				if (bgObj != null)
				{
					_bg = bgObj.GetComponent<Image>();
				}
			}

			private void SetPreviewImage(Sprite sprite)
			{
				Menu._previeImage1.sprite = sprite;
			}
			private void SetDescription(string text)
			{
				Menu._imageDescription.SetText(text);
			}

			public override void OnFocus(int id)
			{
				// Looks the sprite up by the entry's ImageDataId; the dictionary indexer throws
				// KeyNotFoundException if no sprite was stored under that key.
				SetPreviewImage(_previewDictionary[_imageDataList[id].ImageDataId]);
				SetDescription(_imageDataList[id].BgDescription);
			}
			/// <summary>
			/// Shows the shared unopened sprite and the "????" text instead of the entry's data.
			/// </summary>
			public override void OnFocusUnOpened(int id)
			{
				SetPreviewImage(Menu._unOpenedImage);
				SetDescription(_unOpenedText);
			}
			/// <summary>
			/// Loads the full-size sprite, without the preview suffix, into the scene background
			/// and finishes once the callback has assigned it.
			/// </summary>
			public override IEnumerator SetImageCoroutine(int id)
			{
				if (_bg != null)
				{
					bool loaded = false;
					AssetUtils.LoadAsset<Sprite>(_imageDataList[id].BgFileName, (sprite) =>
					{
						_bg.sprite = sprite;
						loaded = true;
					}, false);
					yield return new WaitUntil(() => loaded);
				}
			}
		}

		/// <summary>
		/// Frame mode: each entry has up to two frame sprites, each shown in its own preview image
		/// and applied to its own scene Image.
		/// </summary>
		private class FrameChangeMode : DogViewImageConfigeModeBase
		{
			/// <summary>
			/// Holds one entry's two sprites; a null sprite means that entry has no such frame.
			/// </summary>
			private class FrameSprites
			{
				public Sprite frame1;
				public Sprite frame2;

				public FrameSprites()
				{

				}
				public FrameSprites(Sprite frame1, Sprite frame2)
				{
					this.frame1 = frame1;
					this.frame2 = frame2;
				}
			}

			private const string _frameObjectPath1 = "Canvas/Frame1";
			private const string _frameObjectPath2 = "Canvas/Frame2";
			private Image _frame1;
			private Image _frame2;
			private Dictionary<string, FrameSprites> _previewDictionary = new Dictionary<string, FrameSprites>();
			public FrameChangeMode(DogViewImageConifgMenu menu) : base(menu)
			{
				_imagetype = MmDogViewImageData.DogViewImageType.FRAME;
			}
			/// <summary>
			/// Both requests for an entry run together and the loop waits for both; an empty file
			/// name counts as loaded with a null sprite, so an entry with only FrameFileName1
			/// stores FrameSprites(sprite1, null).
			/// </summary>
			public override IEnumerator LoadPreviewImage()
			{

				foreach (var dogViewImageData in _imageDataList)
				{
					bool loaded1 = false;
					bool loaded2 = false;
					string file1 = dogViewImageData.FrameFileName1;
					string file2 = dogViewImageData.FrameFileName2;
					Sprite sprite1 = null;
					Sprite sprite2 = null;
					if (!string.IsNullOrEmpty(file1))
					{
						AssetUtils.LoadAsset<Sprite>(file1 + _previewSuffix, (sprite) =>
						{
							sprite1 = sprite;
							loaded1 = true;
						}, false);
					}
					else
					{
						loaded1 = true;
					}
					if (!string.IsNullOrEmpty(file2))
					{
						AssetUtils.LoadAsset<Sprite>(file2 + _previewSuffix, (sprite) =>
						{
							sprite2 = sprite;
							loaded2 = true;
						}, false);
					}
					else
					{
						loaded2 = true;
					}
					yield return new WaitUntil(() => loaded1 && loaded2);
					var frameSprites = new FrameSprites(sprite1, sprite2);
					AddPreviewDictionary(dogViewImageData.Id, frameSprites);
				}

				isPreviewImageLoaded = true;
				yield return null;
			}
			private void AddPreviewDictionary(string key, FrameSprites frameSprites)
			{
				_previewDictionary.Add(key, frameSprites);
			}
			/// <summary>
			/// Only turns the second preview image on; SetPreviewImage decides on each focus which
			/// of the two stay visible.
			/// </summary>
			public override void OnStart()
			{
				Menu._previeImage2.gameObject.SetActive(true);
			}

			public override string GetImageName(int id)
			{
				return _imageDataList[id].FrameName;
			}

			public override void GetImageObject()
			{
				var frame1Obj = GameObject.Find(_frameObjectPath1);
				if (frame1Obj != null)
				{
					_frame1 = frame1Obj.GetComponent<Image>();
				}
				var frame2Obj = GameObject.Find(_frameObjectPath2);
				if (frame2Obj != null)
				{
					_frame2 = frame2Obj.GetComponent<Image>();
				}
			}

			/// <summary>
			/// Each preview image is hidden when its sprite is null and shown with that sprite
			/// otherwise.
			/// </summary>
			private void SetPreviewImage(FrameSprites frameSprites)
			{
				if(frameSprites.frame1 == null)
				{
					Menu._previeImage1.gameObject.SetActive(false);
				}
				else
				{
					Menu._previeImage1.gameObject.SetActive(true);
					Menu._previeImage1.sprite = frameSprites.frame1;
				}
				if (frameSprites.frame2 == null)
				{
					Menu._previeImage2.gameObject.SetActive(false);
				}
				else
				{
					Menu._previeImage2.gameObject.SetActive(true);
					Menu._previeImage2.sprite = frameSprites.frame2;
				}
			}
			private void SetDescription(string text)
			{
				Menu._imageDescription.SetText(text);
			}

			public override void OnFocus(int id)
			{
				SetPreviewImage(_previewDictionary[_imageDataList[id].ImageDataId]);
				SetDescription(_imageDataList[id].FrameDescription);
			}
			public override void OnFocusUnOpened(int id)
			{
				// Puts the placeholder in the first preview image and, because frame2 is null,
				// hides the second.
				SetPreviewImage(new FrameSprites(Menu._unOpenedImage, null));
				SetDescription(_unOpenedText);
			}
			/// <summary>
			/// Changes nothing unless both scene frames were found. Both are activated first, then
			/// a frame whose file name is empty is hidden again, so a one-frame entry leaves the
			/// other slot off rather than showing its previous sprite.
			/// </summary>
			public override IEnumerator SetImageCoroutine(int id)
			{
				if (_frame1 != null && _frame2 != null)
				{
					bool loaded1 = false;
					bool loaded2 = false;
					_frame1.gameObject.SetActive(true);
					_frame2.gameObject.SetActive(true);

					if (!string.IsNullOrEmpty(_imageDataList[id].FrameFileName1))
					{
						AssetUtils.LoadAsset<Sprite>(_imageDataList[id].FrameFileName1, (sprite) =>
						{
							_frame1.sprite = sprite;
							loaded1 = true;
						}, false);
					}
					else
					{
						loaded1 = true;
						_frame1.gameObject.SetActive(false);
					}
					if (!string.IsNullOrEmpty(_imageDataList[id].FrameFileName2))
					{
						AssetUtils.LoadAsset<Sprite>(_imageDataList[id].FrameFileName2, (sprite) =>
						{
							_frame2.sprite = sprite;
							loaded2 = true;
						}, false);
					}
					else
					{
						loaded2 = true;
						_frame2.gameObject.SetActive(false);
					}
					yield return new WaitUntil(() => loaded1 && loaded2);
				}
			}
		}
		#endregion

		#region serialField

		[SerializeField]
		private MenuListModule _menuList = default!;
		[SerializeField]
		private Animator _menuInOutAnimator = default!;
		[SerializeField]
		private MenuListPosition _menuListPosition = default!;

		[SerializeField]
		private MenuText _title = default!;
		[SerializeField]
		private MenuText _imageDescription = default!;

		[SerializeField]
		private Image _previeImage1 = default!;
		[SerializeField]
		private Image _previeImage2 = default!;

		/// <summary>
		/// Placeholder sprite shown for locked entries in both modes.
		/// </summary>
		[SerializeField]
		private Sprite _unOpenedImage = default!;

		[SerializeField]
		private SavingIcon _loadingIcon = default!;
		#endregion


		/// <summary>
		/// Image type of the current opening, taken from the startup data in MenuStart.
		/// </summary>
		private MmDogViewImageData.DogViewImageType _imageType;

		private DogViewImageConfigeModeBase _currentMode;

		private BGChangeMode _bgChangeMode;
		private FrameChangeMode _frameChangeMode;
		/// <summary>
		/// Type used by the previous opening, written in MenuOut and compared in MakeMenuList.
		/// </summary>
		private MmDogViewImageData.DogViewImageType _previousImagType = MmDogViewImageData.DogViewImageType.NONE;

		/// <summary>
		/// Shows the loading icon until the current mode's previews are loaded, then advances the
		/// sequence; MenuIn starts it only when loading is still pending.
		/// </summary>
		private IEnumerator PreviewImagesWait()
		{
			_loadingIcon?.gameObject.SetActive(true);
			_loadingIcon?.Show();
			yield return new WaitUntil(() => _currentMode.isPreviewImageLoaded);
			_loadingIcon.gameObject.SetActive(false);
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>
		/// Values other than BG and FRAME leave the title text unchanged.
		/// </summary>
		private void SetTile(MmDogViewImageData.DogViewImageType imageType)
		{
			switch (imageType)
			{
				case MmDogViewImageData.DogViewImageType.BG:
					_title.SetText(UiUtils.GetTextMessageMaster("DOG_VIEW_CHANGE_BG"));
					break;
				case MmDogViewImageData.DogViewImageType.FRAME:
					_title.SetText(UiUtils.GetTextMessageMaster("DOG_VIEW_CHANGE_FRAME"));
					break;
				default:
					break;
			}
		}
		
		private void Close(int id)
		{
			MenuClose();
		}

		#region 共通処理
		/// <summary>メニュー初期化処理</summary>
		public override void MenuInitualize()
		{
			_loadingIcon.Initialize();
			// Both modes are created here, so both preview loads start at initialization whichever
			// type is opened later.
			_bgChangeMode = new BGChangeMode(this);
			_frameChangeMode = new FrameChangeMode(this);
			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>スタート待機処理</summary>
		public override void MenuStartWait()
		{

		}
		/// <summary>開始処理</summary>
		public override void MenuStart()
		{
			// Any startup value other than BG, including NONE, selects frame mode.
			_imageType = (MmDogViewImageData.DogViewImageType)_startUpData;
			if(_imageType == MmDogViewImageData.DogViewImageType.BG)
			{
				_currentMode = _bgChangeMode;
			}
			else
			{
				_currentMode = _frameChangeMode;
			}
			_currentMode.Start();

			_menuListPosition.ShowPosition1();

			_menuInOutAnimator.SetTrigger("MenuIn");
			// The sequence advances only after the in animation has finished.
			StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
			{
				MenuManager.Instance.MenuSequenceNext(this);
			}));
		}
		/// <summary>導入処理</summary>
		public override void MenuIn()
		{
			// MenuSequenceNext runs once on either path: right away if previews are ready,
			// otherwise from PreviewImagesWait.
			if (!_currentMode.isPreviewImageLoaded)
			{
				StartCoroutine(PreviewImagesWait());
				return;
			}
			_loadingIcon.gameObject.SetActive(false);
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>実行処理</summary>
		public override void MenuUpdate()
		{
			_menuList.ModuleUpdate();
		}
		/// <summary>退出処理</summary>
		public override void MenuOut()
		{
			// Recorded before leaving so the next MakeMenuList can tell whether the same type is
			// being reopened.
			_previousImagType = _imageType;

			_menuInOutAnimator.SetTrigger("MenuOut");
			StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
			{
				MenuManager.Instance.MenuSequenceNext(this);
			}));
		}
		/// <summary>終了処理</summary>
		public override void MenuEnd()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>完了処理</summary>
		public override void MenuFinish()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>破棄実行処理</summary>
		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
		#endregion
	}
}
