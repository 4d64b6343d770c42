// Stand-in for UniRx: the project's files only import the namespace and call nothing in it.
namespace UniRx
{
	public readonly struct Unit { }
}
