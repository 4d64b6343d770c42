using HutongGames.PlayMaker;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.UI.MainMenu;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Opens the iron base's top menu on the owner's menu locator. Closed without a departure, the
	/// state finishes; a departure ("scene,point" from Go out) ends the owner's script for the map
	/// jump and jumps there.
	/// </summary>
	public class IronBaseMenuOpen : FsmStateAction
	{
		public override void OnEnter()
		{
			IronBaseMenuTop.Open(LocatorFinder.Find(Owner, "__MENU", true), result =>
			{
				if (string.IsNullOrEmpty(result))
				{
					Finish();
					return;
				}
				string[] to = result.Split(',');
				EventScriptEngine.Instance.FinalizeForMapJump(Owner);
				Singleton<MapJumpManager>.Instance.Jump(to[0], to[1]);
			});
		}
	}
}
