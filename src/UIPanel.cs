/*
 * Panels wrap a UI object that is found under, or loaded into, the manager's PanelRoot, and they
 * act as mediators. Add creates the object if needed and then calls OnAdd. Show and Hide toggle
 * the object and the Animator's show/hide flag, then call OnShow or OnHide, so Add must have
 * finished before Show. Subclasses override the empty On* hooks and Update.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Base;

//一个比较简易易用的界面状态机机制
public class UIPanel : Mediator
{
    public string AssetName = string.Empty;
    public bool IsShowing = false;

    protected Transform PanelObj;
    protected Animator AnimatorScript;
    
    /// <summary>
    /// Continuation stored by Create. It runs once PanelObj exists, either at once or from OnCreate
    /// after an async load.
    /// </summary>
    protected Action _onCompleted;

    public UIPanel(int id, string assetName) : base(id)
    {
        AssetName = assetName;
    }

    public override List<int> ObserveDataIDs()
    {
        return base.ObserveDataIDs();
    }

    public void Add()
    {
        if(null != PanelObj)
        {
            OnAdd();
        }
        else
        {
            Create(delegate ()
            {
                OnAdd();
            });
        }
    }

    public void Remove()
    {
        if (null != PanelObj)
        {
            OnRemove();
            GameObject.DestroyImmediate(PanelObj.gameObject);
        }
    }

    public void Show()
    {
        if (null != PanelObj)
        {
            // The object is activated before the Animator flag is set, since an inactive object's
            // Animator does not play.
            if(!PanelObj.gameObject.activeSelf)
            {
                PanelObj.gameObject.SetActive(true);
            }

            if (null != AnimatorScript)
            {
                AnimatorScript.SetBool(Game.UIPanelMgr.AnimatorParam_ShowHide, true);
            }

            IsShowing = true;
            OnShow();
        }
        else
        {
            Debug.LogError("Error !  Panel has not Init " + AssetName);
        }
    }

    public void Hide()
    {
        if (null != PanelObj)
        {
            // With an Animator, hiding is left to the animation driven by the flag and the object
            // stays active. Only panels without one are deactivated here.
            if (null != AnimatorScript)
            {
                AnimatorScript.SetBool(Game.UIPanelMgr.AnimatorParam_ShowHide, false);
            }
            else if (PanelObj.gameObject.activeSelf)
            {
                PanelObj.gameObject.SetActive(false);
            }
            
            IsShowing = false;
            OnHide();
        }
        else
        {
            Debug.LogError("Error !  Panel has not Init " + AssetName);
        }
    }

    virtual public void Update()
    {

    }

    virtual protected void OnAdd()
    {
    }

    virtual protected void OnRemove()
    {

    }

    virtual protected void OnShow()
    {

    }

    virtual protected void OnHide()
    {

    }

    virtual protected void Create(Action onCompleted)
    {
        _onCompleted = onCompleted;

        if (null != PanelObj)
        {
            if (null != _onCompleted)
            {
                _onCompleted();
            }
        }
        else
        {
            // A panel already placed under PanelRoot with the asset's name is reused. Otherwise
            // the prefab at AssetPrefix plus AssetName, such as UI/Shop, is loaded asynchronously
            // with this as state, and the callback hands the loaded object to OnCreate.
            PanelObj = Game.UIPanelMgr.PanelRoot.Find(AssetName);
            if (null != PanelObj)
            {
                AnimatorScript = PanelObj.GetComponent<Animator>();
                if (null != _onCompleted)
                {
                    _onCompleted();
                }
            }
            else
            {
                Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Default, Game.UIPanelMgr.AssetPrefix + AssetName, (LoadObjectResult lor) => {
                    UIPanel obj = lor.AsyncState as UIPanel;
                    obj.OnCreate(lor.Obj);
                }, this);
            }
        }
    }

    public void OnCreate(UnityEngine.Object obj)
    {
        PanelObj = (GameObject.Instantiate(obj) as GameObject).transform;
        // Strips the seven-character (Clone) suffix that Instantiate appends, so the name matches
        // AssetName and a later Find under PanelRoot locates it.
        PanelObj.name = PanelObj.name.Substring(0, PanelObj.name.Length - 7);
        PanelObj.SetParent(Game.UIPanelMgr.PanelRoot);
        PanelObj.localPosition = Vector3.zero;
        PanelObj.localRotation = Quaternion.identity;
        PanelObj.localScale = Vector3.one;

        AnimatorScript = PanelObj.GetComponent<Animator>();

        if (null != _onCompleted)
        {
            _onCompleted();
        }
    }
}
