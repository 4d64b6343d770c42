/*
 * Runs a modal name-entry dialog. Static Open loads the prefab asynchronously, fills the
 * explanation and default name from the message table and places the menu cursor on the dialog.
 * Each frame the platform text dialog result is polled. Once it answers, Decide validates the name
 * and opens either a caution or a yes/no confirmation built from a resources prefab. Rejecting
 * reopens the entry window, while confirming stores the name in static state, restores the cursor
 * and destroys the object. Callers poll IsEnd and then read GetInputName.
 */
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Pritavex.UI.MainMenu;


namespace Pritavex.UI
{
    public class InputName : MonoBehaviour
    {
        /// <summary>
        /// Set by Open to the spawned dialog. _state and _ret_str are static too, so only one name
        /// entry is tracked at a time, and its outcome outlives the destroyed object.
        /// </summary>
        private static InputName _instance;
        [SerializeField,Header("InputField")] private TMP_InputField _inputField;
        [SerializeField,Header("説明文")] private TextMeshProUGUI _explanatory_text;
        [SerializeField,Header("ダイヤログ生成位置")] private GameObject _dialogRootObject;
        [SerializeField,Header("名前入力ウィンドウ")] private GameObject _nameWindow;
        [SerializeField,Header("名前入力フィールド")] private GameObject _nameField;
        private MenuCursorTarget _menuCursorTarget;
        private CommonDialog _commonDialogComponent;
        private static State _state = State.None;
        private static string _ret_str = "";

        /// <summary>
        /// Localized default text filled in by Open; Undo restores the field to it.
        /// </summary>
        private string _default_text;
        /// <summary>
        /// Overwritten by Open's max_char before any check runs.
        /// </summary>
        private int _max_char_count = 8; 
        /// <summary>
        /// Chooses which cursor handling is used. True pushes history in Init and pops it in
        /// DialogRenameYes; false resets the current target in both places.
        /// </summary>
        private bool _intoFlag = true;
        
        enum MessageType {
            NAME_CHANGE,
            NAME_MAX,
            NAME_NG,
        }
        
        /// <summary>
        /// Maps each outcome to a key that is looked up in the master message table.
        /// </summary>
        Dictionary<MessageType,string> MessageDictionary = new Dictionary<MessageType, string>()
        {
            {MessageType.NAME_CHANGE, "ui_N00_00_0010"},
            {MessageType.NAME_MAX, "ui_N00_00_0020"},
            {MessageType.NAME_NG, "ui_N00_00_0030"},
        };

        /// <summary>
        /// Called by Open only after the fields are filled, so _intoFlag already holds the caller's
        /// choice.
        /// </summary>
        void Init()
        {
            _menuCursorTarget = gameObject.GetComponent<MenuCursorTarget>();
            if (_intoFlag) {
                Singleton<MenuCursor>.Instance.MoveInto(_menuCursorTarget);
                Singleton<MenuCursor>.Instance.MoveHistoryPush();
            }
            else {    
                Singleton<MenuCursor>.Instance.ResetCurrent(_menuCursorTarget);                
            }
        }

        enum State
        {
            None,
            Preparation,
            Run,
            Done
        }


        /// <summary>
        /// Sets Preparation before the asynchronous prefab load, so IsEnd is false from the moment
        /// Open returns. The load callback fills the texts, falling back to the raw id when no
        /// message matches, and then switches to Run.
        /// </summary>
        public static void Open(string explanatory_text_id,string default_text_id, int max_char,bool intoFlag = false)
        {
            _state = State.Preparation;
            _ret_str = "";

            AssetUtils.LoadAsset<GameObject>("InputName",prefab =>
            {
                // The parent canvas is found by name on every Open, and the dialog is created
                // under it.
                var root = GameObject.Find("Canvas - ScreenOverlay");

                _instance = GameObject.Instantiate(prefab,root.transform).GetComponent<InputName>();
                
                MmMessageText.Param param = Singleton<MasterManager>.Instance.MessageTexts.Find(explanatory_text_id);
                if (param != default)
                {
                    _instance._explanatory_text.text = param.TextSelectLanguage;
                }
                else
                {
                    _instance._explanatory_text.text = explanatory_text_id;
                }

                param = Singleton<MasterManager>.Instance.MessageTexts.Find(default_text_id);
                if (param != default)
                {
                    _instance._inputField.text = _instance._default_text = param.TextSelectLanguage;
                }
                else
                {
                    _instance._inputField.text = _instance._default_text = default_text_id;
                }

                _instance._max_char_count = max_char;
                _instance._intoFlag = intoFlag;
                
                _instance.Init();
                _state = State.Run;
            }, false, true);
        }
    
       /// <summary>
       /// Polls the platform text dialog every frame. OK copies its text into the field before
       /// validating, CANCEL and ERROR validate whatever the field already holds, and any other
       /// result does nothing.
       /// </summary>
       void Update()
       {
           var result = PlatformDialogManager.GetResult();
           switch (result) {
           case PlatformDialogManager.Resut.OK:
               _inputField.text = PlatformDialogManager.GetText();
               Decide();
               break;
           case PlatformDialogManager.Resut.CANCEL:
           case PlatformDialogManager.Resut.ERROR:
               Decide();
               break;
           }
       }
        /// <summary>
        /// Validation runs in order: forbidden-word check, then length, then the yes/no
        /// confirmation. Each path hides the name window and field, and both caution paths reopen
        /// them through DialogRenameNo.
        /// </summary>
        public void Decide()
        {
            _inputField.DeactivateInputField();

            _dialogRootObject.SetActive(true);
            _commonDialogComponent = InstantiateCommonDialog();
            MmMessageText.Param param;

            if (IsNgWord(_inputField.text))
            {//不適切な言葉を使用しているか？
                param = Singleton<MasterManager>.Instance.MessageTexts.Find(MessageDictionary[MessageType.NAME_NG]);
                _commonDialogComponent.OpenCaution("", param.TextSelectLanguage, DialogRenameNo);

                _nameWindow.SetActive(false);                
                _nameField.SetActive(false);                
                return;
            }
            
            if (IsOverNameCount(_inputField.text))
            {
                param = Singleton<MasterManager>.Instance.MessageTexts.Find(MessageDictionary[MessageType.NAME_MAX]);
                // Example: with _max_char_count 8 and a nine-character name, <NUM> in the message
                // becomes "8".
                var text = param.TextSelectLanguage.Replace("<NUM>",_max_char_count.ToString());
                _commonDialogComponent.OpenCaution("", text, DialogRenameNo);
                
                
                _nameWindow.SetActive(false);                
                _nameField.SetActive(false);                
                return;
            }
            
            param = Singleton<MasterManager>.Instance.MessageTexts.Find(MessageDictionary[MessageType.NAME_CHANGE]);
            _commonDialogComponent.OpenYesNo("", param.TextSelectLanguage, DialogRenameYes, DialogRenameNo);
            // Shows the entered name below the confirmation question.
            _commonDialogComponent.SetSubMessage(_inputField.text);
            
            _nameWindow.SetActive(false);                
            _nameField.SetActive(false);                
        }

        /// <summary>
        /// The only path that sets Done, so IsEnd stays false while the user keeps rejecting.
        /// GetInputName returns the confirmed text only after this has run.
        /// </summary>
        void DialogRenameYes()
        {
            _ret_str = _inputField.text;
            _dialogRootObject.SetActive(false);
            
            _inputField.DeactivateInputField();

            if (_intoFlag) {
                Singleton<MenuCursor>.Instance.MoveHistoryPop();
                Singleton<MenuCursor>.Instance.MoveBack();
            }
            else
            {
                Singleton<MenuCursor>.Instance.ResetCurrent(null);                
            }
            
            _state = State.Done;
            Destroy(gameObject);
        }

        /// <summary>
        /// Reopens the input window and returns the cursor to this object's target; no name is
        /// stored.
        /// </summary>
        void DialogRenameNo()
        {
            _nameWindow.SetActive(true);
            _nameField.SetActive(true);
                        
            Singleton<MenuCursor>.Instance.Move(_menuCursorTarget);
        }
	
        /// <summary>
        /// Restores the default text and sends it through the same validation and confirmation as a
        /// typed name.
        /// </summary>
        public void Undo()
        {
            _inputField.text = _default_text;
            Decide();
        }


        public void Cancel()
        {
           
        }
        
        /// <summary>
        /// Counts UTF-16 code units, so a character outside the Basic Multilingual Plane counts as
        /// two.
        /// </summary>
        private bool IsOverNameCount(string newName)
        {
            if (newName.Length > _max_char_count)
            {
                return true;
            }

            return false;
        }

        private bool IsNgWord(string word)
        {
            return false;
        }
        
        private CommonDialog InstantiateCommonDialog()
        {
            var prefab = Resources.Load<GameObject>("Prefabs/Common/DialogYesNo_Rename");
            if (prefab == null)
            {
                Debug.LogWarning("InstantiateCommonDialog Resources Not Found.");
                return null;
            }
            return Instantiate(prefab, _dialogRootObject.transform).GetComponent<CommonDialog>();
        }



        /// <summary>
        /// None and Done both read as finished, so IsEnd is true before any Open and after a
        /// confirmed name. Preparation and Run read as still open.
        /// </summary>
        public static bool IsEnd()
        {
            switch (_state)
            {
                case State.None: return true;
                case State.Preparation: return false;
                case State.Run:return false;
                case State.Done:return true;
                default:return true;
            }
        }

        public static string GetInputName()
        {
            return _ret_str;
        }        
    }
}
