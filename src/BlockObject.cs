/*
 * Caches references for one level piece: its transform, the SceneSetting on its parent, an
 * EndPoint child and an optional SceneHide child. Init must run before SetReflectTexture, because
 * that method reads ThisTransform and only Init sets it.
 */
using UnityEngine;

public class BlockObject : MonoBehaviour
{
    public bool IsInit;

    public Transform ThisTransform;

    public SceneSetting ParentSceneSetting;

    public Transform EndPoint;

    public void Init()
    {
        ThisTransform = transform;

        // Throws if the piece has no parent; ParentSceneSetting stays null when the parent has no
        // SceneSetting.
        ParentSceneSetting = ThisTransform.parent.GetComponent<SceneSetting>();

        EndPoint = ThisTransform.Find("EndPoint");

        Transform tmpTf;
        tmpTf = ThisTransform.Find("SceneHide");
        if (tmpTf != null)
        {
            SceneHideObj = tmpTf.gameObject;
        }

        IsInit = true;
    }

    public GameObject SceneHideObj;

    /// <summary>
    /// Does nothing when the piece has no SceneHide child, and calls SetActive only when the
    /// requested state differs from the current one.
    /// </summary>
    public void ToggleSceneHide(bool on)
    {
        if (SceneHideObj != null)
        {
            if (on && !SceneHideObj.activeSelf)
            {
                SceneHideObj.SetActive(true);
            }
            else if (!on && SceneHideObj.activeSelf)
            {
                SceneHideObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Assigns refTex as _ReflectionTex on every material under Scene/Static whose shader name
    /// contains RealtimeReflectionInWaterFlow. Other materials are left untouched, and nothing
    /// happens if the Scene/Static path is missing.
    /// </summary>
    public void SetReflectTexture(Texture refTex)
    {
        Transform sceneStaticTf = ThisTransform.Find("Scene/Static");
        if (sceneStaticTf != null)
        {
            MeshRenderer[] meshes = sceneStaticTf.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < meshes.Length; ++i)
            {
                for (int j = 0; j < meshes[i].materials.Length; ++j)
                {
                    if (meshes[i].materials[j].shader.name.Contains("RealtimeReflectionInWaterFlow"))
                    {
                        meshes[i].materials[j].SetTexture("_ReflectionTex", refTex);
                    }
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {

    }
}
