/*
 * Serializable pair that ties a Color to a ReplacerType.
 */
using UnityEngine;

[System.Serializable]
public class CharacterSkin {

    public ReplacerType Type;
    public Color Color;
}
