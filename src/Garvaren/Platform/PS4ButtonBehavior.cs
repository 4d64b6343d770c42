/*
 * IsSwappedForPS4Button always reports false. The two UNITY_PS4-conditional methods have empty
 * bodies, and calls to them are dropped unless that symbol is defined.
 */
using System.Diagnostics;

namespace Garvaren.Platform
{
	public static class PS4ButtonBehavior
	{
		private static bool _gotEnterButtonAssign;

		private static bool _swappedForPS4ButtonBehavior;

		public static bool IsSwappedForPS4Button()
		{
			return false;
		}

		[Conditional("UNITY_PS4")]
		public static void UpdateButtonBehaviorPS4()
		{
		}

		[Conditional("UNITY_PS4")]
		private static void SwapDecideAndCancelPS4()
		{
		}
	}
}
