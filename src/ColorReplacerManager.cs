/*
 * Recolors the replacer's materials from a skin list: each target color takes the color of the
 * first skin whose Type matches its ReplacerType, and ChangeColors then applies them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorReplacerManager : MonoBehaviour
{
    [SerializeField]
    private MaterialColorReplacer colorReplacer;

    [SerializeField]
    private bool setPlayerSkinOnStart;

    private List<CharacterSkin> skins = new List<CharacterSkin>();

    /// <summary>
    /// This runs on every enable, not only the first one, despite the field's name.
    /// </summary>
    private void OnEnable() {
        if (setPlayerSkinOnStart)
            SetSkin(Player.Skins);
    }

    public void SetSkin(List<CharacterSkin> _skins) {
        skins = _skins;
        ReplaceColors();
    }

    public void ReplaceColors() {
        foreach (TypedColor replacer in colorReplacer.TargetColors) {
            CharacterSkin skin = skins.Find(x => x.Type == replacer.ReplacerType);

            if (skin != null)
                replacer.SetupReplacementColor(skin.Color);
        }

        colorReplacer.ChangeColors();
    }

}
