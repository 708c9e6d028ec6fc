/*
 * Fills a seven-view deque of panoramic images taken at 10-degree steps around a heading and shows
 * the centre view on a renderer. On each rotation it shows the view from one end of the deque,
 * then fetches one more view and adds it to that same end. One StreamFrame created in Awake does
 * every download, decode and GPU load, and both coroutines drive it through its success flags,
 * polled each frame. The frame's validated and rotating flags show when either coroutine is busy.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Velsalio;

public class ScreenStreamRenderer : MonoBehaviour
{
    public enum DepthFormatSupportState
    {
        NotSupported = 0,
        Supported = 1
    }
    /// <summary>
    /// Created once in Awake and reused by both coroutines.
    /// </summary>
    StreamFrame _frame = null;
    Renderer _targetRenderer = null;

    void Awake()
    {
        _frame = new StreamFrame(2688, 1360, 2048, 1024, Frame.FrameType.Image360);

    }

    public StreamFrame GetFrame()
    {
        return _frame;
    }

    // 이미지 보간
    public System.Collections.IEnumerator InvalidateImage(string url, int dir, Renderer targetRenderer )
    {
        // _isValidated stays false until all seven views are stored; IVDeque is initialised for
        // seven views first.
        _frame._isValidated = false;
        IVDeque.Init(7);
        // Only 360 or more is folded, and always to 0, so 365 becomes 0; the base is then rounded
        // down to a multiple of 10, e.g. 47 gives 40.
        if (dir >= 360)
        {
            dir = 0;
        }
        int dirCorrection = dir / 10 * 10;
        int sign = 1;
        int dqNum = 3;
        // sign alternates -1, 1, -1 and the step grows by one each pass, so for base 40 the views
        // go to slots 3, 4, 2, 5, 1, 6, 0 with directions 40, 50, 30, 60, 20, 70, 10: slot k holds
        // base + 10*(k-3).
        for (int i = 0; i < 7; i++)
        {
            sign -= sign * 2; // 1 ->-1 -> 1
            dqNum += sign * i;
            dirCorrection += 10 * sign *i;
            Debug.Log(" ===== imageDir : " + dirCorrection.ToString() + " dir : " + dir.ToString());
            // Wrapping after every step keeps the running direction in 0 to 359: for base 0, the
            // third pass gives -10, stored as 350, and the next adds 30 to reach 380, wrapped to
            // 20.
            if (dirCorrection > 359)
            {
                dirCorrection= dirCorrection - 360;
            }
            if (dirCorrection< 0)
            {
                dirCorrection = 360+ dirCorrection;
            }

            string path = url + dirCorrection.ToString() + "_m.astc" ;
            
            // Views are fetched strictly one after another, each download and decode finishing
            // before the next request.
            StartCoroutine(_frame.Download(path));
            while (!_frame._downloadSuccessful)
                yield return null;

            StartCoroutine(_frame.Decode());
            while (!_frame._decodeSuccessful)
                yield return null;

            // The decoded buffers go into deque slot dqNum before the next view is fetched into
            // the frame.
            IVDeque.InsertColor(_frame._colorBuffer.GetData(), dqNum);
            IVDeque.InsertWater(_frame._waterBuffer.GetData(), dqNum);
            IVDeque.InsertDepth(_frame._depthBuffer.GetData(), dqNum);

            // Only the centre view, dir rounded down to a multiple of 10, is shown on the
            // renderer.
            if(i == 0)
            { 
                _frame.Load();

                if (!_frame._supportsDepthTextureFormats)
                {
                    SetDepthTextureSupportedUniformValue(DepthFormatSupportState.NotSupported);
                }
                else
                {
                    SetDepthTextureSupportedUniformValue(DepthFormatSupportState.Supported);
                }

                _targetRenderer = targetRenderer;
                _targetRenderer.material.SetTexture("_MainTex", _frame.GetTexture(Frame.TextureType.Color));
                _targetRenderer.material.SetTexture("_WaterMaskTex", _frame.GetTexture(Frame.TextureType.Water));
                _targetRenderer.material.SetTexture("_DepthTexture", _frame.GetTexture(Frame.TextureType.Depth));
            }
        }
        _frame._isValidated = true;
    }

    //이미지 회전 코루틴 ( 시뮬레이션 운전기사 시점 렌더링 )
    public System.Collections.IEnumerator RotateImage(bool rightRotate, Vector3 ballPos,  int holenum, int dir, float rotY, Camera camera, Renderer targetRenderer)
    {
        // _isRoate stays true from the swap until the prefetched view has been stored.
        _frame._isRoate = true;

        // A right rotation shows the view taken from the rear of the deque, a left one the view
        // from the front, binding the same three textures as InvalidateImage.
        if (rightRotate)
        {
            _frame._colorBuffer.SetData(IVDeque.GetRearColor());
            _frame._waterBuffer.SetData(IVDeque.GetRearWater());
            _frame._depthBuffer.SetData(IVDeque.GetRearDepth());


            _frame.Load();

            _targetRenderer = targetRenderer;
            _targetRenderer.material.SetTexture("_MainTex", _frame.GetTexture(Frame.TextureType.Color));
            _targetRenderer.material.SetTexture("_WaterMaskTex", _frame.GetTexture(Frame.TextureType.Water));
            _targetRenderer.material.SetTexture("_DepthTexture", _frame.GetTexture(Frame.TextureType.Depth));
        }
        else
        {
            _frame._colorBuffer.SetData(IVDeque.GetFrontColor());
            _frame._waterBuffer.SetData(IVDeque.GetFrontWater());
            _frame._depthBuffer.SetData(IVDeque.GetFrontDepth());

            _frame.Load();
            _targetRenderer = targetRenderer;
            _targetRenderer.material.SetTexture("_MainTex", _frame.GetTexture(Frame.TextureType.Color));
            _targetRenderer.material.SetTexture("_WaterMaskTex", _frame.GetTexture(Frame.TextureType.Water));
            _targetRenderer.material.SetTexture("_DepthTexture", _frame.GetTexture(Frame.TextureType.Depth));
        }


        int imageDir;

        // Picks the view to prefetch 30 degrees beyond: right adds 6 before rounding down, so 44
        // gives 80 and 43 gives 70; left rounds down, so 44 gives 10 and 15 gives -20, wrapped to
        // 340.
        if (rightRotate)
        {
            imageDir = ((dir +6) / 10) * 10 +30;
        }
        else
        {
            imageDir = (dir / 10) * 10 - 30;
        }


        // A single wrap covers only results from -360 to 719.
        if (imageDir < 0)
        {
            imageDir = 360 + imageDir;
        }
        if (imageDir > 359)
        {
            imageDir = imageDir - 360;
        }


        string path="";
        Vector3 basePos = new Vector3();
        // The path prefix comes from IVSpotFinder for the ball position and holenum + 1, with
        // basePos passed by ref and later sent to the shader.
        path = IVSingleton<IVSpotFinder>.Instance.FindSpot(ballPos, false, holenum + 1, ref basePos, false) + imageDir.ToString() + "_m.astc" ;
        path = IVUtil.CleanURL(path);

        Debug.Log(" path : " + path);
        IVUtil.UpdateBaseMatrixToShader(camera);

        // Shader globals: the ball position with w = 1, dir as the heading, and basePos packed
        // with rotY in w.
        Vector4 start = new Vector4(ballPos.x, ballPos.y, ballPos.z, 1);
        Shader.SetGlobalVector("_IVBallPos", start);
        Shader.SetGlobalFloat("_IVDirY", dir);

        Vector4 testValue = new Vector4(basePos.x, basePos.y, basePos.z, rotY);
        Shader.SetGlobalVector("_IVBasePosNRotY", testValue);

        // The camera must have a parent; the parent, not the camera, is moved to the ball.
        camera.transform.parent.position = ballPos;

        StartCoroutine(_frame.Download(path));
        while (!_frame._downloadSuccessful)
            yield return null;
        
        StartCoroutine(_frame.Decode());
        while (!_frame._decodeSuccessful)
            yield return null;
        

        // The prefetch reads the frame's _temp buffers, not the main ones loaded above, and stores
        // them at the end matching the rotation side before the references are cleared.
        if (rightRotate)
        {
            IVDeque.InsertRearColor(_frame._temp_colorBuffer.GetData());
            IVDeque.InsertRearWater(_frame._temp_waterBuffer.GetData());
            IVDeque.InsertRearDepth(_frame._temp_depthBuffer.GetData());
        }
        else
        {
            IVDeque.InsertFrontColor(_frame._temp_colorBuffer.GetData());
            IVDeque.InsertFrontWater(_frame._temp_waterBuffer.GetData());
            IVDeque.InsertFrontDepth(_frame._temp_depthBuffer.GetData());

        }

        _frame._temp_colorBuffer = null;
        _frame._temp_waterBuffer = null;
        _frame._temp_depthBuffer = null;

        _frame._isRoate = false;
    }

    /// <summary>
    /// Writes the same _IsDepthSupported global that IVCubemapImageController's texture constructor
    /// sets, so whichever runs last decides it.
    /// </summary>
    public void SetDepthTextureSupportedUniformValue(DepthFormatSupportState state = DepthFormatSupportState.Supported)
    {
        if (state == DepthFormatSupportState.NotSupported)
        {
            Shader.SetGlobalFloat("_IsDepthSupported", 0.0f);
        }
        else
        {
            Shader.SetGlobalFloat("_IsDepthSupported", 1.0f);
        }
    }
}
