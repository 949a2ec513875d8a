/*
 * Shows loading progress from ProgressData as a fill amount and whole-percent text. It overrides
 * panel creation so that an instance already in the scene is reused before any asset is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Base;

public class UILoadingPanel : UIPanel
{
    public static int ID = 652267755;

    public float Progress;
    //load control
    private Image _imProgress;
    private Text _txProgress;
    private ProgressData progressData;

    public UILoadingPanel() : base(ID, "UILoadingPanel")
    {

    }

    public override List<int> ObserveDataIDs()
    {
        List<int> observeDataIDList = new List<int>();
        observeDataIDList.Add(ProgressData.ID);

        return observeDataIDList;
    }

    public override void OnNotified(int dataID)
    {
        if (!IsShowing)
        {
            return;
        }

        // For example, ProgressValue 0.42 fills the circle to 0.42 and shows "42".
        if (dataID == ProgressData.ID)
        {
            _imProgress.fillAmount = progressData.ProgressValue;
            _txProgress.text = (progressData.ProgressValue * 100).ToString("f0");
        }
    }





    protected override void OnAdd()
    {
        _imProgress = PanelObj.Find("LoadingCircle/IM_Progress").GetComponent<Image>();
        _txProgress = PanelObj.Find("LoadingCircle/TX_Progress").GetComponent<Text>();
    }

    protected override void OnShow()
    {
        if (progressData == null)
            progressData = (ProgressData)Framework.Model.GetData(ProgressData.ID);
    }


    /// <summary>
    /// Reuses PanelObj if it is set; otherwise looks for a child named AssetName under the parent
    /// of the panel root. In both of those cases it caches the Animator and invokes the callback at
    /// once. Failing both, it loads the prefab asynchronously at top priority and hands it to
    /// OnCreate, and this method does not invoke the callback in that path; it stays stored in
    /// _onCompleted.
    /// </summary>
    protected override void Create(Action onCompleted)
    {
        _onCompleted = onCompleted;
        if (PanelObj != null)
        {
            AnimatorScript = PanelObj.GetComponent<Animator>();

            if (_onCompleted != null)
            {
                _onCompleted();
            }
        }          
        else
        {
            PanelObj = Game.UIPanelMgr.PanelRoot.parent.Find(AssetName);        
            if (PanelObj != null)
            {              
                AnimatorScript = PanelObj.GetComponent<Animator>();
                if (_onCompleted != null)
                {
                    _onCompleted();
                }
            }              
            else
            { 
                Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.TOP, Game.UIPanelMgr.AssetPrefix + AssetName, lor =>
                {
                    UIPanel panel = lor.AsyncState as UIPanel;
                    panel.OnCreate(lor.Obj);
                },this);
            }              
        }      
    }
}
