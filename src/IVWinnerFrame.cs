/*
 * Displays one winner's name, score, profile picture and player color in a frame, all set at once
 * by SetPlayerInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IVWinnerFrame : MonoBehaviour
{
    [SerializeField] private Image ProfileImage;
    [SerializeField] private Image ProfileColorCircle;
    [SerializeField] private TMP_Text PlayerNameText;
    [SerializeField] private TMP_Text ScoreText;

    public void SetPlayerInfo(string name, int score, Sprite profileImage, Color playerColor)
    {

        PlayerNameText.text = name;
        ScoreText.text = score.ToString();
        ProfileImage.sprite = profileImage;
        ProfileColorCircle.color = playerColor;
    }
}
