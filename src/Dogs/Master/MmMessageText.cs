/*
 * Message master rows. Each maps a message id to five-language text, a speaker, a display style,
 * image ids, a comma-joined party flag string and a voice label. The constructor turns raw columns
 * into these fields. Clone and PoMCustom let a caller copy a row and switch the copy to the TALK
 * style.
 */
using System;
using Garvaren.Core;
using Garvaren.Master;
using UnityEngine;

namespace Dogs.Master {
	public class MmMessageText : MasterData<MmMessageText.Param>
	{
		[Serializable] // "[SerializeField]"がないフィールドをインスペクタ上に表示するのに必要 
		public enum MsgType
		{
			NOT_MESSAGE 			= -1,			// メッセージではない
			TALK				 	= 0, 			// 通常トーク（立ち絵がある、下から下から出てくる）
			SYSTEM					= 1,			// システムメッセージ（モノローグ−立ち絵はないがテキストボックスが立ち絵を追従できる）
			SYSTEM_TRANSPARENT	 	= 2,			// 立ち絵後から遅れて表示される真っ黒なテキストボックス
			CALL_UP 				= 3,			// 上から飛び出す
			CALL_BOTTOM 			= 4,			// 下から飛び出す
			TUTORIAL 				= 5,			// チュートリアルから飛びだが操作を一時的 停止する。
			TERMINAL 				= 6,			// 端末メッセージ（音が違うだけ）
		}

		[Serializable] // "[SerializeField]"がないフィールドをインスペクタ上に表示するのに必要 
		public class Param : IMasterDataParam
		{
			public string Id
			{
				get
				{
					return _msgId;
				}
			}



			[SerializeField]	string _msgId;

			public string MsgId
			{
				get{ return _msgId;}
			}

			[SerializeField]	LocalizableString _texts;
			public LocalizableString Text
			{
				get { return _texts; }
			}

			[SerializeField]	string _characterId;
			public string CharacterId
			{
				get { return _characterId; }
			}

			[SerializeField]	MsgType _msgType;
			public MsgType MsgType
			{
				get { return _msgType; }
			}

			[SerializeField]	string _imageId;
			public string ImageId{
				get { return _imageId; }
			}

			/// <summary>
			/// Only PoMCustom reads or changes this; no getter exposes it.
			/// </summary>
			[SerializeField]	string _imageIdForPs4;

			[SerializeField]	string _partyFlags;
			public string PartyFlags
			{
				get { return _partyFlags; }
			}
			
			[SerializeField]	string _voiceLabel;
			public string VoiceLabel
			{
				get { return _voiceLabel;}
			}

			public Param(string msgId, string textJpn, string textEng, string textChn, string textKor, string textChn_s, string characterId, string msgType, string imageId, string imageIdForPS4, string flag1, string flag2, string flag3, string flag4, string flag5, string flag6,  string voiceLabel)
			{
				_msgId = msgId;
				_texts = new LocalizableString( textJpn, textEng, textChn, textKor, textChn_s);
				_characterId = characterId;

				// An empty column marks a non-message row. Otherwise only the first character is
				// parsed as a digit, so NOT_MESSAGE (-1) comes only from the empty case.
				if(String.IsNullOrEmpty(msgType)){
					_msgType = MsgType.NOT_MESSAGE;
				}else{
					_msgType = (MsgType)Int32.Parse((msgType.Substring(0,1)));
				}

				_imageId = imageId;
				_imageIdForPs4 = imageIdForPS4;

				// Non-empty flags are joined with commas, so {"", "A", "", "B", "", ""} gives
				// "A,B". While the result is still empty it takes the current flag as is, so
				// all-empty input leaves flag6's value.
				string[] flags = {flag1, flag2, flag3, flag4, flag5, flag6};
				for(int i=0; i< flags.Length; i++){
					string mat =  String.IsNullOrEmpty(flags[i]) ? "" : "," + flags[i];

					_partyFlags = String.IsNullOrEmpty(_partyFlags) ? flags[i] : _partyFlags + mat;
				}

				_voiceLabel = voiceLabel;

			}


			/// <summary>
			/// Cloneメソッド
			/// </summary>
			public Param Clone()
			{
				// Shallow copy: field values and references are copied, and any objects the fields
				// refer to are shared with the original.
				return (Param)this.MemberwiseClone();
			}

			/// <summary>
			/// postm表記上のカスタム　棒人間のみの場合はCALLUPとられる。iOS９でうまい具合に取れなかった。しかもデバイスがない
			/// </summary>
			public void PoMCustom(){
				// Changes the row in place, so apply it to a Clone() to keep the loaded row as it
				// was. Every "F_" in both image ids becomes "S_" (F_A01 becomes S_A01), and a null
				// id throws.
				_msgType = MsgType.TALK;
				_imageId = _imageId.Replace("F_", "S_");
				_imageIdForPs4 = _imageIdForPs4.Replace("F_", "S_");

			}




		}



	}

}
