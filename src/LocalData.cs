/*
 * Holds device-local options (audio, graphics, control, language and view) in a LocalArchive. Each
 * Refresh method writes the archive, records which option changed in NotifyOptionsSubType, calls
 * Notify and then saves under the "local" key, so listeners see the new values before the save.
 * RefreshGraphics also applies the screen resolution and Unity quality settings.
 */
using UnityEngine;
using Base;

public class LocalData : Data
{
    public static int ID = 702317388;

    public enum OptionsSubType
    {
        AudioTotal,
        AudioSFX,
        AudioMusic,
        Graphics,
        Control,
        Language
    }
    /// <summary>
    /// Fixed target resolutions per graphics quality level, stored in landscape order.
    /// RefreshResolution swaps width and height for portrait orientations.
    /// </summary>
    public static class Resolution
    {
        public static class Quality0
        {
            public static int Width_16x9 = 1024;
            public static int Height_16x9 = 576;
            public static int Width_4x3 = 1024;
            public static int Height_4x3 = 768;
        }
        public static class Quality1
        {
            public static int Width_16x9 = 1280;
            public static int Height_16x9 = 720;
            public static int Width_4x3 = 1280;
            public static int Height_4x3 = 1024;
        }
        public static class QualityDefault
        {
            /// <summary>
            /// Ratio selects which size table RefreshResolution uses, and Width and Height cap
            /// every chosen size.
            /// </summary>
            public static float Ratio = 1.778f;
            public static int Width = 1920;
            public static int Height = 1080;
        }
    }

    public LocalArchive Archive;

    /// <summary>
    /// Set before each Notify so listeners can tell which option group changed.
    /// </summary>
    public OptionsSubType NotifyOptionsSubType;

    public float SensitivityMin = 0.3f;
    public float SensitivityMax = 1.3f;

    public string SaveKey = "local";

    public LocalData() : base(ID)
    {
    }

    /// <summary>
    /// Also sets the static LocalizationCfg.CurrentLanguage, which both LocalizationCfg and
    /// NicknameCfg read to pick their text column.
    /// </summary>
    public void RefreshLanguage(LocalizationCfg.Key language)
    {
        Archive.Language = language;
        LocalizationCfg.CurrentLanguage = language;
        NotifyOptionsSubType = OptionsSubType.Language;
        Notify();
        App.SaveArchive<LocalArchive>(SaveKey, Archive);
    }

    /// <summary>
    /// The settings are saved before the resolution and quality are applied.
    /// </summary>
    public void RefreshGraphics(int quality, bool auto)
    {
        Archive.GraphicsQuality = quality;
        Archive.GraphicsAuto = auto;
        NotifyOptionsSubType = OptionsSubType.Graphics;
        Notify();
        App.SaveArchive<LocalArchive>(SaveKey, Archive);

        RefreshResolution(quality);
        RefreshQuality(quality);
    }

    public void RefreshAudioTotal(bool mute, float volume)
    {   
        Archive.AudioTotalMute = mute;
        Archive.AudioTotalVolume = volume;
        NotifyOptionsSubType = OptionsSubType.AudioTotal;
        Notify();
        App.SaveArchive<LocalArchive>(SaveKey, Archive);
    }

    public void RefreshAudioSFX(bool mute, float volume)
    {   
        Archive.AudioSFXMute = mute;
        Archive.AudioSFXVolume = volume;
        NotifyOptionsSubType = OptionsSubType.AudioSFX;
        Notify();
        App.SaveArchive<LocalArchive>(SaveKey, Archive);
    }

    public void RefreshAudioMusic(bool mute, float volume)
    {   
        Archive.AudioMusicMute = mute;
        Archive.AudioMusicVolume = volume;
        NotifyOptionsSubType = OptionsSubType.AudioMusic;
        Notify();
        App.SaveArchive<LocalArchive>(SaveKey, Archive);
    }

    public void RefreshControl(int index, float sensitivity)
    {
        Archive.ControlType = index;
        Archive.ControlSteerSensitivity = sensitivity;
        NotifyOptionsSubType = OptionsSubType.Control;
        Notify();
        App.SaveArchive<LocalArchive>(SaveKey, Archive);
    }

    /// <summary>
    /// Does not set NotifyOptionsSubType, so listeners see whatever the last other refresh
    /// recorded.
    /// </summary>
    public void RefreshView(int index)
    {   
        Archive.ViewIndex = index;
        Notify();
        App.SaveArchive<LocalArchive>(SaveKey, Archive);
    }

    void RefreshResolution(int quality)
    {
        int width = 0;
        int height = 0;

        // A ratio within 0.1 of 1.333 selects the 4:3 sizes. With Ratio at 1.778 the gap is 0.445,
        // so the 16:9 branch runs.
        if (Mathf.Abs(Resolution.QualityDefault.Ratio - 1.333f) < 0.1f)
        {
            if (quality == 0)
            {
                // Portrait swaps the stored pair, so quality 0 in portrait gives 768 x 1024 here.
                if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                {
                    width = Resolution.Quality0.Height_4x3;
                    height = Resolution.Quality0.Width_4x3;
                }
                else
                {
                    width = Resolution.Quality0.Width_4x3;
                    height = Resolution.Quality0.Height_4x3;
                }
            }
            else if (quality == 1)
            {
                if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                {
                    width = Resolution.Quality1.Height_4x3;
                    height = Resolution.Quality1.Width_4x3;
                }
                else
                {
                    width = Resolution.Quality1.Width_4x3;
                    height = Resolution.Quality1.Height_4x3;
                }
            }
            else if (quality >= 2)
            {
                width = Resolution.QualityDefault.Width;
                height = Resolution.QualityDefault.Height;
            }
        }
        else
        {
            if (quality == 0)
            {
                if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                {
                    width = Resolution.Quality0.Height_16x9;
                    height = Resolution.Quality0.Width_16x9;
                }
                else
                {
                    width = Resolution.Quality0.Width_16x9;
                    height = Resolution.Quality0.Height_16x9;
                }
            }
            else if (quality == 1)
            {
                if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                {
                    width = Resolution.Quality1.Height_16x9;
                    height = Resolution.Quality1.Width_16x9;
                }
                else
                {
                    width = Resolution.Quality1.Width_16x9;
                    height = Resolution.Quality1.Height_16x9;
                }
            }
            else if (quality >= 2)
            {
                // Quality 2 and above uses the default size without any portrait swap.
                width = Resolution.QualityDefault.Width;
                height = Resolution.QualityDefault.Height;
            }
        }

        // Clamp to the default size. In 16:9 portrait at quality 1 the swap gives 720 x 1280, and
        // the height is cut to 1080, giving 720 x 1080. SetResolution always requests full screen.
        if (width > Resolution.QualityDefault.Width)
        {
            width = Resolution.QualityDefault.Width;
        }
        if (height > Resolution.QualityDefault.Height)
        {
            height = Resolution.QualityDefault.Height;
        }
        Screen.SetResolution(width, height, true);
    }

    /// <summary>
    /// Maps the option level to a Unity quality level index and a LOD bias. Level 0 gives quality 2
    /// with bias 0.7, levels 1 and 2 give quality 3 with bias 1, and level 3 gives quality 3 with
    /// bias 5. Any other value leaves the settings unchanged.
    /// </summary>
    void RefreshQuality(int quality)
    {
        switch (quality)
        {
            case 0:
                QualitySettings.SetQualityLevel(2);
                QualitySettings.lodBias = 0.7f;
                break;
            case 1:
                QualitySettings.SetQualityLevel(3);
                QualitySettings.lodBias = 1f;
                break;
            case 2:
                QualitySettings.SetQualityLevel(3);
                QualitySettings.lodBias = 1f;
                break;
            case 3:
                QualitySettings.SetQualityLevel(3);
                QualitySettings.lodBias = 5f;
                break;
        }

        // Asks Unity to update the environment lighting after the quality change.
        DynamicGI.UpdateEnvironment();
    }
}
