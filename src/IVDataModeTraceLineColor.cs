/*
 * Supplies one fixed mid-grey colour with an alpha taken from a five-step table: GetColor uses any
 * index 0–4, and GetDisableColor always uses the last, fully transparent step.
 */
using UnityEngine;

public class IVDataModeTraceLineColor
{
    private float[] rgb = {128f / 255f, 128f / 255f, 128f / 255f};
    private float[] alpha = {1f, 0.8f, 0.6f, 0.2f, 0f};

    public Color GetColor(int alphaIndex)
    {
        var r = this.rgb[0];
        var g = this.rgb[1];
        var b = this.rgb[2];
        var a = this.alpha[alphaIndex];
        return new Color(r, g, b, a);
    }

    public Color GetDisableColor()
    {
        var r = this.rgb[0];
        var g = this.rgb[1];
        var b = this.rgb[2];
        var a = this.alpha[4];
        return new Color(r, g, b, a);
    }
}
