/*
 * On Start, calls TestInitialize on the MenuManager singleton instance.
 */
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;

namespace Garvaren.UI
{
	public class UI_SAMPLE_INIT : MonoBehaviour
	{
		private void Start()
		{
			Singleton<MenuManager>.Instance.TestInitialize();
		}
	}
}
