/*
 * Named set of sprites; GetSprite returns the first sprite whose asset name equals the given
 * string, or null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteList : MonoBehaviour {
    public string Name;

    public List<Sprite> Sprites;

    public Sprite GetSprite(string name)
    {
        Sprite value = null;

        for (int i = 0; i < Sprites.Count; i++)
        {
            if (Sprites[i].name == name)
            {
                value = Sprites[i];
                break;
            }
        }

        return value;
    }
}
