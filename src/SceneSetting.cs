/*
 * Snapshots the global RenderSettings values for ambient light, fog, flares, halo, reflections and
 * skybox into a serializable RenderSettingsSave, and writes them back on demand.
 * SaveRenderSettings, which Refresh also reaches, copies from RenderSettings. LoadRenderSettings
 * copies the same fields the other way and then updates environment lighting. RSSave is a
 * serialized field, so a snapshot can be stored with the component and restored later. An optional
 * DontDestroyOnLoad flag keeps the component across scene loads.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// A plain mirror of RenderSettings with one same-named field per property, so Unity can serialize
/// a snapshot inside SceneSetting.
/// </summary>
[System.Serializable]
public class RenderSettingsSave
{
    public Color ambientEquatorColor;
    public Color ambientGroundColor;
    public float ambientIntensity;
    public Color ambientLight;
    public AmbientMode ambientMode;
    public SphericalHarmonicsL2 ambientProbe;
    public Color ambientSkyColor;
    public Cubemap customReflection;
    public DefaultReflectionMode defaultReflectionMode;
    public int defaultReflectionResolution;
    public float flareFadeSpeed;
    public float flareStrength;
    public bool fog;
    public Color fogColor;
    public float fogDensity;
    public float fogEndDistance;
    public FogMode fogMode;
    public float fogStartDistance;
    public float haloStrength;
    public int reflectionBounces;
    public float reflectionIntensity;
    public Material skybox;
}

public class SceneSetting : MonoBehaviour
{
    /// <summary>
    /// Read only in Awake, so changing it afterwards has no effect.
    /// </summary>
    public bool IfDontDestroyOnLoad;

    public RenderSettingsSave RSSave = new RenderSettingsSave();

    public Light Sun;

    public Transform RealtimeLightRoot;

    void Awake()
    {
        if(IfDontDestroyOnLoad)
        {
            // Unity keeps the whole GameObject that owns this component across scene loads. This
            // only works when that GameObject is a root object.
            DontDestroyOnLoad(this);
        }
    }

    public void Refresh()
    {
        SaveRenderSettings();
    }

    /// <summary>
    /// Copies the values of the current global settings. customReflection and skybox are asset
    /// references, so the snapshot points at the same Cubemap and Material objects.
    /// </summary>
    public void SaveRenderSettings()
    {
        RSSave.ambientEquatorColor = RenderSettings.ambientEquatorColor;
        RSSave.ambientGroundColor = RenderSettings.ambientGroundColor;
        RSSave.ambientIntensity = RenderSettings.ambientIntensity;
        RSSave.ambientLight = RenderSettings.ambientLight;
        RSSave.ambientMode = RenderSettings.ambientMode;
        RSSave.ambientProbe = RenderSettings.ambientProbe;
        RSSave.ambientSkyColor = RenderSettings.ambientSkyColor;
        RSSave.customReflection = RenderSettings.customReflection;
        RSSave.defaultReflectionMode = RenderSettings.defaultReflectionMode;
        RSSave.defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
        RSSave.flareFadeSpeed = RenderSettings.flareFadeSpeed;
        RSSave.flareStrength = RenderSettings.flareStrength;
        RSSave.fog = RenderSettings.fog;
        RSSave.fogColor = RenderSettings.fogColor;
        RSSave.fogDensity = RenderSettings.fogDensity;
        RSSave.fogEndDistance = RenderSettings.fogEndDistance;
        RSSave.fogMode = RenderSettings.fogMode;
        RSSave.fogStartDistance = RenderSettings.fogStartDistance;
        RSSave.haloStrength = RenderSettings.haloStrength;
        RSSave.reflectionBounces = RenderSettings.reflectionBounces;
        RSSave.reflectionIntensity = RenderSettings.reflectionIntensity;
        RSSave.skybox = RenderSettings.skybox;
    }

    /// <summary>
    /// If no snapshot was saved first, this applies the field defaults of RenderSettingsSave, such
    /// as black colors, zero intensities and a null skybox. All fields are assigned before
    /// DynamicGI.UpdateEnvironment, so the environment update sees the restored skybox and ambient
    /// values.
    /// </summary>
    public void LoadRenderSettings()
    {
        RenderSettings.ambientEquatorColor = RSSave.ambientEquatorColor;
        RenderSettings.ambientGroundColor = RSSave.ambientGroundColor;
        RenderSettings.ambientIntensity = RSSave.ambientIntensity;
        RenderSettings.ambientLight = RSSave.ambientLight;
        RenderSettings.ambientMode = RSSave.ambientMode;
        RenderSettings.ambientProbe = RSSave.ambientProbe;
        RenderSettings.ambientSkyColor = RSSave.ambientSkyColor;
        RenderSettings.customReflection = RSSave.customReflection;
        RenderSettings.defaultReflectionMode = RSSave.defaultReflectionMode;
        RenderSettings.defaultReflectionResolution = RSSave.defaultReflectionResolution;
        RenderSettings.flareFadeSpeed = RSSave.flareFadeSpeed;
        RenderSettings.flareStrength = RSSave.flareStrength;
        RenderSettings.fog = RSSave.fog;
        RenderSettings.fogColor = RSSave.fogColor;
        RenderSettings.fogDensity = RSSave.fogDensity;
        RenderSettings.fogEndDistance = RSSave.fogEndDistance;
        RenderSettings.fogMode = RSSave.fogMode;
        RenderSettings.fogStartDistance = RSSave.fogStartDistance;
        RenderSettings.haloStrength = RSSave.haloStrength;
        RenderSettings.reflectionBounces = RSSave.reflectionBounces;
        RenderSettings.reflectionIntensity = RSSave.reflectionIntensity;
        RenderSettings.skybox = RSSave.skybox;

        DynamicGI.UpdateEnvironment();
    }
}
