/*
 * Runs a store screen with two modes. One is a tabbed storefront that lists purchasable items
 * under four tabs. The other is a purchase dialog that offers one item when a spend needs more of
 * a currency than the player holds. OnAdd finds the UI objects by hierarchy path, wires the
 * listeners, clears placeholder children and builds one item widget per store config entry. OnShow
 * fetches shared objects, relabels text and calls Refresh, which uses CurType to decide which view
 * becomes active. ShowPurchaseDlg fills the dialog, stores a one-shot callback and sets CurType
 * before showing the panel; that callback later receives 0, 1 or 2 and is then cleared.
 */
using Base;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIStorePanel : UIPanel
{
    /// <summary>
    /// Passed to the base constructor and also used by this class to show and hide itself through
    /// Game.UIPanelMgr.
    /// </summary>
    public static int ID = 695242836;

    /// <summary>
    /// Decides which of the two root objects, StorePanel or PurchaseDlg, Refresh makes active.
    /// </summary>
    public enum Type
    {
        StorePanel = 1, // 商店頁
        PurchaseDlg = 2, // 消耗元件但庫存不足的彈窗
    }

    /// <summary>
    /// Holds the storefront references that OnAdd looks up. SiwItems gets one widget per config
    /// entry whose type is not 4, in config order.
    /// </summary>
    public class CStorePanel
    {
        public GameObject Obj;

        public Text TxTitle;

        public GameObject ObjStatus;
        public Text TxStatus;

        public GameObject ObjContent;
        public GameObject ObjCopperPanel;
        public Transform TfCopperPanelRoot;
        public GameObject ObjSilverPanel;
        public Transform TfSilverPanelRoot;
        public GameObject ObjGoldPanel;
        public Transform TfGoldPanelRoot;
        public GameObject ObjOtherPanel;
        public Transform TfOtherPanelRoot;
        public GameObject ObjItemPrefab;

        public GameObject ObjBottomMenu;
        public ToggleGroup TggMenu;
        public Toggle TgMenuCopper;
        public Text TxMenuCopper;
        public Toggle TgMenuSilver;
        public Text TxMenuSilver;
        public Toggle TgMenuGold;
        public Text TxMenuGold;
        public Text TxMenuOther;
        public Toggle TgMenuOther;

        public List<UIStoreItemWidget> SiwItems = new List<UIStoreItemWidget>();
    }

    /// <summary>
    /// Holds the dialog references. CwNeed is created here but is only bound to its transform in
    /// OnAdd.
    /// </summary>
    public class CPurchaseDlg
    {
        public GameObject Obj;

        public Text TxTitle;
        public UICurrencyWidget CwNeed = new UICurrencyWidget();

        public GameObject ObjStatus;
        public Text TxStatus;

        public GameObject ObjContent;
        public Text TxDesc;
        public Text TxOr;
        public Text TxGoStore;
        public UIStoreItemWidget SiwItem;
    }

    public SpriteList SpriteList_Item;

    private LocalData localData;
    private MenuState menuState;
    private UICommonPanel commonPanel;

    /// <summary>
    /// OnAdd and OnShow both read this, so it must be set before the panel is added or shown.
    /// ShowPurchaseDlg and the go-store button are the code here that changes it.
    /// </summary>
    public Type CurType = Type.StorePanel;

    /// <summary>
    /// Refresh compares this with the Copper, Silver and Gold StoreUI.StoreType values and the
    /// literal 3 to pick a tab. Any other value leaves the toggles untouched.
    /// </summary>
    public int CurStoreType;
    private int _needCurrencyType = 0; // 需要的元件類型
    private int _needCurrencyCount = 0; // 需要的元件數量

    private CStorePanel StorePanel = new CStorePanel();
    private CPurchaseDlg PurchaseDlg = new CPurchaseDlg();

    /// <summary>
    /// One-shot: every caller clears it right after invoking it, so a single ShowPurchaseDlg
    /// produces at most one result.
    /// </summary>
    private System.Action<int> OnTogglePurchaseDlgCallback;

    public UIStorePanel() :
        base(ID, "UIStorePanel")
    {
        
    }

    #region 內購回呼和購買彈窗
    /// <summary>
    /// Maps the purchase result to the dialog protocol: success gives 0 and failure gives 2. When
    /// no dialog callback is pending, nothing happens, e.g. after a purchase started from the
    /// storefront.
    /// </summary>
    public void InAppPurchaseCallback(bool success)
    {
        if (OnTogglePurchaseDlgCallback != null)
        {
            int ret = 0;
            if (success)
            {
                ret = 0;
            }
            else
            {
                ret = 2; // Rollback
            }

            OnTogglePurchaseDlgCallback(ret);
            OnTogglePurchaseDlgCallback = null;
        }        
    }

    /// <summary>
    /// Writes into widgets that OnAdd looked up, so the panel must already have been added. The
    /// skuID is resolved to a store config entry and to IAP product info, and both are used to fill
    /// the single item widget.
    /// </summary>
    public void ShowPurchaseDlg(string title, int needCurrencyType,
        int needCurrencyCount, string skuID, System.Action<int> callback)
    {
        PurchaseDlg.TxTitle.text = title;
        PurchaseDlg.CwNeed.Refresh(needCurrencyType, needCurrencyCount);
        
        int storeCfgID = StoreCfg.GetStoreIDWithSkuID(skuID);
        IDictionary<int, object> storeCfgInfo = StoreCfg.GetCfg(storeCfgID);
        IAPManager.Product iapProduct = Core.IAPMgr.GetInfo(GlobalSetting.IAP_ID, skuID);
        // The item's title currency shows that entry's own type and count, taken from the config
        // and cast to int.
        PurchaseDlg.SiwItem.CwTitle.Refresh((int)storeCfgInfo[(int)StoreCfg.Key.Store_Type], (int)storeCfgInfo[(int)StoreCfg.Key.Store_Count]);
        PurchaseDlg.SiwItem.RefreshCfgInfo(storeCfgInfo);
        PurchaseDlg.SiwItem.RefreshProductInfo(iapProduct);

        _needCurrencyType = needCurrencyType;
        _needCurrencyCount = needCurrencyCount;
        OnTogglePurchaseDlgCallback = callback;
        // Must be set before ShowPanel, because OnShow reads CurType to choose the dialog view.
        CurType = Type.PurchaseDlg;

        Game.UIPanelMgr.ShowPanel(UIStorePanel.ID);
    }
    #endregion

    #region 觀察者實作
    /// <summary>
    /// Only LocalData is observed, so OnNotified only ever needs to handle language changes.
    /// </summary>
    public override List<int> ObserveDataIDs()
    {
        List<int> observedIDs = new List<int>();
        observedIDs.Add(LocalData.ID);
        return observedIDs;
    }

    public override void OnNotified(int dataID)
    {
        // Notifications that arrive while hidden are dropped. This is safe because OnShow calls
        // RefreshLanguage on every show.
        if (!IsShowing)
        {
            return;
        }

        if (dataID == LocalData.ID && localData.NotifyOptionsSubType ==
            LocalData.OptionsSubType.Language)
        {
            RefreshLanguage();
        }
    }
    #endregion

    #region UIPanel實作
    /// <summary>
    /// Runs once to bind the hierarchy. The template children are destroyed before the items are
    /// built, and the dialog references are resolved before the final block reads
    /// PurchaseDlg.ObjStatus.
    /// </summary>
    protected override void OnAdd()
    {
        // Sprite list
        SpriteList_Item = PanelObj.GetComponent<SpriteList>();

        #region Store panel
        StorePanel.Obj = PanelObj.Find("StorePanel").gameObject;

        StorePanel.TxTitle = PanelObj.Find("StorePanel/Top/Title/Text")
            .GetComponent<Text>();

        StorePanel.ObjContent = PanelObj.Find("StorePanel/Middle").gameObject;
        StorePanel.ObjStatus = PanelObj.Find("StorePanel/Middle/Text-Status").gameObject;
        StorePanel.TxStatus = StorePanel.ObjStatus.GetComponent<Text>();
        StorePanel.ObjCopperPanel = PanelObj.Find("StorePanel/Middle/CopperPanel").gameObject;
        StorePanel.TfCopperPanelRoot = PanelObj
            .Find("StorePanel/Middle/CopperPanel/Scroll View/Viewport/Content");
        StorePanel.ObjSilverPanel = PanelObj.Find("StorePanel/Middle/SilverPanel").gameObject;
        StorePanel.TfSilverPanelRoot = PanelObj
            .Find("StorePanel/Middle/SilverPanel/Scroll View/Viewport/Content");
        StorePanel.ObjGoldPanel = PanelObj.Find("StorePanel/Middle/GoldPanel").gameObject;
        StorePanel.TfGoldPanelRoot = PanelObj
            .Find("StorePanel/Middle/GoldPanel/Scroll View/Viewport/Content");
        StorePanel.ObjOtherPanel = PanelObj.Find("StorePanel/Middle/OtherPanel").gameObject;
        StorePanel.TfOtherPanelRoot = PanelObj
            .Find("StorePanel/Middle/OtherPanel/Scroll View/Viewport/Content");
        StorePanel.ObjItemPrefab = PanelObj.Find("StorePanel/Middle/Item_Prefab").gameObject;

        StorePanel.ObjBottomMenu = PanelObj.Find("StorePanel/Bottom/Menu").gameObject;
        StorePanel.TggMenu = PanelObj.Find("StorePanel/Bottom/Menu")
            .GetComponent<ToggleGroup>();
        StorePanel.TgMenuCopper = PanelObj.Find("StorePanel/Bottom/Menu/TG_Copper")
            .GetComponent<Toggle>();
        StorePanel.TxMenuCopper = PanelObj.Find("StorePanel/Bottom/Menu/TG_Copper/Label")
            .GetComponent<Text>();
        StorePanel.TgMenuCopper.onValueChanged.AddListener(UIStorePanel_OnTgCopper);
        StorePanel.TgMenuSilver = PanelObj.Find("StorePanel/Bottom/Menu/TG_Silver")
            .GetComponent<Toggle>();
        StorePanel.TxMenuSilver = PanelObj.Find("StorePanel/Bottom/Menu/TG_Silver/Label")
            .GetComponent<Text>();
        StorePanel.TgMenuSilver.onValueChanged.AddListener(UIStorePanel_OnTgSilver);
        StorePanel.TgMenuGold = PanelObj.Find("StorePanel/Bottom/Menu/TG_Gold")
            .GetComponent<Toggle>();
        StorePanel.TxMenuGold = PanelObj.Find("StorePanel/Bottom/Menu/TG_Gold/Label")
            .GetComponent<Text>();
        StorePanel.TgMenuGold.onValueChanged.AddListener(UIStorePanel_OnTgGold);
        StorePanel.TgMenuOther = PanelObj.Find("StorePanel/Bottom/Menu/TG_Other")
            .GetComponent<Toggle>();
        StorePanel.TxMenuOther = PanelObj.Find("StorePanel/Bottom/Menu/TG_Other/Label")
            .GetComponent<Text>();
        StorePanel.TgMenuOther.onValueChanged.AddListener(UIStorePanel_OnTgOther);

        var btStorePaneRestore = PanelObj.Find("StorePanel/Middle/Button-Restore")
            .GetComponent<Button>();
        btStorePaneRestore.onClick.AddListener(UIStorePanel_OnBtStorePaneRestore);
        #endregion

        #region Purchase dlg
        var btPurchaseDlgBack = PanelObj.Find("PurchaseDlg/Frame/Title/BT_Back")
            .GetComponent<Button>();
        btPurchaseDlgBack.onClick.AddListener(UIStorePanel_OnBtPurchaseDlgBack);

        var btPurchaseDlgGoStore = PanelObj.Find("PurchaseDlg/Frame/Content/BT_GoStore")
            .GetComponent<Button>();
        btPurchaseDlgGoStore.onClick.AddListener(UIStorePanel_OnBtPurchaseDlgGoStore);
        #endregion

        // 銷毀StorePanel上的每頁預設子項目
        for (int i = StorePanel.TfCopperPanelRoot.childCount - 1; i >= 0; i--)
        {
            // The loop runs from the last index down because DestroyImmediate detaches the child
            // at once. Counting upward would shift the remaining children and skip some of them.
            GameObject.DestroyImmediate(StorePanel.TfCopperPanelRoot.GetChild(i).gameObject);
        }

        for (int i = StorePanel.TfSilverPanelRoot.childCount - 1; i >= 0; i--)
        {
            GameObject.DestroyImmediate(StorePanel.TfSilverPanelRoot.GetChild(i).gameObject);
        }

        for (int i = StorePanel.TfGoldPanelRoot.childCount - 1; i >= 0; i--)
        {
            GameObject.DestroyImmediate(StorePanel.TfGoldPanelRoot.GetChild(i).gameObject);
        }

        for (int i = StorePanel.TfOtherPanelRoot.childCount - 1; i >= 0; i--)
        {
            GameObject.DestroyImmediate(StorePanel.TfOtherPanelRoot.GetChild(i).gameObject);
        }

        // 創建StorePanel所有的購買項目
        var storeCfgIDs = StoreCfg.GetIDs();
        // Builds every storefront item up front. Only the product info, which depends on IAP data,
        // is filled later in Refresh.
        for (int i = 0; i < storeCfgIDs.Count; i++)
        {
            IDictionary<int, object> storeCfgInfo = StoreCfg.GetCfg(storeCfgIDs[i]);
            int storeType = (int)storeCfgInfo[(int)StoreCfg.Key.Store_Type];
            if (storeType == 4)
            {
                // 忽略PurchaseDialog所屬的購買項目
                continue;
            }

            // Copper, Silver and Gold come from the StoreUI.StoreType values and 3 means the Other
            // tab. Refresh uses the same mapping to pick a toggle from CurStoreType.
            Transform tfCurPanelRoot = null;
            if (storeType == (int)StoreUI.StoreType.Copper)
            {
                // 銅幣
                tfCurPanelRoot = StorePanel.TfCopperPanelRoot;
            } else if (storeType == (int)StoreUI.StoreType.Silver)
            {
                // 銀幣
                tfCurPanelRoot = StorePanel.TfSilverPanelRoot;
            } else if (storeType == (int)StoreUI.StoreType.Gold)
            {
                // 金鐵
                tfCurPanelRoot = StorePanel.TfGoldPanelRoot;
            } else if (storeType == 3)
            {
                // 贊助
                tfCurPanelRoot = StorePanel.TfOtherPanelRoot;
            }

            // The clone is activated explicitly so it appears whatever the template's own active
            // state is.
            Transform tfItem = GameObject.Instantiate(StorePanel.ObjItemPrefab).transform;
            tfItem.gameObject.SetActive(true);
            tfItem.SetParent(tfCurPanelRoot);
            // The suffix is the config index, not the widget index. If entry 1 is type 4, the
            // items are named Item_0, Item_2 and so on.
            tfItem.name = "Item_" + i;
            // SetParent keeps the world position by default, so the local transform is reset to
            // sit cleanly inside the scroll content.
            tfItem.localPosition = Vector3.zero;
            tfItem.localScale = Vector3.one;
            tfItem.localRotation = Quaternion.identity;

            var itemWidget = new UIStoreItemWidget();
            // Only the config data is applied here. Refresh later reads StoreID back from each
            // widget to fetch its product info.
            itemWidget.Init(tfItem);
            itemWidget.RefreshCfgInfo(storeCfgInfo);
            StorePanel.SiwItems.Add(itemWidget);
        }

        #region Purchase dlg
        PurchaseDlg.Obj = PanelObj.Find("PurchaseDlg").gameObject;

        PurchaseDlg.TxTitle = PanelObj.Find("PurchaseDlg/Frame/Title/Text")
            .GetComponent<Text>();
        PurchaseDlg.CwNeed.Init(PanelObj.Find("PurchaseDlg/Frame/Title/Currency"));

        PurchaseDlg.ObjStatus = PanelObj.Find("PurchaseDlg/Frame/TX_Status")
            .gameObject;
        PurchaseDlg.TxStatus = PanelObj.Find("PurchaseDlg/Frame/TX_Status")
            .GetComponent<Text>();

        PurchaseDlg.ObjContent = PanelObj.Find("PurchaseDlg/Frame/Content").gameObject;
        PurchaseDlg.TxDesc = PanelObj.Find("PurchaseDlg/Frame/Content/TX_Desc")
            .GetComponent<Text>();
        PurchaseDlg.TxOr = PanelObj.Find("PurchaseDlg/Frame/Content/TX_Or")
            .GetComponent<Text>();
        PurchaseDlg.TxGoStore = PanelObj.Find("PurchaseDlg/Frame/Content/BT_GoStore/Text")
            .GetComponent<Text>();
        PurchaseDlg.SiwItem = new UIStoreItemWidget();
        // The dialog uses the Item_Prefab child inside its own frame rather than a clone. Its
        // title currency widget is bound separately on the next line.
        PurchaseDlg.SiwItem.Init(PanelObj.Find("PurchaseDlg/Frame/Content/Item_Prefab"));
        PurchaseDlg.SiwItem.CwTitle.Init(PanelObj
            .Find("PurchaseDlg/Frame/Content/Item_Prefab/Title/Currency"));
        #endregion

        // Both back buttons share one handler. That handler never touches the purchase callback.
        var btTopBack = PanelObj.Find("StorePanel/Top/Title/BT_Back").GetComponent<Button>();
        btTopBack.onClick.AddListener(UIStorePanel_OnBtBack);

        var btBack = PanelObj.Find("BT_Back").GetComponent<Button>();
        btBack.onClick.AddListener(UIStorePanel_OnBtBack);

        #region 以CurType設定StorePanel或PopStorePanel
        // Starts in a loading state: the status object shows text 4001 and the content is hidden.
        // OnShow repeats this block on every show.
        if (CurType == Type.StorePanel)
        {
            PurchaseDlg.ObjStatus.SetActive(false);

            StorePanel.ObjStatus.SetActive(true);
            StorePanel.TxStatus.text = LocalizationCfg.GetContent(4001);

            StorePanel.ObjContent.SetActive(false);
            StorePanel.ObjBottomMenu.SetActive(false);
        }
        else if (CurType == Type.PurchaseDlg)
        {
            StorePanel.ObjStatus.SetActive(false);

            PurchaseDlg.ObjStatus.SetActive(true);
            PurchaseDlg.TxStatus.text = LocalizationCfg.GetContent(4001);

            PurchaseDlg.ObjContent.SetActive(false);
        }
        #endregion
    }

    /// <summary>
    /// Fetches the LocalData, MenuState and common panel once on the first show, then relabels,
    /// hides the main menu's bottom bar and resets the loading state. It then calls Refresh(true),
    /// which replaces that loading state straight away.
    /// </summary>
    protected override void OnShow()
    {
        if (localData == null)
        {
            localData = (LocalData)Framework.Model.GetData(LocalData.ID);
        }

        if (menuState == null)
        {
            menuState = (MenuState)Game.App.GetState(MenuState.ID);
        }

        if (commonPanel == null)
        {
            commonPanel = (UICommonPanel)Game.UIPanelMgr.GetPanel(UICommonPanel.ID);
        }

        RefreshLanguage();

        UIMainMenuPanel uiMainMenuPanel = (UIMainMenuPanel)Game.UIPanelMgr.GetPanel(UIMainMenuPanel.ID);
        uiMainMenuPanel.ToggleBottom(false);

        #region 以CurType設定StorePanel或PopStorePanel
        if (CurType == Type.StorePanel)
        {
            PurchaseDlg.ObjStatus.SetActive(false);

            StorePanel.ObjStatus.SetActive(true);
            StorePanel.TxStatus.text = LocalizationCfg.GetContent(4001);

            StorePanel.ObjContent.SetActive(false);
            StorePanel.ObjBottomMenu.SetActive(false);
        }
        else if (CurType == Type.PurchaseDlg)
        {
            StorePanel.ObjStatus.SetActive(false);

            PurchaseDlg.ObjStatus.SetActive(true);
            PurchaseDlg.TxStatus.text = LocalizationCfg.GetContent(4001);

            PurchaseDlg.ObjContent.SetActive(false);
        }
        #endregion

        Refresh(true);
    }
    #endregion

    /// <summary>
    /// With true, the view chosen by CurType is activated, the other is hidden and the status is
    /// cleared. With false, message 4002 is shown and the content stays visible.
    /// </summary>
    private void Refresh(bool requestIAPSuccess)
    {
        if (requestIAPSuccess)
        {
            if (CurType == Type.StorePanel)
            {
                StorePanel.Obj.SetActive(true);
                PurchaseDlg.Obj.SetActive(false);

                StorePanel.ObjStatus.SetActive(false);
                StorePanel.ObjContent.SetActive(true);
                StorePanel.ObjBottomMenu.SetActive(true);

                // Setting isOn only fires onValueChanged when the value actually changes. If the
                // chosen toggle is already on, the tab panels stay as they are.
                Toggle curToggle = null;
                if (CurStoreType == (int)StoreUI.StoreType.Copper)
                {
                    curToggle = StorePanel.TgMenuCopper;
                } else if (CurStoreType == (int)StoreUI.StoreType.Silver)
                {
                    curToggle = StorePanel.TgMenuSilver;
                } else if (CurStoreType == (int)StoreUI.StoreType.Gold)
                {
                    curToggle = StorePanel.TgMenuGold;
                } else if (CurStoreType == 3)
                {
                    curToggle = StorePanel.TgMenuOther;
                }
                if (curToggle != null)
                {
                    curToggle.isOn = true;
                }

                // Re-reads the product info for every widget on each show. The SKU comes from that
                // widget's config entry, so prices follow the current IAP data.
                for (int i = 0; i < StorePanel.SiwItems.Count; i++)
                {
                    int storeID = StorePanel.SiwItems[i].StoreID;
                    IDictionary<int, object> storeCfgInfo = StoreCfg.GetCfg(storeID);
                    IAPManager.Product iapProduct = Core.IAPMgr.GetInfo(
                        GlobalSetting.IAP_ID, (string)storeCfgInfo[(int)StoreCfg.Key.SKU_ID]);
                    StorePanel.SiwItems[i].RefreshProductInfo(iapProduct);
                }
            } else if (CurType == Type.PurchaseDlg)
            {
                StorePanel.Obj.SetActive(false);
                PurchaseDlg.Obj.SetActive(true);

                PurchaseDlg.ObjStatus.SetActive(false);
                PurchaseDlg.ObjContent.SetActive(true);
            }
        }
        else
        {
            // For the storefront, message 4002 appears above content and a menu that both stay
            // usable.
            if (CurType == Type.StorePanel)
            {
                StorePanel.ObjStatus.SetActive(true);
                StorePanel.TxStatus.text = LocalizationCfg.GetContent(4002);
                
                StorePanel.ObjContent.SetActive(true);
                StorePanel.ObjBottomMenu.SetActive(true);
            } else if (CurType == Type.PurchaseDlg)
            {
                PurchaseDlg.ObjStatus.SetActive(false);
                PurchaseDlg.TxStatus.text = LocalizationCfg.GetContent(4002);
                
                PurchaseDlg.ObjContent.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Labels both views on every call, whatever CurType is. It is called from OnShow and from
    /// language-change notifications.
    /// </summary>
    private void RefreshLanguage()
    {
        StorePanel.TxTitle.text = LocalizationCfg.GetContent(4000);

        PurchaseDlg.TxDesc.text = LocalizationCfg.GetContent(4005);
        PurchaseDlg.TxOr.text = LocalizationCfg.GetContent(4009);
        PurchaseDlg.TxGoStore.text = LocalizationCfg.GetContent(4010);

        StorePanel.TxMenuSilver.text = LocalizationCfg.GetContent(2005);
        StorePanel.TxMenuCopper.text = LocalizationCfg.GetContent(2006);
        StorePanel.TxMenuGold.text = LocalizationCfg.GetContent(2007);
        StorePanel.TxMenuOther.text = LocalizationCfg.GetContent(4008);
    }

    #region 各按鈕的Click事件
    /// <summary>
    /// Each tab handler shows or hides only its own panel. A switch through the toggle group turns
    /// the old toggle off and the new one on, so each handler reacts to its own event.
    /// </summary>
    private void UIStorePanel_OnTgCopper(bool isOn)
    {
        if (isOn)
        {
            StorePanel.ObjCopperPanel.SetActive(true);
        }
        else
        {
            StorePanel.ObjCopperPanel.SetActive(false);
        }
    }

    private void UIStorePanel_OnTgSilver(bool isOn)
    {
        if (isOn)
        {
            StorePanel.ObjSilverPanel.SetActive(true);
        }
        else
        {
            StorePanel.ObjSilverPanel.SetActive(false);
        }
        
    }

    private void UIStorePanel_OnTgGold(bool isOn)
    {
        if (isOn)
        {
            StorePanel.ObjGoldPanel.SetActive(true);
        }
        else
        {
            StorePanel.ObjGoldPanel.SetActive(false);
        }
    }

    private void UIStorePanel_OnTgOther(bool isOn)
    {
        if (isOn)
        {
            StorePanel.ObjOtherPanel.SetActive(true);
        }
        else
        {
            StorePanel.ObjOtherPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the store and reopens the main menu only when MenuState reports MainMenu. menuState is
    /// assigned in OnShow, so this expects at least one show.
    /// </summary>
    private void UIStorePanel_OnBtBack()
    {
        // 關閉UI樹下所有UI介面
        Game.UIPanelMgr.HidePanel(UIStorePanel.ID);

        if (menuState.CurrentStatus == MenuState.Status.MainMenu)
        {
            // 返回UIMainMenuPanel
            Game.UIPanelMgr.ShowPanel(UIMainMenuPanel.ID);
        }
    }

    /// <summary>
    /// Shows a waiting dialog with text 4003 while the restore runs. The callback closes it for
    /// every response code.
    /// </summary>
    private void UIStorePanel_OnBtStorePaneRestore()
    {
        commonPanel.ToggleWaitingDlg(true, LocalizationCfg.GetContent(4003));
        Core.IAPMgr.Restore(GlobalSetting.IAP_ID, (int responseCode) =>
        {
            // Code 0 does nothing extra. Codes 1 and 4 show a one-button message box with text
            // 4002 and button 2001. Any other code only closes the waiting dialog.
            if (responseCode == 0)
            {
                // Success

            } else if (responseCode == 1 || responseCode == 4)
            {
                // 沒有訂單或訂單為空
                commonPanel.ShowMessageBoxDlg1((int ret) =>
                {
                    
                }, string.Empty, LocalizationCfg.GetContent(4002),
                    LocalizationCfg.GetContent(2001));
            }
            commonPanel.ToggleWaitingDlg(false, string.Empty);
        });
    }

    /// <summary>
    /// Hides the panel first, then reports 1 to the pending callback so the caller knows the spend
    /// did not go through.
    /// </summary>
    private void UIStorePanel_OnBtPurchaseDlgBack()
    {
        // 關閉UI樹下所有UI介面
        Game.UIPanelMgr.HidePanel(UIStorePanel.ID);

        if (menuState.CurrentStatus == MenuState.Status.MainMenu)
        {
            // 返回UIMainMenuPanel
            Game.UIPanelMgr.ShowPanel(UIMainMenuPanel.ID);
        }

        if (OnTogglePurchaseDlgCallback != null)
        {
            OnTogglePurchaseDlgCallback(1); // Back
            OnTogglePurchaseDlgCallback = null;
        }
    }

    /// <summary>
    /// Hides the panel if it is showing, then reshows it as the storefront so that OnShow rebuilds
    /// it in the new mode. The pending callback also gets 1, as with the back button.
    /// </summary>
    private void UIStorePanel_OnBtPurchaseDlgGoStore()
    {
        if (IsShowing)
        {
            // 關閉UI樹下所有UI介面
            Game.UIPanelMgr.HidePanel(UIStorePanel.ID);
        }

        CurType = Type.StorePanel;
        // Opens the tab that matches the dialog's item: if that item's Store_Type is Gold, Refresh
        // turns on TgMenuGold. This reads the config that ShowPurchaseDlg gave the widget.
        CurStoreType = (int)PurchaseDlg.SiwItem.StoreCfgInfo[(int)StoreCfg.Key.Store_Type];
        Game.UIPanelMgr.ShowPanel(UIStorePanel.ID);

        if (OnTogglePurchaseDlgCallback != null)
        {
            OnTogglePurchaseDlgCallback(1); // Back
            OnTogglePurchaseDlgCallback = null;
        }
    }
    #endregion
}
