namespace Pritavex.UI
{
	/// <summary>
	/// The action menu's tactics list; ActionMenuRoot only calls the base Initialize, so it shows the
	/// base menu's list until a list of its own is written.
	/// </summary>
	public class ActionMenuTactics : ActionMenuBase
	{
	}
}
