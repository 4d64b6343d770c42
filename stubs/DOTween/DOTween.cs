// Stand-in for the DOTween plug-in (DG.Tweening): the project's files import the namespace but call nothing in it.
namespace DG.Tweening
{
	/// <summary>DOTween's entry class; no member of it is used.</summary>
	public static class DOTween { }
}
