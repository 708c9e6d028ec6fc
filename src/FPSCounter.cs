/*
 * Draws a smoothed frames-per-second readout with IMGUI, averaging unscaled frame time so that
 * Time.timeScale does not affect it.
 */
using VELSALIO;
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public bool SetTargetFrameRate = true;

    float deltaTime;

    void Update()
    {
        // Each frame moves the average 10% toward the latest frame time; from 0.016, a 0.033 frame
        // brings it to 0.0177.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(w * 0.5f, 30, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 80;

        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float msec = deltaTime;
        float fps = 1.0f / msec;
        string text = Mathf.RoundToInt(fps).ToString() + " fps";
        GUI.Label(rect, text, style);
    }
}
