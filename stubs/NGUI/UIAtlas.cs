// Stand-in for NGUI's UIAtlas: keeps its sprites' data, its material and pixel size; draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public Material spriteMaterial;
    public float pixelSize = 1f;

    /// <summary>The texture of the atlas' material.</summary>
    public Texture texture
    {
        get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; }
    }

    /// <summary>The sprite of the name, or null.</summary>
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sprite in spriteList)
        {
            if (sprite != null && sprite.name == name) return sprite;
        }
        return null;
    }
}
