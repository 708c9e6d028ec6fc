/*
 * Shows a hole-finished banner whenever the static delegate is invoked: picks a score name, plays
 * its sound, sets a background sprite and fades the text in, holding it about three seconds before
 * hiding everything. A concede flag fades in a second text alongside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IVHoleInNoticeUI : MonoBehaviour
{
    public delegate void HoleInNoticeDelegate(int score, bool concede = false, bool doublePar =false, bool holeInOne = false);
    /// <summary>
    /// Static, so callers raise it without a reference; each instance adds its handler in Start and
    /// removes it in OnDestroy.
    /// </summary>
    public static HoleInNoticeDelegate _holeInNoticeDelegate;

    public TMP_Text _holeIn_text;
    public TMP_Text _concede_text;

    public Image _backgroundImage;
    public Sprite[] _backgrounds;

    private void Start()
    {
        _holeInNoticeDelegate += HoleInNoticeDelegateSetup;
    }

    private void OnDestroy()
    {
        _holeInNoticeDelegate -= HoleInNoticeDelegateSetup;
    }

    private void HoleInNoticeDelegateSetup(int score, bool concede, bool doublePar,bool holeInOne)
    {
        Debug.Log("score=" + score + ", concede=" + concede + ", doublePar=" + doublePar);
        _holeIn_text.text = GetNotice(score, doublePar, holeInOne);

        StartCoroutine(IVSoundHelper.PlayScoreSound(GetNotice(score, doublePar, holeInOne)));

        ShowScore(score);

        StartCoroutine(TextAnimator(_holeIn_text));
        if (concede)
        {
            StartCoroutine(TextAnimator(_concede_text));
        }
    }

    private string GetNotice(int score,bool doublePar,bool holeInOne)
    {
        // Double par outranks hole in one, which outranks the score. Score is strokes relative to
        // par: -2 gives EAGLE, 2 gives DOUBLE BOGEY; values outside -4 to 5 give BUG PLAY.
        if (doublePar)
        {
            return "DOUBLE PAR";
        }
        else if (holeInOne)
        {
            return "HOLE IN ONE";
        }
        switch (score)
        {
            case -4:
                return "CONDOR";
            case -3:
                return "ALBATROSS";
			case -2:
                return "EAGLE";
            case -1:
                return "BIRDIE";
            case 0:
                return "PAR";
            case 1:
                return "BOGEY";
            case 2:
                return "DOUBLE BOGEY";
			case 3:
                return "TRIPLE BOGEY";
            case 4:
                return "QUADRUPLE BOGEY";
            case 5:
                return "DOUBLE PAR";
            default:
                return "BUG PLAY";
        }
    }

    IEnumerator TextAnimator(TMP_Text tMP_Text)
    {
        float a = 0.0f;
        float deltaTime = 0.0f;

        //fade in
        while (a < 1.0f)
        {
            deltaTime += Time.deltaTime;
            // Alpha rises 0.03125 per frame, so the fade takes 32 frames whatever the frame rate;
            // its elapsed time counts toward the three-second hold.
            a += 0.03125f;
            tMP_Text.color = new Color(1.0f, 1.0f, 1.0f, a);
            yield return null;
        }

        //wait
        while (deltaTime < 3.0f)
        {
            deltaTime += Time.deltaTime;
            yield return null;
        }

        tMP_Text.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        // With a concede notice both coroutines reach here and hide the background.
        HideScore();
    }

    private void ShowScore(int score)
    {
        if (score > 0)
        {
            _backgroundImage.sprite = _backgrounds[3];
        }
        else
        {
            // Par maps to sprite 0, birdie to 1, eagle or better to 2, and any over-par score to
            // 3, so at least four sprites are needed.
            int scoreIndex = Mathf.Abs(score);
            if(scoreIndex > 2)
            {
                scoreIndex = 2;
            }
            _backgroundImage.sprite = _backgrounds[scoreIndex];
        }

        _backgroundImage.gameObject.SetActive(true);
    }

    private void HideScore()
    {
        _backgroundImage.gameObject.SetActive(false);
    }
}
