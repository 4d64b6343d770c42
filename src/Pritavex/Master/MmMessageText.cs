using Pritavex.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IMessageTextMaster
{
    string MsgId { get; }
    IReadOnlyList<string> Text { get; }
    string TextSelectLanguage { get; }
    string CharacterId { get; }
    Pritavex.Master.MmMessageText.MsgType MsgType { get; }
    string ImageId { get; }
    string PartyFlags { get; }
    string VoiceLabel { get; }
}


namespace Pritavex.Master
{
    public class MmMessageText : MasterData<MmMessageText.Param>
    {
        // マスターデータの構造体を定義するエリアです
        #region Define Data of MasterData structure.
        [Serializable]
        public enum MsgType
        {
            NOT_MESSAGE = -1,
            TALK = 0,
            SYSTEM,
            SYSTEM_TRANSPARENT,
            CALL_UP,
            CALL_BOTTOM,
            TUTORIAL,
            TERMINAL
        }

        [Serializable]
        public new class Param : IMasterDataParam, IMessageTextMaster
        {
            [SerializeField]
            private string _msgId;
            [SerializeField]
            private string[] _texts;
            [SerializeField]
            private string _characterId;
            [SerializeField]
            private MsgType _msgType;
            [SerializeField]
            private string _imageId;
            [SerializeField]
            private string _imageIdForPs4;
            [SerializeField]
            private string _partyFlags;
            [SerializeField]
            private string _voiceLabel;

            public string Id { get { return _msgId; } }

            public string MsgId { get { return _msgId; } }
            public IReadOnlyList<string> Text { get { return _texts; } }
            public string TextSelectLanguage { get { return (_texts[(int)GameManager.Instance.Language]); } }
            public string CharacterId { get { return _characterId; } }
            public MsgType MsgType { get { return _msgType; } }
            public string ImageId { get { return _imageId; } }
            public string PartyFlags { get { return _partyFlags; } }
            public string VoiceLabel { get { return _voiceLabel; } }

            public Param( string msgId, string[] texts, string characterId, string msgType, string imageId, string imageIdForPS4, string flag1, string flag2, string flag3, string flag4, string flag5, string flag6, string voiceLabel ) {
#if UNITY_PS4
                imageId = imageIdForPS4;
#endif
                this._msgId = msgId;
                this._texts = texts;
                this._characterId = characterId;
                if ( string.IsNullOrEmpty( msgType ) ) {
                    this._msgType = MsgType.NOT_MESSAGE;
                } else {
                    this._msgType = (MsgType)int.Parse( msgType.Substring( 0, 1 ) );
                }

                this._imageId = imageId;
                this._imageIdForPs4 = imageIdForPS4;
                var partyFlagElm_s = new string[ 6 ] { flag1, flag2, flag3, flag4, flag5, flag6 };
                for ( int i = 0; i < partyFlagElm_s.Length; ++i ) {
                    var dlmStr = ( string.IsNullOrEmpty( partyFlagElm_s[ i ] ) ) ? "" : (","+ partyFlagElm_s[ i ] );
                    this._partyFlags = ( string.IsNullOrEmpty( this._partyFlags ) ) ? partyFlagElm_s[ i ] : this._partyFlags + dlmStr;
                }
                this._voiceLabel = voiceLabel;
            }
            public Param Clone() {
                return (Param)this.MemberwiseClone();
            }

            public void PoMCustom() {
                this._msgType = MsgType.TALK;
                this._imageId = _imageId.Replace("F_", "S_");
                this._imageIdForPs4 = _imageIdForPs4.Replace("F_", "S_");
            }
        }
        #endregion

        /// <summary>
        /// 生成後マスターから初期化を行う処理
        /// </summary>
        protected override void OnInitialized()
        {
            var ifDictinary = new Dictionary<string, IMessageTextMaster>();
            foreach( var param in List ) {
                ifDictinary.Add( param.Id, param );
            }
            this.Interface = ifDictinary;
        }

        /// <summary>
        /// インターフェース化されたマスターデータハンドラ
        /// </summary>
        public Dictionary<string, IMessageTextMaster> Interface { get; private set; } = null;

        public override MmMessageText.Param Find( string id ) {
            var result = base.Find( id );
            var afterResult = result;
            if ( GameManager.IsPlaying() && afterResult.MsgType == MmMessageText.MsgType.CALL_UP && afterResult.CharacterId == "PC009") {
                if ( Core.Singleton<GameManager>.Instance.GetPartyIndex(afterResult.CharacterId) >= 0  ) {
                    afterResult = result.Clone();
                    afterResult.PoMCustom();
                    AkSoundEngine.SetState("IsPoMInParty", "True");
                } else {
                    AkSoundEngine.SetState("IsPoMInParty", "False");
                }
            }
            return afterResult;
        }

    }
}
