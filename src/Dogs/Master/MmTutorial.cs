/*
 * Tutorial master data: each entry stores an id, a localized title, message, image name and
 * command list, plus flags for opening by default and for hiding from the tutorial list. The
 * constructor takes each text in five variants, in the order Jpn, Eng, Chn, Kor, Chn_s, and wraps
 * each set in a LocalizableString.
 */
using System;
using UnityEngine;
using Garvaren.Core;
using Garvaren.Master;
namespace Dogs.Master
{
    public class MmTutorial : MasterData<MmTutorial.Param>
    {
        // チュートリアルマスタクラス
        [Serializable]
        public class Param : IMasterDataParam
        {
            // チュートリアルID
            [SerializeField]
            string m_tutorialId = null;
            // チュートリアルタイトル
            [SerializeField]
            private LocalizableString m_title = null;
            // チュートリアルテキスト
            [SerializeField]
            private LocalizableString m_message = null;
            // チュートリアル画像
            [SerializeField]
            private LocalizableString m_image = null;
            // チュートリアル操作リスト
            [SerializeField]
            private LocalizableString m_commandList = null;
            // 初期状態で開くか
            [SerializeField]
            private bool m_defaultOpenFlag = false;
            // チュートリアル一覧で非表示にするフラグ
            [SerializeField]
            private bool m_skipTutorialListFlag = false;
 

            /// <summary>
            /// Id and TutorialId return the same field.
            /// </summary>
            public string Id
            {
                get
                {
                    return m_tutorialId;
                }
            }
            public string TutorialId
            {
                get
                {
                    return m_tutorialId;
                }
            }

            // チュートリアルタイトル
            public LocalizableString Title
            {
                get
                {
                    return m_title;
                }
            }
            // チュートリアルテキスト
            public LocalizableString Message
            {
                get
                {
                    return m_message;
                }
            }
            // チュートリアル画像
            public LocalizableString Image
            {
                get
                {
                    return m_image;
                }
            }
            // チュートリアル操作リスト
            public LocalizableString CommandList
            {
                get
                {
                    return m_commandList;
                }
            }
        
            // 初期表示フラグ
            public bool DefaultOpenFlag
            {
                get
                {
                    return m_defaultOpenFlag;
                }
            }

            // チュートリアル一覧で非表示にするフラグ
            public bool SkipTutorialList
            {
                get
                {
                    return m_skipTutorialListFlag;
                }
            }
            
            /// <summary>
            /// Each text's five arguments keep the same language order when passed to
            /// LocalizableString; the two booleans are stored as given.
            /// </summary>
            public Param(string tutorialId, 
                         string titleJpn, string titleEng, string titleChn, string titleKor, string titleChn_s,
                         string messageJpn, string messageEng, string messageChn, string messageKor, string messageChn_s, 
                         string image,
                         string command_Jpn, string command_Eng, string command_Chn, string command_Kor, string command_Chn_s,
                         bool defaultOpenFlag,
                         bool skipTutoriaListFlag)
            {
                m_tutorialId = tutorialId;

                m_title = new LocalizableString(titleJpn, titleEng, titleChn, titleKor, titleChn_s);
                m_message = new LocalizableString(messageJpn, messageEng, messageChn, messageKor, messageChn_s);
                // Only one image name is supplied; the other slots get the same name with suffixes
                // appended, so image X yields X, X_ENG, X_CHN, X_KOR and X_CHN_S, in the same slot
                // order as the texts.
                m_image = new LocalizableString(image, image + "_ENG", image + "_CHN", image + "_KOR", image + "_CHN_S");
                m_commandList = new LocalizableString(command_Jpn, command_Eng, command_Chn, command_Kor, command_Chn_s);
                m_defaultOpenFlag = defaultOpenFlag;
                m_skipTutorialListFlag = skipTutoriaListFlag;
            }
        }
    }
}
