using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
#if RTP_MODE
using Digi;
#endif
using System.Collections.Generic;

public class IVGameManager : SingletonMonoBehaviour<IVGameManager>
{
    int _targetFrameRate;

    public float _sleepTime = 60 * 60;

    public void Init()
    {
        _targetFrameRate = Application.targetFrameRate;
    }

    void Start()
    {
        Init();
        StartCoroutine(GameTimer());
    }

    IEnumerator GameTimer()
    {
        Application.targetFrameRate = _targetFrameRate;
        float time = 0;
        while(time< _sleepTime)
        {
            time += Time.deltaTime;

            if (Input.anyKey ||
                Input.GetAxis("Mouse X") != 0 ||
                Input.GetAxis("Mouse Y") != 0 )
            {
                time = 0;
            }

            yield return null;
        }

        Application.targetFrameRate = 10;
        IVUtil.ShowSleepPopup(() => {
            StartCoroutine(GameTimer());
        });
    }
}
