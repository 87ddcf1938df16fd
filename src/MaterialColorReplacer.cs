/*
 * Recolors a texture by replacing pixels close to each rule's target color, then puts the result
 * on a set of renderers through a new material. Awake copies sourceTexture once into
 * initialTexture, which stays the untouched base. ChangeColors can instead take the base from
 * targetRenderer's material. ReplaceColorOnTexture rebuilds modifiedTexture from that base and
 * applies it, RestoreOriginalTexture puts sourceTexture back, and OnDestroy releases the last
 * generated texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialColorReplacer : MonoBehaviour
{
    [Header("Настройки")]
    [SerializeField] private Texture2D sourceTexture;
    [SerializeField] private List<TypedColor> targetColors = new List<TypedColor>();
    [SerializeField] private string texturePropertyName = "_MainTex";

    [Header("Компоненты для применения")]
    [SerializeField] private Renderer targetRenderer;
    [SerializeField] private List<Renderer> applyRenderers;

    private Texture2D initialTexture;
    private Texture2D modifiedTexture;

    public List<TypedColor> TargetColors => targetColors;

    public void Awake()
    {
        if (sourceTexture != null)
        {
            initialTexture = CreateTextureCopy(sourceTexture);
        }
    }

    public void ChangeColors()
    {
        // The fallback runs only while initialTexture is unset; the material's texture is used as
        // is, without CreateTextureCopy, and stays null if it is not a Texture2D.
        if (initialTexture == null && targetRenderer != null)
        {
            Debug.Log("Взята текстура из материала, АХТУНГ");
            Material mat = targetRenderer.material;
            if (mat.HasProperty(texturePropertyName))
            {
                initialTexture = mat.GetTexture(texturePropertyName) as Texture2D;
            }
        }
        if (initialTexture != null)
        {
            ReplaceColorOnTexture();
        }
        else
        {
            Debug.LogError("Исходная текстура не найдена!");
        }
    }

    [ContextMenu("Выполнить замену цвета")]
    public void ReplaceColorOnTexture()
    {
        if (initialTexture == null)
        {
            Debug.LogError("Исходная текстура не назначена!");
            return;
        }

        // Starts from a fresh copy each time, so replacement rules act on initialTexture and not
        // on the output of the previous run; the previous output is destroyed.
        if (modifiedTexture != null)
        {
            Destroy(modifiedTexture);
        }
        modifiedTexture = CreateTextureCopy(initialTexture);
        // Rules run in list order on the same texture, so later rules see earlier replacements:
        // red→blue followed by blue→green turns the red pixels green.
        foreach (TypedColor typedColor in targetColors)
        {
            ReplaceColorsInTexture(modifiedTexture, typedColor.TargetColor, typedColor.ReplacementColor, typedColor.Tolerance);
        }

        if (applyRenderers != null && applyRenderers.Count > 0)
        {
            ApplyTextureToRenderers();
        }
    }

    private Texture2D CreateTextureCopy(Texture2D original)
    {
        // GetPixels needs a readable texture; the copy has a mip chain, and Apply rebuilds the mip
        // levels from the pixels set on level 0.
        Texture2D copy = new Texture2D(original.width, original.height, original.format, true);
        Color[] originalPixels = original.GetPixels();
        copy.SetPixels(originalPixels);

        copy.filterMode = FilterMode.Point;
        copy.Apply();
        return copy;
    }

    private void ReplaceColorsInTexture(Texture2D texture, Color searchColor, Color replaceColor, float tolerance)
    {
        Color[] pixels = texture.GetPixels();
        int replacedPixels = 0;

        for (int i = 0; i < pixels.Length; i++)
        {
            if (ColorsAreSimilar(pixels[i], searchColor, tolerance))
            {
                pixels[i] = replaceColor;
                replacedPixels++;
            }
        }

        texture.SetPixels(pixels);
        texture.Apply();

        Debug.Log($"Заменено пикселей: {replacedPixels} из {pixels.Length} ({(replacedPixels * 100f / pixels.Length):F2}%)");
    }

    /// <summary>
    /// Every channel, alpha included, must be within tolerance. With tolerance 0.1, (0.5, 0.5, 0.5,
    /// 1) matches (0.58, 0.45, 0.5, 1) but not (0.5, 0.5, 0.5, 0.85); tolerance 0 needs an exact
    /// match.
    /// </summary>
    private bool ColorsAreSimilar(Color color1, Color color2, float tolerance)
    {
        return Mathf.Abs(color1.r - color2.r) <= tolerance &&
               Mathf.Abs(color1.g - color2.g) <= tolerance &&
               Mathf.Abs(color1.b - color2.b) <= tolerance &&
               Mathf.Abs(color1.a - color2.a) <= tolerance;
    }

    private void ApplyTextureToRenderers()
    {
        if (targetRenderer != null && modifiedTexture != null)
        {
            Debug.Log("Заменен материал");
            // One material, cloned from targetRenderer's, is shared by every renderer in
            // applyRenderers; targetRenderer itself changes only if it is in that list.
            Material newMaterial = new Material(targetRenderer.material);
            newMaterial.mainTexture = modifiedTexture;
            foreach (Renderer renderer in applyRenderers)
            {
                renderer.material = newMaterial;
            }
        }
    }

    [ContextMenu("Восстановить оригинальную текстуру")]
    public void RestoreOriginalTexture()
    {
        // Nothing happens unless both targetRenderer and sourceTexture are set; the property named
        // by texturePropertyName gets the original asset, not initialTexture.
        if (targetRenderer != null && sourceTexture != null)
        {
            Material newMaterial = new Material(targetRenderer.material);
            newMaterial.SetTexture(texturePropertyName, sourceTexture);
            targetRenderer.material = newMaterial;
            foreach (Renderer renderer in applyRenderers)
            {
                renderer.material = newMaterial;
            }

            if (modifiedTexture != null)
            {
                Destroy(modifiedTexture);
                modifiedTexture = null;
            }
            Debug.Log("Оригинальная текстура восстановлена");
        }
    }

    void OnDestroy()
    {
        if (modifiedTexture != null)
        {
            Destroy(modifiedTexture);
        }
    }
}
