using UnityEngine;

/// <summary>Sets a RectTransform's anchors or pivot to one of the nine standard points.</summary>
public static class RectTransformTool
{
    public enum AnchorPreset { TopLeft, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter }

    public enum PivotPreset { MiddleLeft, MiddleCenter, MiddleRight, BottomCenter }

    public static void SetAnchorPreset(RectTransform rectTransform, AnchorPreset preset)
    {
        Vector2 point = PresetPoint(preset.ToString());
        rectTransform.anchorMin = point;
        rectTransform.anchorMax = point;
    }

    public static void SetPivotPreset(RectTransform rectTransform, PivotPreset preset)
    {
        rectTransform.pivot = PresetPoint(preset.ToString());
    }

    // "Left"/"Right" give x 0/1 and "Top"/"Bottom" give y 1/0; "Middle" and "Center" are 0.5.
    private static Vector2 PresetPoint(string presetName)
    {
        float x = presetName.EndsWith("Left") ? 0f : presetName.EndsWith("Right") ? 1f : 0.5f;
        float y = presetName.StartsWith("Top") ? 1f : presetName.StartsWith("Bottom") ? 0f : 0.5f;
        return new Vector2(x, y);
    }
}
