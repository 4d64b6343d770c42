/*
 * Fades the whole screen to and from black through a lazily built overlay canvas, and shows a
 * loading screen if the screen stays black long enough. FadeOut and FadeIn only set static flags
 * and a duration. The component's Update, added to the overlay object by Init, moves a shared
 * alpha each frame using unscaled time, so fades run even when Time.timeScale is 0. A finished
 * fade-out leaves IsBlackOut true until a fade-in completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

using Garvaren.Core;
using Dogs.Core;

namespace Garvaren.Core
{
public class SceneFadeManager : Singleton<SceneFadeManager> {
    /// <summary>
    /// Overlay opacity, where 0 is clear and 1 is black. It carries over between fades, so each
    /// fade starts from wherever the last one stopped.
    /// </summary>
    private static float s_alpha = 0f;
    public const float DEFAULT_FADE_TIME = 1f;
    public static bool s_isFadeIn = false;
    public static bool s_isFadeOut = false;
    public static bool s_isBlackOut = false;
    private static float s_fadeTime = 1f;
    private static Canvas s_fadeCanvas;
    private static Image s_fadeImage;
    /// <summary>
    /// Instance flag that keeps the loading-screen timer running while the screen is black.
    /// </summary>
    private bool _blackOut;
    private static GameObject _nowLodingObject;
    private static float _blackOutTime = 0f;
    private static float _nowLoadingWait = 1f;

    public static bool IsFading()
    {
        return (s_isFadeIn || s_isFadeOut);
    }

    public static bool IsBlackOut()
    {
        return s_isBlackOut;
    }

    /// <summary>
    /// Builds the overlay once, on the first FadeIn or FadeOut. It creates a persistent
    /// screen-space canvas at sorting order 32000, above overlay canvases with a lower order. It
    /// adds a 9999×9999 image covering far more than the 1920×1080 reference area, and a hidden
    /// loading-screen instance whose delay comes from Const "NOW_LOADING_WAIT".
    /// </summary>
    private static void Init()
    {
        GameObject fadeCanvas = new GameObject("[CanvasFade]");
        DontDestroyOnLoad(fadeCanvas);

        s_fadeCanvas = fadeCanvas.AddComponent<Canvas>();
        // With the raycaster, the image catches pointer input meant for UI beneath it while the
        // canvas is enabled.
        fadeCanvas.AddComponent<GraphicRaycaster>();
        s_fadeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        fadeCanvas.AddComponent<SceneFadeManager>();
        var sc  = fadeCanvas.AddComponent<CanvasScaler>();
        sc.uiScaleMode          = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        sc.referenceResolution  = new Vector2(1920, 1080);
        sc.screenMatchMode      = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        sc.referencePixelsPerUnit = 100;
        
        s_fadeCanvas.sortingOrder = 32000;

        GameObject fadeImageObj = new GameObject("ImageFade");
        s_fadeImage = fadeImageObj.AddComponent<Image>();
        s_fadeImage.transform.SetParent(s_fadeCanvas.transform, false);

        s_fadeImage.rectTransform.anchoredPosition = Vector3.zero;
        s_fadeImage.rectTransform.sizeDelta = new Vector2(9999, 9999);

        _nowLodingObject = Instantiate(Resources.Load<GameObject>("LoadingScreen"), fadeCanvas.transform);
        _nowLoadingWait = Const.Get("NOW_LOADING_WAIT");
        if(_nowLodingObject != null){
            _nowLodingObject.SetActive(false);
        }
    }

    public static void FadeIn(float sec = DEFAULT_FADE_TIME)
    {
        if (s_fadeImage == null)
        {
            Init();
        }

        s_fadeTime = sec;
        // The image is opaque black until the next Update applies s_alpha. If s_alpha is already
        // 0, that Update ends the fade-in at once and disables the canvas.
        s_fadeImage.color = Color.black;
        s_isFadeIn = true;
        s_isFadeOut = false; // a fade-out under way is called off, or it resumes once this ends
    }

    public static void FadeOut(float sec = DEFAULT_FADE_TIME)
    {
        if (s_fadeImage == null)
        {
            Init();
        }
        s_fadeTime = sec;
        s_fadeImage.color = Color.clear;
        // Re-enabled because a finished fade-in disables the canvas.
        s_fadeCanvas.enabled = true;
        s_isFadeIn = false;
        s_isFadeOut = true;
    }

    void Update()
    {
        if (s_isFadeIn)
        {
            // プールロード表示
            if (_nowLodingObject != null)
            {
                _blackOutTime = 0.0f;
                _nowLodingObject.SetActive(false);
                _blackOut = false;
            }

            // A negative duration jumps straight to the end. A duration of 0 makes the step
            // infinite, with the same effect.
            if (s_fadeTime < 0)
            {
                s_alpha = 0.0f;
            }
            else
            {
                // Example: with sec 0.5 at 60 fps, each frame removes about 0.033, so a full fade
                // takes about 30 frames.
                s_alpha -= Time.unscaledDeltaTime / s_fadeTime;
            }
            // in
            if (s_alpha <= 0)
            {
                s_isFadeIn = false;
                s_alpha = 0.0f;
                s_fadeCanvas.enabled = false;
                s_isBlackOut = false;
            }
            s_fadeImage.color = new Color(0, 0, 0, s_alpha);
        }
        else if (s_isFadeOut)
        {
            if (s_fadeTime < 0)
            {
                s_alpha = 1.0f;
            }
            else
            {
                s_alpha += Time.unscaledDeltaTime / s_fadeTime;
            }
            // out
            if (s_alpha >= 1)
            {
                // Reaching black starts the loading-screen timer from 0 with the loading screen
                // still hidden.
                _blackOut = true;
                s_isBlackOut = true;
                s_isFadeOut = false;
                s_alpha = 1.0f;
                _blackOutTime = 0.0f;

                // プールロード表示
                if (_nowLodingObject != null)
                {
                    _nowLodingObject.SetActive(false);
                }
            }
            s_fadeImage.color = new Color(0, 0, 0, s_alpha);
        }

        // プールロード
        if (_nowLodingObject != null)
        {
            if (_blackOut == true)
            {
                _blackOutTime += Time.unscaledDeltaTime;
                // The timer is clamped to 10 s, so a wait of 10 or more never shows the loading
                // screen. Example: with a wait of 1, it appears on the first frame after more than
                // 1 s of black and stays until a fade-in begins.
                _blackOutTime = Mathf.Clamp(_blackOutTime, 0.0f, 10.0f);
                if (_blackOutTime > _nowLoadingWait)
                {
                    _nowLodingObject.SetActive(true);
                }
                else
                {
                    _nowLodingObject.SetActive(false);
                }
            }
            else
            {
                _nowLodingObject.SetActive(false);
            }
        }
    }
}
}
