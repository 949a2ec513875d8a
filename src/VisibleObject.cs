/*
 * Loads a level prefab from an asset bundle under this object on demand and restores the baked
 * lightmap data its renderers had when recorded. Refresh records each renderer under the first
 * child into RendererInfos, with its path relative to this object, its lightmap index and its
 * scale-offset. Create loads DataName asynchronously, instantiates it as a child and reapplies
 * matching entries by path. Destroy removes the child. Every method treats child 0 as the loaded
 * piece, so other children would be mistaken for it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Base;

/// <summary>
/// One renderer's lightmap binding, keyed by the slash-separated path from the VisibleObject down
/// to that renderer.
/// </summary>
[System.Serializable]
public class RendererInfo
{
    public int LightmapIndex = 0;
    public string Name = string.Empty;
    public Vector4 LightmapScaleOffset = Vector4.zero;
}

public class VisibleObject : MonoBehaviour
{
    [SerializeField]
    public string DataName = "Level/Prefab";

    [SerializeField]
    public List<RendererInfo> RendererInfos = new List<RendererInfo>();

    private Transform _transform;

    private bool _created = false;
    /// <summary>
    /// The flag follows the hierarchy. It turns true when child 0's name ends DataName, e.g.
    /// DataName Level/Prefab with a child named Prefab. It turns false whenever there are no
    /// children.
    /// </summary>
    public bool Created
    {
        get
        {
            if (_transform == null)
            {
                _transform = transform;
            }
            if (!_created && _transform.childCount > 0 && DataName.EndsWith(_transform.GetChild(0).name))
            {
                _created = true;
            }
            if (_created && _transform.childCount == 0)
            {
                _created = false;
            }
            return _created;
        }
    }

    /// <summary>
    /// With an existing child, the callback runs at once with child 0. Otherwise it runs later, and
    /// only if the bundle load returns an object, so a failed load never calls it.
    /// </summary>
    public void Create(Action<GameObject> onCompleted)
    {
        if (_transform == null)
        {
            _transform = transform;
        }
        if (_transform.childCount > 0)
        {
            if (null != onCompleted)
            {
                onCompleted(_transform.GetChild(0).gameObject);
            }
            return;
        }
        Core.AssetMgr.LoadBundleAsync(AssetPriorityLevel.Normal, DataName, (lor) => 
        {
            if (_transform.childCount > 0)
            {
                // A load that an earlier call started has placed the piece already.
                Create(onCompleted);
            }
            else if (lor.Obj != null)
            {
                GameObject obj = Instantiate(lor.Obj) as GameObject;
                // Removes the (Clone) suffix that Instantiate adds, so the child's name matches
                // the tail of DataName and the Created check succeeds.
                obj.name = obj.name.Substring(0, obj.name.LastIndexOf("(Clone)"));
                obj.transform.parent = _transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;

                Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < renderers.Length; ++i)
                {
                    // Paths are relative to _transform and so include the instantiated root's
                    // name, e.g. Prefab/Mesh/Wall, the same form Refresh stored.
                    string renderObjName = GetGameObjectFullName(renderers[i].gameObject, _transform);
                    RendererInfo matchedInfo = null;
                    for (int j = 0; j < RendererInfos.Count; ++j)
                    {
                        if (RendererInfos[j].Name == renderObjName)
                        {
                            matchedInfo = RendererInfos[j];
                            break;
                        }
                    }
                    // Renderers with no recorded path keep the lightmap settings they came with
                    // from the prefab.
                    if (matchedInfo != null)
                    {
                        renderers[i].lightmapIndex = matchedInfo.LightmapIndex;
                        renderers[i].lightmapScaleOffset = matchedInfo.LightmapScaleOffset;
                    }
                }

                _created = true;
                if (null != onCompleted)
                {
                    onCompleted(obj);
                }
            }
        }, null);
    }

    /// <summary>
    /// DestroyImmediate removes child 0 at once, so childCount already reflects the removal when
    /// this returns.
    /// </summary>
    public void Destroy()
    {
        if (_transform == null)
        {
            _transform = transform;
        }
        if (_transform.childCount > 0)
        {
            DestroyImmediate(_transform.GetChild(0).gameObject);
        }
        _created = false;
    }

    public void Refresh()
    {
        if (_transform == null)
        {
            _transform = transform;
        }
        if (_transform.childCount > 0)
        {
            // Rebuilds the list from scratch. When there is no child, the existing entries are
            // left unchanged.
            RendererInfos.Clear();

            GameObject obj = _transform.GetChild(0).gameObject;
            Renderer[] rs = obj.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rs.Length; ++i)
            {
                RendererInfo ri = new RendererInfo();
                ri.Name = GetGameObjectFullName(rs[i].gameObject, _transform);
                ri.LightmapIndex = rs[i].lightmapIndex;
                ri.LightmapScaleOffset = rs[i].lightmapScaleOffset;
                RendererInfos.Add(ri);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        _created = false;
        _transform = transform;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Walks up to the scene root, giving e.g. Root/Level/Wall. Each step prepends a slash, and the
    /// leading one is stripped once at the end.
    /// </summary>
    public string GetGameObjectFullName(GameObject obj)
    {
        string fullName = "/" + obj.name;
        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;
            fullName = "/" + obj.name + fullName;
        }
        fullName = fullName.Substring(1);
        return fullName;
    }

    /// <summary>
    /// Stops when the parent equals root, so root's own name is excluded. obj must sit below root;
    /// otherwise the walk reaches a null parent and throws.
    /// </summary>
    public string GetGameObjectFullName(GameObject obj, Transform root)
    {
        string fullName = "/" + obj.name;
        while (obj.transform.parent != root)
        {
            obj = obj.transform.parent.gameObject;
            fullName = "/" + obj.name + fullName;
        }
        fullName = fullName.Substring(1);
        return fullName;
    }
}
