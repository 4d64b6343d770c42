/*
 * Shows the auto-attack label only after save data has loaded and while a war is in progress, and
 * reports whether auto attack is on.
 */
using Pritavex.Battle;
using Pritavex.Core;
using System.Collections;
using UnityEngine;

namespace Pritavex.UI {

public class ActionMenuAuto : MonoBehaviour
{
	[SerializeField, Header("オートアタック文字")]
	private GameObject _autoAttackName;

	// Data //
	private bool _initialized;
	//GamePlayでInitialize終わったら呼ばれる
	private IEnumerator Start()
	{
		// Start runs as a coroutine, and Update keeps hiding the label until this wait ends.
		yield return new WaitUntil(() =>
		{
			return GameManager.IsSaveDataInitialized;
		});
		_initialized = true;
	}

	private void Update()
	{
		// Outside a war, or before loading finishes, the label is forced off, whatever the
		// auto-attack state is.
		if(!_initialized || !BattleManager.IsInWar)
		{
			_autoAttackName.SetActive(false);
			return;
		}
		_autoAttackName.SetActive(GameManager.Instance.IsAutoAttacking());
	}

    // 自動操縦 //
    public bool IsAutoButtle()
    {
        return GameManager.Instance.IsAutoAttacking();
    }

  
}


}
