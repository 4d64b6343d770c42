/*
 * Adds the Depth flag so the attached camera also renders a depth texture, even in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixDepthForAndroid : MonoBehaviour
{
	private void Awake ()
	{
		this.GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
	}
}
