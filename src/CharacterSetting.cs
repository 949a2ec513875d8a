using UnityEngine;
using System;

[Serializable]
public class CharacterSetting
{
    // One controller slot per type; NPC shares the Musou slot, MAX only sizes the array and means
    // no controller.
    public enum CharacterControlType
    {
        Main,       //玩家自己
        Player,     //其他玩家
        Musou,      //交通车辆
        NPC = Musou,
        MAX
    }

    [Serializable]
    public class CAttribute
    {
        public float TopSpeed;
        public int Count;
    }

    public string AssetName;
    public Color PaintColor = Color.white;
    public CAttribute Attribute = new CAttribute();
    public CharacterControlType ControlType;

    public void Clone(CharacterSetting setting)
    {
        AssetName = setting.AssetName;
        PaintColor = setting.PaintColor;
        Attribute.TopSpeed = setting.Attribute.TopSpeed;
        Attribute.Count = setting.Attribute.Count;
        ControlType = setting.ControlType;
    }
}
