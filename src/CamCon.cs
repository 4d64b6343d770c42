/*
 * Moves this object to follow dog characters registered through the static SetTarget. LateUpdate
 * places it on the only target, or on a chained half-way blend when there are several.
 */
using System.Collections.Generic;
using UnityEngine;

[DefaultExecutionOrder(1000)]
public class CamCon : MonoBehaviour {

	/// <summary>
	/// It has two requests.
	/// 1. 自身を(カメラ時点で)見つけられると嬉しい,本当ならDI -> そのためシングルトン
	/// 2. PlaymaekerのActionとscriptでの連携性を取りたい
	/// </summary>
	private static CamCon s_instance;
	/// <summary>
	/// Looks the component up with FindObjectOfType on first use and caches it. While no CamCon
	/// exists, this returns null and SetTarget does nothing.
	/// </summary>
	private static CamCon Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<CamCon>();
			}
			return s_instance;
		}
	}
	private Transform m_target;
	private List<Transform> listTarget = new List<Transform>();
	public static void SetTarget(Transform target)
	{
		if (Instance == null)
		{
			return;
		}
		//ドッグの子オブジェクトはカメラターゲットとしない
		if (target.gameObject.GetComponent<Dogs.Character.DogBrain>() == null)
		{
			return;
		}
		// Nothing in this class removes targets, so registering the same transform twice adds it
		// twice and gives it more weight in the blend.
		Instance.listTarget.Add(target);
		Instance.m_target = target;
	}
	private void LateUpdate () {
		if (Instance == null || m_target == null) {
			return;
		}
		if (Instance.listTarget.Count == 1)
		{
            Instance.transform.position = m_target.position;
		}
		else if (Instance.listTarget.Count > 1)
		{
			//やっつけ切り分け
			Vector3 outpos = Instance.listTarget[0].position;
			// With targets at x=0, 4 and 8, the loop yields 0, then 2, then 5, so later entries
			// pull harder than earlier ones.
			for (int i = 0; i < Instance.listTarget.Count; i++)
			{
				outpos = Vector3.Lerp(outpos, Instance.listTarget[i].position, 0.5f);
			}
            Instance.transform.position = outpos;
		}
	}
}
