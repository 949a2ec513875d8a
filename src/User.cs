/*
 * Plain data holders for saved player state. CarArchive and LocalArchive are marked serializable
 * for persistence and CarArchiveObject is not. LocalArchive's initializers supply default
 * settings.
 */
using System.Collections.Generic;

[System.Serializable]
public class CarArchive
{
    public int ValidFromTime;
    public int ValidDuration;
    public int AssetID;
    public int CountIndex;
    public int TopSpeedIndex;
    public int PaintColorIndex;
    public float PaintColor_r;
    public float PaintColor_g;
    public float PaintColor_b;
    /// <summary>
    /// Starts as an empty list rather than null, so a fresh archive can be appended to directly.
    /// </summary>
    public List<int> PaintColorHads = new List<int>();
}

public class CarArchiveObject
{
    public string AssetName = string.Empty;
    public int AssetID;
    public int CountIndex;
    public int TopSpeedIndex;
    public int PaintColorIndex;
    public float PaintColor_r;
    public float PaintColor_g;
    public float PaintColor_b;
    public int UID;
}

[System.Serializable]
public class LocalArchive
{
    /// <summary>
    /// Default language is English.
    /// </summary>
    public LocalizationCfg.Key Language = LocalizationCfg.Key.English;

    public bool AudioTotalMute;
    public bool AudioSFXMute;
    public bool AudioMusicMute;

    /// <summary>
    /// Defaults: unmuted audio at volume 1, graphics quality 3 with automatic graphics on, and
    /// steer sensitivity 1.
    /// </summary>
    public float AudioTotalVolume = 1;
    public float AudioSFXVolume = 1;
    public float AudioMusicVolume = 1;

    public int GraphicsQuality = 3;

    public bool GraphicsAuto = true;

    public int ControlType;
    public float ControlSteerSensitivity = 1;
    public int ViewIndex;
}
