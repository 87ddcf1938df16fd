/*
 * One recoloring rule: pixels within Tolerance of TargetColor become ReplacementColor, which only
 * SetupReplacementColor sets.
 */
using UnityEngine;

[System.Serializable]
public class TypedColor
{
    public Color TargetColor;
    public ReplacerType ReplacerType;
    public Color ReplacementColor { get; private set; }
    public float Tolerance;
    public void SetupReplacementColor(Color color) => ReplacementColor = color;
}
