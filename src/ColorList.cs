/*
 * Inspector-filled table of named colors; GetColor returns the first entry whose Name matches
 * exactly, or white when none does.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorList : MonoBehaviour {
    public string Name;
    [System.Serializable]
    public class Info
    {
        public string Name;
        public Color ColorValue;
    }

    public List<Info> Colors;

    public Color GetColor(string name)
    {
        Color value = Color.white;

        for(int i = 0; i < Colors.Count; i++)
        {
            if(Colors[i].Name == name)
            {
                value = Colors[i].ColorValue;
                break;
            }
        }

        return value;
    }
}
