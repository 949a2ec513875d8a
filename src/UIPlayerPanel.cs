/*
 * Player panel that wires four buttons (return, player, coin, gold) by hierarchy path when added.
 * Each handler only writes its own name to the Unity log, and the observed data IDs are whatever
 * the base UIPanel lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerPanel : UIPanel
{
    public new static int ID = 646607830;

    public UIPlayerPanel() : base(ID, "UIPlayerPanel")
    {
    }

    public override List<int> ObserveDataIDs()
    {
        return base.ObserveDataIDs();
    }

    protected override void OnAdd()
    {
        PanelObj.Find("BT_Return").GetComponent<Button>().onClick.AddListener(OnBtReturn);
        PanelObj.Find("BT_Player").GetComponent<Button>().onClick.AddListener(OnBtPlayer);
        PanelObj.Find("BT_Coin").GetComponent<Button>().onClick.AddListener(OnBtCoin);
        PanelObj.Find("BT_Gold").GetComponent<Button>().onClick.AddListener(OnBtGold);
    }

    /// <summary>
    /// Per-frame hook left empty, so the panel does no work between clicks.
    /// </summary>
    public override void Update()
    {
    }

    private void OnBtReturn()
    {
        Debug.Log("UIPlayerPanel.OnBtReturn");
    }

    private void OnBtPlayer()
    {
        Debug.Log("UIPlayerPanel.OnBtPlayer");
    }

    private void OnBtCoin()
    {
        Debug.Log("UIPlayerPanel.OnBtCoin");
    }

    private void OnBtGold()
    {
        Debug.Log("UIPlayerPanel.OnBtGold");
    }
}
