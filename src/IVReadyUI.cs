/*
 * Shows the ready marker above the ball when a SetReadyUI event carries 1, placing it once from
 * the ball's viewport position. Any other value, and After_Shot, hide it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Newtonsoft.Json;

public class IVReadyUI : MonoBehaviour
{
    public Camera _camera;
    private RectTransform _canvasRect;
    private Vector2 _viewportPos;
    private RectTransform _rect;

    [SerializeField]
    private GameObject _readyUI;

    [SerializeField]
    private Transform _targetBall;

    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataDelegateEvnet;
        // The root transform's RectTransform is used as the canvas, and its size drives the
        // mapping in SetPosition.
        _canvasRect = gameObject.transform.root.GetComponent<RectTransform>();
        _rect = _readyUI.GetComponent<RectTransform>();
    }

    void OnDestroy() {
        IVGameData._gameDataDelegate -= GameDataDelegateEvnet;
    }

    private void GameDataDelegateEvnet(IVGameData.GameDataEnum key, object value) {
        switch(key) {
            case IVGameData.GameDataEnum.After_Shot:
                _readyUI.SetActive(false);
                break;
            
            case IVGameData.GameDataEnum.SetReadyUI:
                if((int)value == 1) {
                    _readyUI.SetActive(true);
                    SetPosition();
                }
                else {
                    _readyUI.SetActive(false);
                }
                break;
            
            default : break;
        }
    }

    private void BallSetup(GameObject ball = null) {
        if(!ball) {
            _targetBall = GameObject.FindGameObjectWithTag("Ball").transform;
        }
        else {
            _targetBall = ball.transform;
        }
    }

    private void SetPosition() {
        // Looks the ball up by its "Ball" tag when none is assigned; with no tagged ball the
        // marker stays hidden.
        if(!_targetBall) {
            _targetBall = GameObject.FindGameObjectWithTag("Ball")?.transform;
        }
        
        if(_targetBall == null) {
            _readyUI.SetActive(false);
            return;
        }

        Vector3 from = _targetBall.position;
        // On-screen viewport values lie in 0..1; a value at or below 0 or above 1 hides the
        // marker.
        _viewportPos = _camera.WorldToViewportPoint(from);

        //뷰포트에서 벗어나면
        if (_viewportPos.x <= 0 || _viewportPos.x > 1 || 
			_viewportPos.y <= 0 || _viewportPos.y > 1) 
			_readyUI.SetActive(false);
        else
            _readyUI.SetActive(true);

        //캔버스 위치 계산
        Vector2 posUI = new Vector2(
			_viewportPos.x * (_canvasRect.sizeDelta.x) - (_canvasRect.sizeDelta.x * 0.5f), 
			_viewportPos.y * (_canvasRect.sizeDelta.y) - (_canvasRect.sizeDelta.y * 0.5f) + 70.0f
			);

        // The position comes from viewport times canvas size, minus half the size, plus 70 upward:
        // viewport (0.5, 0.5) on a 1920×1080 canvas gives (0, 70). It is set even when the marker
        // is hidden.
        _rect.anchoredPosition = posUI;
    }
}
