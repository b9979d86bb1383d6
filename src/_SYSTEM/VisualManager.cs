/*
 * Loads every Texture under the "_GRAPHIC/" Resources path and sets each to the given filter mode
 * with anisotropic level 16.
 */
using UnityEngine;

public class VisualManager : MonoBehaviour
{
    public void Apply_FilteringMode(FilterMode _filterMode)
    {
        Texture[] textures = Resources.LoadAll<Texture>("_GRAPHIC/");

        foreach (Texture t in textures)
        {
            t.anisoLevel = 16;
            t.filterMode = _filterMode;
        }
    }
}
