// Stand-in for the maker's UIMultiSprite (an NGUI sprite with several images): keeps the sprite
// names and shows the chosen one by name; draws nothing.
public class UIMultiSprite : UISprite
{
    public string[] Sprites;

    /// <summary>Shows the sprite at the index; an index outside the list changes nothing.</summary>
    public void SetSpriteIndex(int index)
    {
        if (Sprites != null && index >= 0 && index < Sprites.Length)
        {
            spriteName = Sprites[index];
        }
    }
}
