using Garvaren.Core;
using UnityEngine;

#if UNITY_SWITCH
using nn;
using nn.swkbd;
#endif

namespace Garvaren.UI
{
    public class PlatformDialogManager : MonoBehaviour
    {
        public enum Resut
        {
            NONE,
            BUSY,
            OK,
            CANCEL,
            ERROR
        }

        private static PlatformDialogManager m_instance = null;

        private static PlatformDialogManager.Resut m_result;
        private static string m_keyboard_text = "";

        public static PlatformDialogManager.Resut GetResult()
        {
            PlatformDialogManager.Resut result = PlatformDialogManager.m_result;
            if (result >= PlatformDialogManager.Resut.OK)
            {
                PlatformDialogManager.m_result = PlatformDialogManager.Resut.NONE;
            }
            return result;
        }

        public static string GetText()
        {
            return PlatformDialogManager.m_keyboard_text;
        }
    }
}
