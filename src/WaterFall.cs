/*
 * Scrolls the main texture offset vertically by fallSpeed units per second, resetting it to zero
 * on disable.
 */
using UnityEngine;

public class WaterFall : MonoBehaviour
{
	public Material mat;
	public float fallSpeed = 1.0f;
	void Start()
	{
		// Shared, so every renderer using this material scrolls with it.
		mat = GetComponent<MeshRenderer>().sharedMaterial;
	}
	void OnDisable()
	{
		if (mat != null)
		{
			Vector2 offset = mat.mainTextureOffset;
			offset = new Vector2(0, 0);
			mat.mainTextureOffset = offset;
		}
	}
	void Update()
	{
		if (mat != null)
		{
			Vector2 offset = mat.mainTextureOffset;
			offset.y += Time.deltaTime * fallSpeed;
			mat.mainTextureOffset = offset;
		}
	}
}
