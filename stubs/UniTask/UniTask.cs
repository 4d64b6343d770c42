// Stand-in for Cysharp UniTask: the project's files only import the namespace and call nothing in it.
namespace Cysharp.Threading.Tasks
{
	public readonly struct UniTask { }
}
