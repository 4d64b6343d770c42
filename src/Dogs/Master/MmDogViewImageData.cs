/*
 * Describes decoration image rows for a dog view: a background file, two frame files, a decoration
 * type, localized background and frame names and descriptions, and a DLC flag id. The constructor
 * takes five separate language strings for each text and wraps each group of five in one
 * LocalizableString. The properties then return the stored values unchanged.
 */
using System;
using UnityEngine;
using Garvaren.Master;
using Garvaren.Core;
using Garvaren.UI;

namespace Dogs.Master {
	public class MmDogViewImageData : MasterData<MmDogViewImageData.Param> {

		#region サブクラス
		/// <summary>
		/// Marked serializable with members BG, FRAME and NONE, numbered 0 to 2 in that order.
		/// </summary>
		[Serializable]
		public enum DogViewImageType {
			BG,
			FRAME,
			NONE,
		}
		[Serializable]
		public class Param : IMasterDataParam {
			[SerializeField] private string m_imageDataId;
			[SerializeField] private string m_bgFileName;
			[SerializeField] private string m_frameFileName1;
			[SerializeField] private string m_frameFileName2;
			/// <summary>
			/// Typed by MenuManager.DogViewDecoration, and set directly from the constructor
			/// argument without conversion.
			/// </summary>
			[SerializeField] private MenuManager.DogViewDecoration m_dogViewDecorationType;
			[SerializeField] private LocalizableString m_bgName;
			[SerializeField] private LocalizableString m_bgDescription;
			[SerializeField] private LocalizableString m_frameName;
			[SerializeField] private LocalizableString m_frameDescription;
			/// <summary>
			/// Exposed through NeedDLCFlagId and filled from the constructor's dlcFlag argument.
			/// </summary>
			[SerializeField] private string m_dlcNeedFlag;

			//IMasterDataParam(継承class)
			public string Id {
				get { return this.m_imageDataId; }
			}

			public string ImageDataId {
				get { return this.m_imageDataId; }
			}

			public string BgFileName {
				get { return this.m_bgFileName; }
			}

			public string FrameFileName1 {
				get { return this.m_frameFileName1; }
			}

			public string FrameFileName2 {
				get { return this.m_frameFileName2; }
			}

			public MenuManager.DogViewDecoration DogViewDecorationType {
				get { return this.m_dogViewDecorationType; }
			}

			public LocalizableString BgName {
				get { return this.m_bgName; }
			}

			public LocalizableString BgDescription {
				get { return this.m_bgDescription; }
			}

			public LocalizableString FrameName {
				get { return this.m_frameName; }
			}

			public LocalizableString FrameDescription {
				get { return this.m_frameDescription; }
			}

			public string NeedDLCFlagId {
				get { return m_dlcNeedFlag; }
			}

			/// <summary>
			/// Takes 26 positional string-heavy arguments, with dlcFlag coming before the
			/// decoration type. Within each text group the order is Jpn, Eng, Chn, Kor, Chn_s, so a
			/// shift by one moves every later text into the wrong language or field.
			/// </summary>
			public Param(string imageDataId,
						string bgFileName,
						string frameFileName1,
						string frameFileName2,
						string dlcFlag,
						MenuManager.DogViewDecoration dogViewDecorationType,
						string bgNameJpn,
						string bgNameEng,
						string bgNameChn,
						string bgNameKor,
						string bgNameChn_s,
						string bgDescriptionJpn,
						string bgDescriptionEng,
						string bgDescriptionChn,
						string bgDescriptionKor,
						string bgDescriptionChn_s,
						string frameNameJpn,
						string frameNameEng,
						string frameNameChn,
						string frameNameKor,
						string frameNameChn_s,
						string frameDescriptionJpn,
						string frameDescriptionEng,
						string frameDescriptionChn,
						string frameDescriptionKor,
						string frameDescriptionChn_s
				) {
				this.m_imageDataId = imageDataId;
				this.m_bgFileName = bgFileName;
				this.m_frameFileName1 = frameFileName1;
				this.m_frameFileName2 = frameFileName2;
				this.m_dlcNeedFlag = dlcFlag;
				this.m_dogViewDecorationType = dogViewDecorationType;
				// Each LocalizableString receives its five strings in the same Jpn, Eng, Chn, Kor,
				// Chn_s order. The four text fields below repeat this pattern.
				this.m_bgName = new LocalizableString (bgNameJpn, bgNameEng, bgNameChn, bgNameKor,　bgNameChn_s);
				this.m_bgDescription = new LocalizableString (bgDescriptionJpn, bgDescriptionEng, bgDescriptionChn, bgDescriptionKor, bgDescriptionChn_s);
				this.m_frameName = new LocalizableString (frameNameJpn, frameNameEng, frameNameChn, frameNameKor, frameNameChn_s);
				// The frame description is built last and follows the same language order as the
				// three texts above it.
				this.m_frameDescription = new LocalizableString (frameDescriptionJpn, frameDescriptionEng, frameDescriptionChn, frameDescriptionKor, frameDescriptionChn_s);
			}
		}
		#endregion
	}
}
