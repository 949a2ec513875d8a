/*
 * Drives a shared panel holding a waiting dialog with a status line and a message box whose
 * buttons are cloned from a template and report their index to a one-shot callback. OnAdd caches
 * the child objects by path. OnShow stores the panel that the manager returns for ID, and the
 * close handlers reach the dialog through that reference, so they rely on the panel having been
 * shown first. Either opening call activates the panel root if it is hidden. Closing the message
 * box, by a button or by back, destroys the cloned buttons and then invokes and clears the
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using System;
using UnityEngine.EventSystems;
using HedgehogTeam.EasyTouch;

public class UICommonPanel : UIPanel
{
    public static int ID = 692791000;
    public UICommonPanel() : base(ID, "UICommonPanel") { }

	private GameObject _objWaittingDlg;
	private Text _txWaittingDlgStatus;
    private GameObject _objMessageBoxDlg;
    private Text _txTitle;
    private Text _txDesc;
    private Transform _tfButtons;
    private GameObject _objButton_Prefab;

    private Action<int> _messageDlgCallback;

    public void ToggleWaitingDlg(bool show, string status)
	{
		if (show) 
		{
			// Hiding the waiting dialog leaves the panel root active, so a message box shown with
			// it stays visible.
			_txWaittingDlgStatus.text = status;
			_objWaittingDlg.SetActive(true);
			if (!PanelObj.gameObject.activeSelf)
			{
				PanelObj.gameObject.SetActive(true);
			}
		}
		else
		{
			_objWaittingDlg.SetActive(false);
		}
	}

    public void ShowMessageBoxDlg1(Action<int> callback, string title, string desc, string button1Desc)
    {
        // Only one callback is held, so showing again before the box closes replaces the earlier
        // callback.
        _messageDlgCallback = callback;

        _txTitle.text = title;
        _txDesc.text = desc;

        List<string> buttons = new List<string>();
        buttons.Add(button1Desc);

        // Each clone is named Item_ plus its index; the pointer-down handler parses that name back
        // into the index it passes to the callback.
        for (int i = 0; i < buttons.Count; ++i)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(_objButton_Prefab);
            obj.name = "Item_" + i;
            obj.transform.parent = _tfButtons;
            obj.SetActive(true);
            // Local transform values are reset after parenting, so the clone sits at the Buttons
            // container's origin with unit scale.
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.Find("Text").GetComponent<Text>().text = buttons[i];
            Base.ObjectEventListener.Get(obj.gameObject).PointerDownEvent += UICommonPanel_OnBtPointerDown;
        }

        _objMessageBoxDlg.SetActive(true);
        if (!PanelObj.gameObject.activeSelf)
        {
            PanelObj.gameObject.SetActive(true);
        }
    }

    private void UICommonPanel_OnBtPointerDown(Transform tf, PointerEventData data)
    {
        string name = tf.name;
        // Takes the text after the first underscore; for example, Item_0 gives "0" and so index 0.
        name = name.Substring(name.IndexOf('_') + 1);
        int index = int.Parse(name);

        commonPanel._objMessageBoxDlg.SetActive(false);
        // Children are destroyed from last to first so that removing one does not shift the
        // indices still to be visited; DestroyImmediate empties the container before the callback
        // runs.
        for (int i = commonPanel._tfButtons.childCount - 1; i >= 0; --i)
        {
            UnityEngine.Object.DestroyImmediate(commonPanel._tfButtons.GetChild(i).gameObject);
        }

        if (_messageDlgCallback != null)
        {
            _messageDlgCallback(index);
            // Clearing after the call makes each stored callback fire at most once.
            _messageDlgCallback = null;
        }
    }

    /// <summary>
    /// Set only in OnShow; both close handlers reach the dialog objects through it.
    /// </summary>
    private UICommonPanel commonPanel;

    /// <summary>
    /// No data IDs are observed, so OnNotified has nothing to react to.
    /// </summary>
    public override List<int> ObserveDataIDs()
    {
        List<int> dataIDs = new List<int>();

        return dataIDs;
    }

    public override void OnNotified(int dataID)
    {
        if (!IsShowing)
        {
            return;
        }
    }

    protected override void OnAdd()
    {
		_objWaittingDlg = PanelObj.Find("WaittingDlg").gameObject;
		_txWaittingDlgStatus = PanelObj.Find("WaittingDlg/Frame/TX_Status").GetComponent<Text>();
        _objMessageBoxDlg = PanelObj.Find("MessageBoxDlg").gameObject;
        _txTitle = PanelObj.Find("MessageBoxDlg/Frame/Title/Text").GetComponent<Text>();
        _txDesc = PanelObj.Find("MessageBoxDlg/Frame/Content/TX_Desc").GetComponent<Text>();
        _tfButtons = PanelObj.Find("MessageBoxDlg/Frame/Content/Buttons");
        _objButton_Prefab = PanelObj.Find("MessageBoxDlg/Frame/Content/Button_Prefab").gameObject;
        PanelObj.Find("MessageBoxDlg/Frame/Title/BT_Back").GetComponent<Button>().onClick.AddListener(UICommonPanel_OnBtMessageDlgBack);
    }

    private void UICommonPanel_OnBtMessageDlgBack()
    {
        commonPanel._objMessageBoxDlg.SetActive(false);
        for (int i = commonPanel._tfButtons.childCount - 1; i >= 0; --i)
        {
            UnityEngine.Object.DestroyImmediate(commonPanel._tfButtons.GetChild(i).gameObject);
        }

        if (_messageDlgCallback != null)
        {
            // The back button reports -1, which no cloned button can produce because button
            // indices start at 0.
            _messageDlgCallback(-1);
            _messageDlgCallback = null;
        }
    }

    protected override void OnShow()
    {
        if (commonPanel == null)
        {
            commonPanel = (UICommonPanel)(Game.UIPanelMgr.GetPanel(ID));
        }
    }
}
