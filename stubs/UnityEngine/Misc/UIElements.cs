// Stand-in for the UnityEngine.UIElements namespace, which the project names in a using but does not call.
namespace UnityEngine.UIElements
{
	internal static class Namespace { }
}
