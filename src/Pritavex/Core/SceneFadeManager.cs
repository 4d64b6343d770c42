/*
 * Fades the whole screen to and from black with one shared overlay created on first use. FadeIn
 * and FadeOut set the starting color and a flag, and the Update of the component that Init
 * attaches moves a static alpha toward 0 or 1 each frame until it arrives. All state is static, so
 * the canvas, image and flags are shared across scenes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.Core;

public class SceneFadeManager : Singleton<SceneFadeManager>
{
	private static float alpha = 0f;

	public static bool isFadeIn = false;

	public static bool isFadeOut = false;

	private static float fadeTime = 1f;

	private static Canvas fadeCanvas;

	private static Image fadeImage;

	/// <summary>
	/// Builds a screen-space canvas that persists across scene loads and draws above canvases with
	/// a lower sorting order. It holds a 9999 by 9999 image placed at its anchor to cover the
	/// screen, and adds the component whose Update runs the fades.
	/// </summary>
	private static void Init()
	{
		GameObject val = new GameObject("CanvasFade");
		Object.DontDestroyOnLoad(val);
		fadeCanvas = val.AddComponent<Canvas>();
		val.AddComponent<GraphicRaycaster>();
		fadeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
		val.AddComponent<SceneFadeManager>();
		fadeCanvas.sortingOrder = 100;
		fadeImage = new GameObject("ImageFade").AddComponent<Image>();
		fadeImage.transform.SetParent(fadeCanvas.transform, false);
		fadeImage.rectTransform.anchoredPosition = Vector2.zero;
		fadeImage.rectTransform.sizeDelta = new Vector2(9999f, 9999f);
	}

	public static void FadeIn(float fade_time = 1f)
	{
		if (fadeImage == null)
		{
			Init();
		}
		fadeTime = fade_time;
		fadeImage.color = Color.black;
		isFadeIn = true;
	}

	public static void FadeOut(float fade_time = 1f)
	{
		if (fadeImage == null)
		{
			Init();
		}
		fadeTime = fade_time;
		fadeImage.color = Color.clear;
		fadeCanvas.enabled = true;
		isFadeOut = true;
	}

	private void Update()
	{
		if (isFadeIn)
		{
			// A negative fade time ends the fade at once; otherwise alpha drops by
			// deltaTime/fadeTime each frame, so fadeTime 0.5 at 60 fps takes about 30 frames to go
			// from 1 to 0.
			if (fadeTime < 0f)
			{
				alpha = 0f;
			}
			else
			{
				alpha -= Time.deltaTime / fadeTime;
			}
			if (alpha <= 0f)
			{
				isFadeIn = false;
				alpha = 0f;
				// Disabling the canvas after a fade in keeps the transparent overlay from blocking
				// UI raycasts; a fade out leaves it enabled and black.
				fadeCanvas.enabled = false;
			}
			fadeImage.color = new Color(0f, 0f, 0f, alpha);
		}
		else if (isFadeOut)
		{
			if (fadeTime < 0f)
			{
				alpha = 1f;
			}
			else
			{
				alpha += Time.deltaTime / fadeTime;
			}
			if (alpha >= 1f)
			{
				isFadeOut = false;
				alpha = 1f;
			}
			fadeImage.color = new Color(0f, 0f, 0f, alpha);
		}
	}
}
