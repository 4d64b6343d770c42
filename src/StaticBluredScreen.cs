/*
 * Captures the main camera's final image into a RenderTexture, optionally blurs it with an effect
 * material, and shows the result on this RawImage. Capture builds a CommandBuffer when none exists
 * and attaches it after all camera rendering. A coroutine borrowed from the root canvas's
 * CanvasScaler waits until frame end, then detaches the buffer and assigns the texture. Release or
 * OnDestroy frees the texture, the buffer and the copy material.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Rendering;

public class StaticBluredScreen : RawImage
{
    public const string shaderName = "Hidden/StaticBlur";

    /// <summary>
    /// Values are used as divisors of the camera's pixel size; None keeps the full resolution.
    /// </summary>
    public enum DesamplingRate
    {
        None = 0,
        x1 = 1,
        x2 = 2,
        x4 = 4,
        x8 = 8,
    }

    public enum BlurMode
    {
        None = 0,
        Fast = 1,
        Medium = 2,
        Detail = 3,
    }

    [SerializeField, Range(0, 1)]
    float m_Blur = 1f;

    [SerializeField]
    BlurMode m_BlurMode = BlurMode.Medium;

    [SerializeField]
    DesamplingRate m_DesamplingRate = DesamplingRate.x1;

    [SerializeField]
    DesamplingRate m_ReductionRate = DesamplingRate.x1;

    [SerializeField]
    FilterMode m_FilterMode = FilterMode.Bilinear;

    [SerializeField]
    [Range(1, 8)]
    int m_Iterations = 1;

    [SerializeField]
    bool m_KeepCanvasSize = true;

    [SerializeField]
    Material m_EffectMaterial;
    Material m_blit_material;


    const CameraEvent kCameraEvent = CameraEvent.AfterEverything;

    Camera _camera;
    RenderTexture _rt;
    RenderTexture _rtToRelease;
    CommandBuffer _buffer;
    int _capturedIterations = 1;

    /// <summary>
    /// Shader property IDs shared by all instances; 0 means they are not looked up yet, and Capture
    /// fills them on first use.
    /// </summary>
    static int s_CopyId = 0;
    static int s_EffectId1 = 0;
    static int s_EffectId2 = 0;

    public float blur
    {
        get { return m_Blur; }
        // Blur is written into the buffer's _EffectFactor when the buffer is built, so a new value
        // applies from the next Capture that rebuilds the buffer.
        set { m_Blur = Mathf.Clamp(value, 0, 4); }
    }

    public BlurMode blurMode
    {
        get { return m_BlurMode; }
        set { m_BlurMode = value; }
    }

    public virtual Material effectMaterial
    {
        get { return m_EffectMaterial; }
    }

    public DesamplingRate desamplingRate
    {
        get { return m_DesamplingRate; }
        set { m_DesamplingRate = value; }
    }

    public DesamplingRate reductionRate
    {
        get { return m_ReductionRate; }
        set { m_ReductionRate = value; }
    }

    public FilterMode filterMode
    {
        get { return m_FilterMode; }
        set { m_FilterMode = value; }
    }

    /// <summary>
    /// Null before the first Capture and after a release that frees the texture.
    /// </summary>
    public RenderTexture capturedTexture { get { return _rt; } }

    public int iterations
    {
        get { return m_Iterations; }
        set { m_Iterations = value; }
    }

    public bool keepCanvasSize
    {
        get { return m_KeepCanvasSize; }
        set { m_KeepCanvasSize = value; }
    }

    protected override void OnDestroy()
    {
        _Release(true);
        base.OnDestroy();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // 3.921569E-3 is 1/255, the smallest nonzero 8-bit alpha. A missing texture or a fully
        // transparent graphic therefore produces no vertices.
        if (!texture || color.a < 3.921569E-3f || canvasRenderer.GetAlpha() < 3.921569E-3f)
        {
            vh.Clear();
            return;
        }

        base.OnPopulateMesh(vh);
    }

    public void GetDesamplingSize(DesamplingRate rate, out int w, out int h)
    {
        // Example: a 1920x1080 camera at x2 gives 960x540, which rounds to the nearest powers of
        // two, 1024x512.
        var camera = Camera.main;
        h = camera.pixelHeight;
        w = camera.pixelWidth;

        if (rate != DesamplingRate.None)
        {
            // Integer division happens before rounding, so even x1 changes the size: 1920x1080
            // becomes 2048x1024. Only None keeps the exact camera size.
            h = Mathf.ClosestPowerOfTwo(h / (int)rate);
            w = Mathf.ClosestPowerOfTwo(w / (int)rate);
        }
    }

    public void Capture()
    {
        _camera = Camera.main;

        if (s_CopyId == 0)
        {
            s_CopyId = Shader.PropertyToID("_StaticBluredScreen_ScreenCopyId");
            s_EffectId1 = Shader.PropertyToID("_StaticBluredScreen_EffectId1");
            s_EffectId2 = Shader.PropertyToID("_StaticBluredScreen_EffectId2");
        }

        int w, h;
        GetDesamplingSize(m_DesamplingRate, out w, out h);


        // A texture of the wrong size is not freed yet, because it may still be this image's
        // texture. It is kept in _rtToRelease and freed by the next _Release.
        if (_rt)
        {
            if (_rt.width != w || _rt.height != h)
            {
                _rtToRelease = _rt;
                _rt = null;
            }
        }

        if (_rt == null)
        {
            _rt = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
            _rt.filterMode = m_FilterMode;
            _rt.useMipMap = false;
            _rt.wrapMode = TextureWrapMode.Clamp;
            // HideAndDontSave keeps the texture out of the hierarchy and out of saved scenes, so
            // it has to be released explicitly, as _Release does.
            _rt.hideFlags = HideFlags.HideAndDontSave;
        }


        // The buffer is built only when none exists. The frame-end _Release(false) drops it, so
        // each Capture normally rebuilds it with the current settings.
        if (_buffer == null)
        {
            var rt = new RenderTargetIdentifier(_rt);
            var effect = effectMaterial;

            if (m_blit_material == null)
            {
                // Every _Release call destroys this material, so it is recreated whenever the
                // buffer is rebuilt.
                var shader = Shader.Find("Hidden/BlitCopy");
                m_blit_material = new Material(shader);
            }
                          
            _buffer = new CommandBuffer();
            // The buffer and the texture take the effect material's name, or noeffect when there
            // is none.
            _buffer.name = _rt.name = effect ? effect.name : "noeffect";

            // command list template
            _buffer.GetTemporaryRT(s_CopyId, -1, -1, 0, m_FilterMode);
            // The temporary copy was requested at -1 by -1, which means the camera's pixel size.
            // This blit copies the camera's current target into it.
            _buffer.Blit(BuiltinRenderTextureType.CurrentActive, s_CopyId, m_blit_material);
            // z carries blur. The first effect pass reads w = 1; the vector is set again with w =
            // 0 after that pass, so later iterations read 0.
            _buffer.SetGlobalVector("_EffectFactor", new Vector4(0, 0, blur, 1));

            if (!effect)
            {
                // Without an effect material, the copy goes straight into _rt with no blur pass.
                _buffer.Blit(s_CopyId, rt);
                _buffer.ReleaseTemporaryRT(s_CopyId);

                _capturedIterations = 1;
            }
            else
            {

                // Effect passes run at the reduction-rate size, which can differ from _rt; the
                // final blit rescales into _rt.
                GetDesamplingSize(m_ReductionRate, out w, out h);
                _buffer.GetTemporaryRT(s_EffectId1, w, h, 0, m_FilterMode);
                _buffer.Blit(s_CopyId, s_EffectId1, effect);
                _buffer.ReleaseTemporaryRT(s_CopyId);

                _buffer.SetGlobalVector("_EffectFactor", new Vector4(0, 0, blur, 0));

                if (m_Iterations > 1)
                {
                    _buffer.GetTemporaryRT(s_EffectId2, w, h, 0, m_FilterMode);
                    for (int i = 1; i < m_Iterations; ++i)
                    {
                        // Ping-pongs between the two temporaries: odd i reads 1 and writes 2, even
                        // i reads 2 and writes 1. With 3 iterations, i=1 writes 2 and i=2 writes
                        // 1, so the result ends in EffectId1.
                        _buffer.Blit(i % 2 == 0 ? s_EffectId2 : s_EffectId1,
                            i % 2 == 0 ? s_EffectId1 : s_EffectId2, effect);
                    }
                }

                // An odd iteration count ends in EffectId1 and an even count ends in EffectId2.
                // For example, 1 iteration ends in EffectId1 from the first pass, and 2 iterations
                // end in EffectId2.
                _buffer.Blit(m_Iterations % 2 == 0 ? s_EffectId2 : s_EffectId1, rt);
                _buffer.ReleaseTemporaryRT(s_EffectId1);
                if (m_Iterations > 1) _buffer.ReleaseTemporaryRT(s_EffectId2);

                _capturedIterations = m_Iterations;
            }
        }

        // The buffer runs during the camera's next render, so _rt is filled later, not during this
        // call.
        _camera.AddCommandBuffer(kCameraEvent, _buffer);

        // コルーチン使える機能ないのでコンポーネント借りてコルーチンを制御する
        var canvas = base.canvas.rootCanvas;
        // Needs a CanvasScaler on the root canvas. The coroutine stops if that canvas object is
        // deactivated or destroyed before the frame ends.
        canvas.GetComponent<CanvasScaler>().StartCoroutine(_CoUpdateTextureOnNextFrame());

        // サイズを親に合わせる
        if (m_KeepCanvasSize)
        {
            // Matches this image to the root canvas's rect size on both axes, using the current
            // anchors.
            var size = (canvas.transform as RectTransform).rect.size;
            base.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            base.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }
    }

    public void Release()
    {
        _Release(true);
    }

    /// <summary>
    /// With releaseRT false, _rt stays alive so the frame-end coroutine can show it. With true, the
    /// displayed texture is also cleared and _rt is freed.
    /// </summary>
    void _Release(bool releaseRT)
    {
        if (m_blit_material != null)
        {
            Destroy(m_blit_material);
            m_blit_material = null;
        }

        if (releaseRT)
        {
            texture = null;
            if (_rt != null)
            {
                _rt.Release();
                _rt = null;
            }
        }

        if (_buffer != null)
        {
            // Detaching the buffer from the camera it was added to stops it from running in later
            // frames.
            if (_camera != null)
                _camera.RemoveCommandBuffer(kCameraEvent, _buffer);

            _buffer.Release();
            _buffer = null;
        }

        // 遅延解放
        if (_rtToRelease)
        {
            // Frees the texture that a size change in Capture replaced.
            _rtToRelease.Release();
            _rtToRelease = null;
        }
    }

    IEnumerator _CoUpdateTextureOnNextFrame()
    {
        // effect after renderd all scene
        yield return new WaitForEndOfFrame();

        // By frame end the buffer has run once. Releasing now detaches it so later frames are not
        // captured, while _rt is kept for display.
        _Release(false);
        // With a texture set, OnPopulateMesh builds the quad again instead of clearing it.
        texture = _rt;
    }
}
