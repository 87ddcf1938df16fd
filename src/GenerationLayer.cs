/*
 * Settings for one noise layer that ApplyLayers combines. SetOffset sets the sampling offset to
 * zero, or to random whole values from 0 to 99998 on each axis.
 */
using UnityEngine;

[System.Serializable]
public class GenerationLayer
{
    public float NoiseScale;
    public float Attenuation;
    public Vector2 Clamp;
    [Range(0, 10)]
    public float Impact;

    private Vector2 offset = Vector2.zero;
    public Vector2 Offset { get => offset;}

    public void SetOffset(bool isFixed)
    {
        if (isFixed)
        {
            offset = Vector2.zero;
        }
        else
        {
            offset = new Vector2(Global.RND.Next(0, 99999), Global.RND.Next(0, 99999));
        }
    }
}
