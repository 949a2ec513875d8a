/*
 * Keeps the registered panels by Id, registers each one as a mediator with Base.Framework.View,
 * and routes show, hide and per-frame updates to them. Init must run first, because panel creation
 * finds objects under PanelRoot and parents new ones to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager
{
    public string AssetPrefix = "UI/";
    public string AnimatorParam_ShowHide = "Show";

    public Transform PanelRoot;

    private Dictionary<int, UIPanel> _panels = new Dictionary<int, UIPanel>();

    /// <summary>
    /// Key snapshot rebuilt on every add and remove. It stays null until the first AddPanel, which
    /// is why HideAllPanel and Update check it.
    /// </summary>
    private List<int> _panelKeys;

    public void Init()
    {
        PanelRoot = GameObject.Find("GUIRoot/Canvas/Panels").transform;
    }

    public void AddPanel(UIPanel panel)
    {
        // A repeated Id is ignored. The panel is registered as a mediator and asked to Add before
        // it is stored.
        if (!_panels.ContainsKey(panel.Id))
        {
            Base.Framework.View.RegisterMediator(panel);
            panel.Add();
            _panels[panel.Id] = panel;

            _panelKeys = new List<int>(_panels.Keys);
        }
    }

    public void RemovePanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            UIPanel panel = _panels[panelID];
            // Remove destroys the panel's object before the panel is unregistered and dropped.
            panel.Remove();
            Base.Framework.View.UnregisterMediator(panelID);
            _panels.Remove(panelID);

            _panelKeys = new List<int>(_panels.Keys);
        }
    }

    public void ShowPanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            _panels[panelID].Show();
        }
    }

    public void HidePanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            _panels[panelID].Hide();
        }
    }

    public UIPanel GetPanel(int panelID)
    {
        if(_panels.ContainsKey(panelID))
        {
            return _panels[panelID];
        }

        return null;
    }

    public void HideAllPanel()
    {
        if (null == _panelKeys)
        {
            return;
        }

        for (int i = 0; i < _panelKeys.Count; i++)
        {
            if(_panels[_panelKeys[i]].IsShowing)
            {
                _panels[_panelKeys[i]].Hide();
            }
        }
    }

    /// <summary>
    /// Hidden panels are skipped, so a panel's Update runs only between Show and Hide.
    /// </summary>
    public void Update()
    {
        if(null != _panelKeys)
        {
            for (int i = 0; i < _panelKeys.Count; i++)
            {
                if(_panels[_panelKeys[i]].IsShowing)
                {
                    _panels[_panelKeys[i]].Update();
                }
            }
        }
    }
}
