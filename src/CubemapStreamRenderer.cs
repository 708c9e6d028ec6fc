/*
 * Runs a front frame, a back frame and an empty frame through download, decode and load, then
 * binds each loaded frame's color and depth textures to a set of cubemap renderers. Each
 * Invalidate coroutine starts the frame's own Download and Decode coroutines and polls their
 * success flags once per frame before calling Load. All three share one renderer-array field, so
 * the array from the most recent call is the one that receives textures.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A class used to download, parse, and transfer 360 views to its renderer.
/// </summary>
public class CubemapStreamRenderer : MonoBehaviour
{
    private Velsalio.StreamFrame      _frontFrame;
    private Velsalio.StreamFrame      _backFrame;
    private Velsalio.EmptyFrame       _emptyFrame;

    /// <summary>
    /// Read by the binding loops only after the waits finish, so if two Invalidate runs overlap,
    /// both bind to whichever array was stored last.
    /// </summary>
    private Renderer[] _targetCubemapRenderers;

    /// <summary>
    /// Allocates the memory for the streaming textures.
    /// </summary>
    void Awake()
    {

        _frontFrame         = new Velsalio.StreamFrame(2048, 2560, 2048, 1536, Velsalio.Frame.FrameType.Image4K);
        _backFrame          = new Velsalio.StreamFrame(2048, 2560, 2048, 1536, Velsalio.Frame.FrameType.Image4K);
        _emptyFrame         = new Velsalio.EmptyFrame();
        _emptyFrame.SetType(Velsalio.Frame.FrameType.Image4K);
    }

    public Velsalio.StreamFrame GetFrontFrame()
    {
        return _frontFrame;
    }

    public Velsalio.StreamFrame GetBackFrame()
    {
        return _backFrame;
    }

    public Velsalio.EmptyFrame GetEmptyFrame()
    {
        return _emptyFrame;
    }

    /// <summary>
    /// Clears only the three stage flags; callers clear _isValidated themselves, before or after
    /// this call.
    /// </summary>
    private void ResetFrameVerification(Velsalio.Frame frame)
    {
        frame._downloadSuccessful   = false;
        frame._decodeSuccessful     = false;
        frame._loadSuccessful       = false;
    }

    /// <summary>
    /// True only when download, decode and load all succeeded; a failed stage clears all three
    /// flags, including stages that had succeeded.
    /// </summary>
    private bool VerifyFrontFrame()
    {
        if (!_frontFrame._downloadSuccessful) {
            ResetFrameVerification(_frontFrame);
            return false;
        }

        if (!_frontFrame._decodeSuccessful) {
            ResetFrameVerification(_frontFrame);
            return false;
        }

        if (!_frontFrame._loadSuccessful) {
            ResetFrameVerification(_frontFrame);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Downloads, decodes, and loads the texture maps into their cubemap renderer respectively.
    /// </summary>
    public IEnumerator InvalidateFrontFrame(string url, Renderer[] targetRenderer)
    {
        // Cleared before the first yield so the frame reads as not validated for the whole run.
        _frontFrame._isValidated = false;
        ResetFrameVerification(_frontFrame);

        _targetCubemapRenderers = targetRenderer;

        if(!_frontFrame._downloadSuccessful) {
            StartCoroutine(_frontFrame.Download(url));
            // The wait ends only when Download sets the flag.
            while (!_frontFrame._downloadSuccessful)
                yield return null;
        }

        if(!_frontFrame._decodeSuccessful) {
            StartCoroutine(_frontFrame.Decode());
            while (!_frontFrame._decodeSuccessful)
                yield return null;
        }


        _frontFrame.Load();
        // The frame's depth-support flag, read after Load, picks the global _IsDepthSupported
        // value.
        if (!_frontFrame._supportsDepthTextureFormats)
        {
            SetDepthTextureSupportedUniformValue(DepthFormatSupportState.NotSupported);
        }
        else
        {
            SetDepthTextureSupportedUniformValue(DepthFormatSupportState.Supported);
        }
        // Renderer.material gives each renderer its own material instance, so these assignments
        // leave the shared material asset unchanged.
        for (int index = 0; index < _targetCubemapRenderers.Length; ++index)
            _targetCubemapRenderers[index].material.SetTexture("_MainTex", _frontFrame.GetTexture(Velsalio.Frame.TextureType.Color));
        for (int index = 0; index < _targetCubemapRenderers.Length; ++index)
            _targetCubemapRenderers[index].material.SetTexture("_DepthTexture", _frontFrame.GetTexture(Velsalio.Frame.TextureType.Depth));

        // Validity comes from re-checking all three stage flags after the load.
        _frontFrame._isValidated = VerifyFrontFrame();
        yield return null;
    }

    /// <summary>
    /// Same pipeline as InvalidateFrontFrame for the back frame, except that it waits without
    /// checking the flags first, leaves the depth uniform alone and sets _isValidated to true
    /// without a verification step.
    /// </summary>
    public IEnumerator InvalidateBackFrame(string url, Renderer[] targetRenderer)
    {
        _backFrame._isValidated = false;
        ResetFrameVerification(_backFrame);

        _targetCubemapRenderers = targetRenderer;

        StartCoroutine(_backFrame.Download(url));
        while (!_backFrame._downloadSuccessful)
            yield return null;
        StartCoroutine(_backFrame.Decode());
        while (!_backFrame._decodeSuccessful)
            yield return null;

        _backFrame.Load();
        for (int index = 0; index < _targetCubemapRenderers.Length; ++index)
            _targetCubemapRenderers[index].material.SetTexture("_MainTex", _backFrame.GetTexture(Velsalio.Frame.TextureType.Color));
        for (int index = 0; index < _targetCubemapRenderers.Length; ++index)
            _targetCubemapRenderers[index].material.SetTexture("_DepthTexture", _backFrame.GetTexture(Velsalio.Frame.TextureType.Depth));

        _backFrame._isValidated = true;
    }

    public IEnumerator InvalidateEmptyFrameToFront(Renderer[] targetRenderer)
    {
        _frontFrame._isValidated = false;
        _targetCubemapRenderers = targetRenderer;
        ResetFrameVerification(_frontFrame);
        // The download and decode checks below run after this copy, so they see whatever flags the
        // front frame holds once Copy returns.
        _frontFrame.Copy(_emptyFrame);

        if (!_frontFrame._downloadSuccessful) {
            StartCoroutine(_frontFrame.Download(_emptyFrame.GetUrl()));
            while (!_frontFrame._downloadSuccessful)
                yield return null;
        }

        if (!_frontFrame._decodeSuccessful) {
            StartCoroutine(_frontFrame.Decode());
            while (!_frontFrame._decodeSuccessful)
                yield return null;
        }

		Debug.Log(" ========================== TEXTURE LOAD RAW =========================");

        _frontFrame.Load();
        for (int index = 0; index < _targetCubemapRenderers.Length; ++index)
            _targetCubemapRenderers[index].material.SetTexture("_MainTex", _frontFrame.GetTexture(Velsalio.Frame.TextureType.Color));
        for (int index = 0; index < _targetCubemapRenderers.Length; ++index)
            _targetCubemapRenderers[index].material.SetTexture("_DepthTexture", _frontFrame.GetTexture(Velsalio.Frame.TextureType.Depth));

        _frontFrame._isValidated = VerifyFrontFrame();
        yield return null;
    }

    /// <summary>
    /// Downloads and decodes only; it neither loads nor binds textures, and it does not set
    /// _isValidated again.
    /// </summary>
    public IEnumerator DownloadDecodeEmptyFrame(string url)
    {
        _emptyFrame._isValidated = false;
        StartCoroutine(_emptyFrame.Download(url));
        while (!_emptyFrame._downloadSuccessful)
            yield return null;
        StartCoroutine(_emptyFrame.Decode());
        while (!_emptyFrame._decodeSuccessful)
            yield return null;
    }

    public enum DepthFormatSupportState
    {
        NotSupported = 0,
        Supported = 1
    }
    public void SetDepthTextureSupportedUniformValue(DepthFormatSupportState state = DepthFormatSupportState.Supported)
    {
        // Only NotSupported writes 0; any other value, including an out-of-range cast such as
        // (DepthFormatSupportState)5, reaches default and writes 1.
        switch (state)
        {
            case DepthFormatSupportState.NotSupported:
                Shader.SetGlobalFloat("_IsDepthSupported", 0);
                break;
            default:
                Shader.SetGlobalFloat("_IsDepthSupported", 1);
                break;

        }

    }

}
