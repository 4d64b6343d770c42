/*
 * Overrides every menu lifecycle hook with an empty body, so none of these overrides calls
 * MenuSequenceNext the way the other menus do.
 */
using Garvaren.Core;
using UnityEngine;
using UnityEngine.Scripting;

namespace Garvaren.UI
{
	public class MenuSequenceTest : MenuSequenceBase
	{
		public override void MenuInitualize()
		{
		}

		public override void MenuStartWait()
		{
		}

		public override void MenuStart()
		{
		}

		public override void MenuIn()
		{
		}

		public override void MenuUpdate()
		{
		}

		public override void MenuEnd()
		{
		}

		public override void MenuOut()
		{
		}

		public override void MenuFinish()
		{
		}

		public override void MenuDestroy()
		{
		}
	}
}
