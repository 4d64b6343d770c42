/*
 * Holds a static dialog result and keyboard text for callers to poll.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Pritavex
{
	public class PlatformDialogManager :MonoBehaviour
	{
		//-------------------------
		static private PlatformDialogManager m_instance = null;
		static private string m_keyboard_text = "";

		public enum Resut
		{
			NONE,
			BUSY,
			OK,
			CANCEL,
			ERROR,
		}
		static private Resut m_result = Resut.NONE;

		//-------------------------
		public static Resut GetResult( )
		{
			Resut res = m_result;
			// Relies on enum order: OK, CANCEL and ERROR are returned once and then reset to NONE,
			// while NONE and BUSY persist across calls.
			if ( Resut.OK <= res ) {
				m_result = Resut.NONE;
			}
			return res;
		}

		public static string GetText()
		{
			return m_keyboard_text;
		}
	}
}
