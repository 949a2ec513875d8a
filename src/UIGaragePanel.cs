/*
 * Drives the garage screen. OnAdd binds every UI control once; each OnShow caches player data,
 * local data, car data and menu state, refreshes the texts and the selected car's panels, and
 * places the camera. The left and right buttons move menuState.CharacterIndex, and SwitchCar then
 * redraws the title, the unlock/buy widget, the attributes and the 3D model for that entry. The
 * upgrade and purchase buttons go through Game.App.Pay, and on success they write the changed
 * CarArchive to both playerData and carData. Language and car-data changes reach the panel through
 * OnNotified, which redraws only while the panel is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Base;

public class UIGaragePanel : UIPanel
{
  /// <summary>
  /// Panel identifier passed to the base constructor and used with Game.UIPanelMgr to hide or show
  /// this panel.
  /// </summary>
  public static int ID = 665933780;

  #region 组件
  private Text _txLocTitle;

  private Text _txCarDesc;
  private Text _txCombatPoint;
  private Text _txCombatPointValue;

  private GameObject _objAttribute;
  private GameObject _objAttributeUpgrade;

  private Text _txLocAttrCount;
  private Image _imAttrCountCurrentValue;
  private Image _imAttrCountMaxValue;
  private Text _txAttrCountCurrentValue;
  private Text _txAttrCountMaxValue;
  private GameObject _objAttrCountBtUpgrade;
  private Text _txAttrCountUpgradeAddValue;
  private UICurrencyWidget _cwAttrCountUpgrade = new UICurrencyWidget();

  private Text _txLocAttrTopSpeed;
  private Image _imAttrTopSpeedCurrentValue;
  private Image _imAttrTopSpeedMaxValue;
  private Text _txAttrTopSpeedCurrentValue;
  private Text _txAttrTopSpeedMaxValue;
  private GameObject _objAttrTopSpeedBtUpgrade;
  private Text _txAttrTopSpeedUpgradeAddValue;
  private UICurrencyWidget _cwAttrTopSpeedUpgrade = new UICurrencyWidget();

  private Button _btLeft;
  private Button _btRight;

  private GameObject _objPaintColor;
  private Transform _tfPaintColorList;
  private GameObject _objPaintColorListItem;
  private Transform _tfPaintColorPicker;
  private UIColorPickerWidget _cpColorPickerWidget;
  private GameObject _objPaintColorBtBuy;
  private UICurrencyWidget _cwPaintColorBuy = new UICurrencyWidget();

  private GameObject _objMenu;
  private Toggle _tgMenuTuning;
  private Text _txLocTuning;
  private Toggle _tgMenuPaintColor;
  private Text _txLocPaintColor;

  private UIUnlockBuyWidget _ubwCar;

  private GameObject _objBtStart;
  private Text _txLocBtStart;
  #endregion

  /// <summary>
  /// These four references are cached lazily on the first OnShow, so every handler assumes OnShow
  /// has already run at least once.
  /// </summary>
  private PlayerData playerData;
  private LocalData localData;
  private CarData carData;
  private MenuState menuState;

  /// <summary>
  /// Next idle animation index for the character, cycling through 3–6; see the end of SwitchCar.
  /// </summary>
  private int idleIndex = 3;

  public UIGaragePanel()
        : base(ID, "UIGaragePanel")
  {

  }

  /// <summary>
  /// Subscribes the panel to LocalData and CarData so that OnNotified fires when either one
  /// changes.
  /// </summary>
  public override List<int> ObserveDataIDs()
  {
    List<int> idList = new List<int>();
    idList.Add(LocalData.ID);
    idList.Add(CarData.ID);
    return idList;
  }

  public override void OnNotified(int dataID)
  {
    // Notifications that arrive while the panel is hidden are dropped; OnShow redraws everything
    // anyway.
    if (!IsShowing) {
      return;
    }

    if (dataID == LocalData.ID) {
      // Only a language change among the local options needs a redraw here; other option subtypes
      // are ignored.
      if (localData.NotifyOptionsSubType == LocalData.OptionsSubType.Language) {
        RefreshLanguage();
      }
    } else if (dataID == CarData.ID) {
      RefreshData();
    }
  }

  /// <summary>
  /// Runs once, when the panel object is added: it resolves child widgets by hierarchy path and
  /// wires the click, toggle and colour-changed listeners. Renaming a node in the panel prefab
  /// breaks the matching Find call.
  /// </summary>
  protected override void OnAdd()
  {
    _txLocTitle = PanelObj.Find("Top/Title/Text").GetComponent<Text>();

    _txCarDesc = PanelObj.Find("Middle/CarInfo/Title/TX_CarDesc").GetComponent<Text>();
    _txCombatPoint = PanelObj.Find("Middle/CarInfo/Title/CombatPoint").GetComponent<Text>();
    _txCombatPointValue = PanelObj.Find("Middle/CarInfo/Title/CombatPoint/TX_Value").GetComponent<Text>();

    _objAttribute = PanelObj.Find("Middle/CarInfo/Attribute").gameObject;
    _objAttributeUpgrade = PanelObj.Find("Middle/CarInfo/Attribute/Upgrade").gameObject;

    _txLocAttrCount = PanelObj.Find("Middle/CarInfo/Attribute/List/Count/Text").GetComponent<Text>();
    _imAttrCountCurrentValue = PanelObj.Find("Middle/CarInfo/Attribute/List/Count/IM_Progress/IM_CurrentValue").GetComponent<Image>();
    _imAttrCountMaxValue = PanelObj.Find("Middle/CarInfo/Attribute/List/Count/IM_Progress/IM_MaxValue").GetComponent<Image>();
    _txAttrCountCurrentValue = PanelObj.Find("Middle/CarInfo/Attribute/List/Count/TX_Progress/TX_CurrentValue").GetComponent<Text>();
    _txAttrCountMaxValue = PanelObj.Find("Middle/CarInfo/Attribute/List/Count/TX_Progress/TX_MaxValue").GetComponent<Text>();
    _objAttrCountBtUpgrade = PanelObj.Find("Middle/CarInfo/Attribute/Upgrade/Count/Button").gameObject;
    _objAttrCountBtUpgrade.GetComponent<Button>().onClick.AddListener(UIGaragePanel_OnBtAttrCountUpgrade);
    _txAttrCountUpgradeAddValue = _objAttrCountBtUpgrade.transform.Find("TX_AddValue").GetComponent<Text>();
    // Each currency widget is bound to the "Currency" child of its own button, so hiding the
    // button also hides the cost display.
    _cwAttrCountUpgrade.Init(_objAttrCountBtUpgrade.transform.Find("Currency"));

    _txLocAttrTopSpeed = PanelObj.Find("Middle/CarInfo/Attribute/List/TopSpeed/Text").GetComponent<Text>();
    _imAttrTopSpeedCurrentValue = PanelObj.Find("Middle/CarInfo/Attribute/List/TopSpeed/IM_Progress/IM_CurrentValue").GetComponent<Image>();
    _imAttrTopSpeedMaxValue = PanelObj.Find("Middle/CarInfo/Attribute/List/TopSpeed/IM_Progress/IM_MaxValue").GetComponent<Image>();
    _txAttrTopSpeedCurrentValue = PanelObj.Find("Middle/CarInfo/Attribute/List/TopSpeed/TX_Progress/TX_CurrentValue").GetComponent<Text>();
    _txAttrTopSpeedMaxValue = PanelObj.Find("Middle/CarInfo/Attribute/List/TopSpeed/TX_Progress/TX_MaxValue").GetComponent<Text>();
    _objAttrTopSpeedBtUpgrade = PanelObj.Find("Middle/CarInfo/Attribute/Upgrade/TopSpeed/Button").gameObject;
    _objAttrTopSpeedBtUpgrade.GetComponent<Button>().onClick.AddListener(UIGaragePanel_OnBtAttrTopSpeedUpgrade);
    _txAttrTopSpeedUpgradeAddValue = _objAttrTopSpeedBtUpgrade.transform.Find("TX_AddValue").GetComponent<Text>();
    _cwAttrTopSpeedUpgrade.Init(_objAttrTopSpeedBtUpgrade.transform.Find("Currency"));

    _objPaintColor = PanelObj.Find("Middle/CarInfo/PaintColor").gameObject;
    _tfPaintColorList = PanelObj.Find("Middle/CarInfo/PaintColor/ColorList/List");
    _objPaintColorListItem = PanelObj.Find("Middle/CarInfo/PaintColor/ColorList/ListItem_Prefab").gameObject;
    _tfPaintColorPicker = PanelObj.Find("Middle/CarInfo/PaintColor/Picker");
    _cpColorPickerWidget = _tfPaintColorPicker.GetComponent<UIColorPickerWidget>();
    _cpColorPickerWidget.ColorChangedEvent += UIGaragePanel_OnColorChanged;
    _objPaintColorBtBuy = PanelObj.Find("Middle/CarInfo/PaintColor/Button-Buy").gameObject;
    _cwPaintColorBuy.Init(_objPaintColorBtBuy.transform.Find("Currency"));

    _objMenu = PanelObj.Find("Middle/CarInfo/Menu").gameObject;
    _tgMenuTuning = PanelObj.Find("Middle/CarInfo/Menu/TG_Tuning").GetComponent<Toggle>();
    _txLocTuning = PanelObj.Find("Middle/CarInfo/Menu/TG_Tuning/Label").GetComponent<Text>();
    _tgMenuPaintColor = PanelObj.Find("Middle/CarInfo/Menu/TG_PaintColor").GetComponent<Toggle>();
    _txLocPaintColor = PanelObj.Find("Middle/CarInfo/Menu/TG_PaintColor/Label").GetComponent<Text>();

    _btLeft = PanelObj.Find("Middle/BT_Left").GetComponent<Button>();
    _btLeft.onClick.AddListener(UIGaragePanel_OnBtLeft);
    _btRight = PanelObj.Find("Middle/BT_Right").GetComponent<Button>();
    _btRight.onClick.AddListener(UIGaragePanel_OnBtRight);

    _tgMenuTuning.onValueChanged.AddListener(UIGaragePanel_OnTgTuning);
    _tgMenuPaintColor.onValueChanged.AddListener(UIGaragePanel_OnTgPaintColor);

    _ubwCar = new UIUnlockBuyWidget();
    _ubwCar.Init(PanelObj.Find("Middle/UnlockBuy"));
    _ubwCar.Obj.GetComponent<Button>().onClick.AddListener(UIGaragePanel_OnUnlockBuyCar);

    _objBtStart = PanelObj.Find("Bottom/BT_Start").gameObject;
    _txLocBtStart = PanelObj.Find("Bottom/BT_Start/Text").GetComponent<Text>();

    PanelObj.Find("Top/Title/BT_Back").GetComponent<Button>().onClick.AddListener(UIGaragePanel_OnBtBack);
    PanelObj.Find("Bottom/BT_Start").GetComponent<Button>().onClick.AddListener(UIGaragePanel_OnBtStart);
  }

  /// <summary>
  /// Each time the panel opens, it fetches the shared data and state objects on the first call
  /// only, then redraws the language and the data before selecting the current car.
  /// </summary>
  protected override void OnShow()
  {
    if (playerData == null) {
      playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
    }
    if (localData == null) {
      localData = (LocalData)Framework.Model.GetData(LocalData.ID);
    }
    if (carData == null) {
      carData = (CarData)Framework.Model.GetData(CarData.ID);
    }
    if (menuState == null) {
      menuState = (MenuState)Game.App.GetState(MenuState.ID);
    }

    var mainMenuPanel = (UIMainMenuPanel)Game.UIPanelMgr.GetPanel(UIMainMenuPanel.ID);
    // The main menu's bottom bar is hidden while the garage is open.
    mainMenuPanel.ToggleBottom(false);

    RefreshLanguage();
    RefreshData();

    menuState.CurrentStatus = MenuState.Status.Garage;
    if (menuState.CpSceneOrbit != null) {
      menuState.CpSceneOrbit.SwitchDPCamera(1);
    }

    // Takes the same path as an external car-data notification, so RefreshData runs again once
    // IsShowing holds.
    OnNotified(CarData.ID);

    _objAttribute.SetActive(true);
    _objPaintColor.SetActive(false);

    // Starts on the tuning tab; SwitchCar also forces this, which keeps the paint tab from opening
    // on a car that is not owned.
    _tgMenuTuning.isOn = true;
    SwitchCar();

    menuState.PlayerCamera.Cp.DesiredPivotPositionY = 1f;
    menuState.PlayerCamera.Cp.DesiredPivotRotationY = 350;
    menuState.PlayerCamera.Cp.DesiredCameraPositionZ = -2.5f;
    menuState.PlayerCamera.Cp.DesiredCameraRotationX = 10;
  }

  /// <summary>
  /// Fills every localized label from LocalizationCfg by numeric key and lets the unlock/buy widget
  /// update its own texts.
  /// </summary>
  private void RefreshLanguage()
  {
    _txLocTitle.text = LocalizationCfg.GetContent(3000);
    _txCombatPoint.text = LocalizationCfg.GetContent(3010);
    _txLocAttrCount.text = LocalizationCfg.GetContent(3001);
    _txLocAttrTopSpeed.text = LocalizationCfg.GetContent(3002);
    _txLocTuning.text = LocalizationCfg.GetContent(3005);
    _txLocPaintColor.text = LocalizationCfg.GetContent(3006);
    _txLocBtStart.text = LocalizationCfg.GetContent(2004);
    _ubwCar.RefreshLanguage();
  }

  /// <summary>
  /// Redraws from carData.Archive, the car currently held in CarData, rather than from the menu
  /// index; SwitchCar pushes its archive into carData for this reason.
  /// </summary>
  private void RefreshData()
  {
    var carCfg = CarCfg.GetCfg(carData.Archive.AssetID);
    RefreshTitle(carData.Archive, carCfg);
    RefreshUnlockBuy(carData.Archive, carCfg);
    RefreshAttribute(carData.Archive, carCfg);
  }

  private void RefreshTitle(CarArchive carArchive, IDictionary<int, object> carCfg)
  {
    _txCarDesc.text = (string)(carCfg[(int)CarCfg.Key.Desc]);
  }

  /// <summary>
  /// Works out ownership and prices for the unlock/buy widget and enables or disables the controls
  /// that need ownership. It also grants the car outright when the price that applies is zero or
  /// less.
  /// </summary>
  private void RefreshUnlockBuy(CarArchive carArchive, IDictionary<int, object> carCfg)
  {
    int carArchiveIndex = 0;
    bool isBought = playerData.HasCar(carArchive.AssetID, out carArchiveIndex);
    // Config slots 3–7 are read by raw index: a level requirement, then two pairs of price type
    // and price count. Slots 6 and 7 apply at or above the level, and slots 4 and 5 below it (see
    // UIGaragePanel_OnUnlockBuyCar).
    int levelRequire = (int)carCfg[3];
    int priceType = (int)carCfg[4];
    int priceCount = (int)carCfg[5];
    int priceTypeEx = (int)carCfg[6];
    int priceCountEx = (int)carCfg[7];
    string priceCountStr;
    string priceCountExStr;

    // For IAP prices the count is a StoreCfg id; the shown price comes from the store product, and
    // "N/A" is shown when IAPMgr returns no product info.
    if (priceType == (int)CurrencyType.IAP) {
      var iapCfg = StoreCfg.GetCfg(priceCount);
      var iapProduct = Core.IAPMgr.GetInfo(GlobalSetting.IAP_ID, (string)iapCfg[4]);
      if (iapProduct != null) {
        priceCountStr = iapProduct.Price;
      } else {
        priceCountStr = "N/A";
      }
    } else {
      // Other currencies show the raw count as decimal text, for example 500 becomes "500".
      priceCountStr = string.Concat("", priceCount);
    }

    if (priceTypeEx == (int)CurrencyType.IAP) {
      var iapCfg = StoreCfg.GetCfg(priceCountEx);
      var iapProduct = Core.IAPMgr.GetInfo(GlobalSetting.IAP_ID, (string)iapCfg[4]);
      if (iapProduct != null) {
        priceCountExStr = iapProduct.Price;
      } else {
        priceCountExStr = "N/A";
      }
    } else {
      priceCountExStr = string.Concat("", priceCountEx);
    }

    _ubwCar.RefreshData(levelRequire, priceType, priceCountStr, priceTypeEx, priceCountExStr, playerData.Archive.Lv, isBought);
    // Free unlock: if the car is not owned and the price for the player's level bracket is zero or
    // less, the car is granted at once without calling Pay.
    if (!isBought) {
      if (playerData.Archive.Lv >= (int)carCfg[3]) {
        if ((int)carCfg[7] <= 0) {
          // Builds one ownership flag per paint colour in config slot 8, with only the first
          // colour owned; 4 colours give [1,0,0,0].
          carArchive.PaintColorHads.Add(1);
          for (int i = 1; i < ((List<Color>)carCfg[8]).Count; i++) {
            carArchive.PaintColorHads.Add(0);
          }
          playerData.RefreshCar(carArchive);
          carData.RefreshCar(carArchive);
          // Returns early after the grant, so the button states below are left as they were for
          // this call.
          return;
        }
      } else {
        if ((int)carCfg[5] <= 0) {
          carArchive.PaintColorHads.Add(1);
          for (int i = 1; i < ((List<Color>)carCfg[8]).Count; i++) {
            carArchive.PaintColorHads.Add(0);
          }
          playerData.RefreshCar(carArchive);
          carData.RefreshCar(carArchive);
          return;
        }
      }
    }

    // Start, the paint tab and the upgrade buttons are usable only for owned cars.
    if (isBought == true) {
      _objBtStart.SetActive(true);
      _tgMenuPaintColor.interactable = true;
      List<int> attrCounts = (List<int>)carCfg[(int)CarCfg.Key.Count];
      List<float> attrTopSpeeds = (List<float>)carCfg[(int)CarCfg.Key.TopSpeed];
      if (carArchive.CountIndex < attrCounts.Count) {
        _objAttrCountBtUpgrade.SetActive(true);
      } else {
        _objAttrCountBtUpgrade.SetActive(false);
      }
      // Both upgrade buttons are checked against CountIndex here; RefreshAttribute, which runs
      // afterwards in both callers, sets each button again from its own index.
      if (carArchive.CountIndex < attrTopSpeeds.Count) {
        _objAttrTopSpeedBtUpgrade.SetActive(true);
      } else {
        _objAttrTopSpeedBtUpgrade.SetActive(false);
      }
    } else {
      _objBtStart.SetActive(false);
      _tgMenuPaintColor.interactable = false;
      _objAttrTopSpeedBtUpgrade.SetActive(false);
      _objAttrCountBtUpgrade.SetActive(false);
    }
  }

  /// <summary>
  /// Fills the Count and TopSpeed bars with the current value and the last (maximum) config level.
  /// For owned cars it also shows the gain and the cost of the next level. Both indices must lie
  /// within their config lists, or the lookups throw.
  /// </summary>
  private void RefreshAttribute(CarArchive carArchive, IDictionary<int, object> carCfg)
  {
    int carArchiveIndex = 0;
    bool isBought = playerData.HasCar(carArchive.AssetID, out carArchiveIndex);

    // Count
    List<int> attrCounts = (List<int>)carCfg[(int)CarCfg.Key.Count];
    List<int> attrCountArchivePriceTypes = (List<int>)carCfg[(int)CarCfg.Key.Count_CurrencyType];
    List<int> attrCountArchivePriceCounts = (List<int>)carCfg[(int)CarCfg.Key.Count_CurrencyCount];
    int attrCount = attrCounts[carArchive.CountIndex];
    int attrCountMax = attrCounts[attrCounts.Count - 1];
    // The fill amounts divide by CarCfg's attribute limits, so each bar shows the value relative
    // to that shared cap, not to this car's maximum.
    _txAttrCountCurrentValue.text = "" + Mathf.Ceil(attrCount);
    _imAttrCountCurrentValue.fillAmount = attrCount / CarCfg.AttributeLimit_Count;
    _txAttrCountMaxValue.text = "" + Mathf.Ceil(attrCountMax);
    _imAttrCountMaxValue.fillAmount = attrCountMax / CarCfg.AttributeLimit_Count;

    if (isBought == true) {
      // An upgrade is offered only while a higher level exists. With 5 levels, index 3 still shows
      // the button and index 4 hides it.
      if (carArchive.CountIndex < attrCounts.Count - 1) {
        _objAttrCountBtUpgrade.SetActive(true);
        float attrAdd = attrCounts[carArchive.CountIndex + 1] - attrCounts[carArchive.CountIndex];
        float upgradeAddFillAmount = Mathf.Lerp(0f, 100f, Mathf.InverseLerp(0f, CarCfg.AttributeLimit_Count, attrAdd)); 
        _txAttrCountUpgradeAddValue.text = "" + Mathf.Ceil(attrAdd);
        // The cost shown is the entry at the current index, which is the price of moving to the
        // next level.
        _cwAttrCountUpgrade.Refresh(attrCountArchivePriceTypes[carArchive.CountIndex], attrCountArchivePriceCounts[carArchive.CountIndex]);
      } else {
        _objAttrCountBtUpgrade.SetActive(false);
      }
    }

    List<float> attrTopSpeeds = (List<float>)carCfg[(int)CarCfg.Key.TopSpeed];
    List<int> attrTopSpeedArchivePriceTypes = (List<int>)carCfg[(int)CarCfg.Key.TopSpeed_CurrencyType];
    List<int> attrTopSpeedArchivePriceCounts = (List<int>)carCfg[(int)CarCfg.Key.TopSpeed_CurrencyCount];
    float attrTopSpeed = attrTopSpeeds[carArchive.TopSpeedIndex];
    // Top speed is stored unscaled and displayed multiplied by 3.6 and floored; a stored 50 is
    // shown as 180.
    _txAttrTopSpeedCurrentValue.text = "" + Mathf.Floor(attrTopSpeed * 3.6f);
    _imAttrTopSpeedCurrentValue.fillAmount = attrTopSpeed / CarCfg.AttributeLimit_TopSpeed;
    float attrTopSpeedMax = attrTopSpeeds[attrTopSpeeds.Count - 1];
    _txAttrTopSpeedMaxValue.text = "" + Mathf.Floor(attrTopSpeedMax * 3.6f);
    _imAttrTopSpeedMaxValue.fillAmount = attrTopSpeedMax / CarCfg.AttributeLimit_TopSpeed;

    if (isBought) {
      if (carArchive.TopSpeedIndex < attrTopSpeeds.Count - 1) {
        _objAttrTopSpeedBtUpgrade.SetActive(true);
        float topSpeedAdd = attrTopSpeeds[carArchive.TopSpeedIndex + 1] - attrTopSpeeds[carArchive.TopSpeedIndex]; 
        // The upgrade gain is rounded, while the current and maximum values are floored; a step
        // from 50 to 52.5 shows "9".
        _txAttrTopSpeedUpgradeAddValue.text = "" + Mathf.Round(topSpeedAdd * 3.6f);
        _cwAttrTopSpeedUpgrade.Refresh(attrTopSpeedArchivePriceTypes[carArchive.TopSpeedIndex], attrTopSpeedArchivePriceCounts[carArchive.TopSpeedIndex]);
      } else {
        _objAttrTopSpeedBtUpgrade.SetActive(false);
      }
    }

    // The combat rating is formatted with one decimal, for example 123.45 becomes "123.5".
    _txCombatPointValue.text = string.Format("{0:N1}", CarCfg.GetRating(carArchive));
  }

  /// <summary>
  /// Upgrades the Count attribute of the player's selected car. It pays the cost listed at the
  /// current index and, on success, raises CountIndex and syncs the change to every holder of the
  /// car.
  /// </summary>
  private void UIGaragePanel_OnBtAttrCountUpgrade()
  {
    CarArchive carArchive;
    playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carArchive);
    var carCfg = CarCfg.GetCfg(carArchive.AssetID);

    // Config slots 11–13 are read by raw index here as the count levels and their price types and
    // amounts.
    List<int> attrCounts = (List<int>)carCfg[11];
    List<int> attrCountArchivePriceTypes = (List<int>)carCfg[12];
    List<int> attrCountArchivePriceCounts = (List<int>)carCfg[13];
    if (attrCounts.Count > carArchive.CountIndex) {
      // 通过金钱直接购买
      int costType = attrCountArchivePriceTypes[carArchive.CountIndex];
      int costCount = attrCountArchivePriceCounts[carArchive.CountIndex];
      // Pay decides success and reports the currency type and amount back; the deduction uses
      // those reported values, negated.
      Game.App.Pay(costType, costCount, (bool success, int cType, int cCount) => {
        if (success) {
          playerData.ChangeCurrency(cType, -cCount);
          // The callback captures this local carArchive, so the increment applies to the object
          // taken from GetCarArchive before Pay was called.
          carArchive.CountIndex++;
          playerData.RefreshCar(carArchive);
          carData.RefreshCar(carArchive);

          // Mirrors the new index into the menu's character list so that the displayed character
          // shows the upgraded car.
          menuState.CharacterArchiveObjList[menuState.CharacterIndex].CountIndex = carArchive.CountIndex;
          menuState.RefreshCurrentCharacter();
        }
      });
    }
  }

  /// <summary>
  /// Same flow as the Count upgrade, applied to TopSpeedIndex, with config slots 14–16 for the
  /// levels, price types and amounts.
  /// </summary>
  private void UIGaragePanel_OnBtAttrTopSpeedUpgrade()
  {
    CarArchive carArchive;
    playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carArchive);
    var carCfg = CarCfg.GetCfg(carArchive.AssetID);

    List<float> attrTopSpeeds = (List<float>)carCfg[14];
    List<int> attrTopSpeedArchivePriceTypes = (List<int>)carCfg[15];
    List<int> attrTopSpeedArchivePriceCounts = (List<int>)carCfg[16];
    if (attrTopSpeeds.Count > carArchive.TopSpeedIndex) {
      // 通过金钱直接购买
      int costType = attrTopSpeedArchivePriceTypes[carArchive.TopSpeedIndex];
      int costCount = attrTopSpeedArchivePriceCounts[carArchive.TopSpeedIndex];
      Game.App.Pay(costType, costCount, (bool success, int cType, int cCount) => {
        if (success) {
          playerData.ChangeCurrency(cType, -cCount);
          carArchive.TopSpeedIndex++;
          playerData.RefreshCar(carArchive);
          carData.RefreshCar(carArchive);

          menuState.CharacterArchiveObjList[menuState.CharacterIndex].TopSpeedIndex = carArchive.TopSpeedIndex;
          menuState.RefreshCurrentCharacter();
        }
      });
    }
  }

  /// <summary>
  /// Only the "on" edge is handled; the toggle group turns the other tab off, and that tab's
  /// handler ignores it.
  /// </summary>
  private void UIGaragePanel_OnTgTuning(bool isOn)
  {
    if (isOn == true) {
      _objPaintColor.SetActive(false);
      _objAttribute.SetActive(true);
    }
  }

  /// <summary>
  /// Switches to the paint tab and shows the paint price of the current car from its config.
  /// </summary>
  private void UIGaragePanel_OnTgPaintColor(bool isOn)
  {
    if (isOn == true) {
      if (_objAttribute.activeSelf) {
        _objAttribute.SetActive(false);
      }
      _objPaintColor.SetActive(true);
      CarArchive carArchive;
      playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carArchive);
      var carCfg = CarCfg.GetCfg(carArchive.AssetID);
      _cwPaintColorBuy.Refresh((int)carCfg[(int)CarCfg.Key.PaintColor_CurrencyType], (int)carCfg[(int)CarCfg.Key.PaintColor_CurrencyCount]);
    }
  }

  private void UIGaragePanel_OnColorChanged(Color color)
  {
    // Pure black (r, g and b all 0) is ignored, so no buy button appears for it.
    if (color.r == 0 && color.g == 0 && color.b == 0) {
      return;
    }
    // Needs a spawned character model; without one, a colour change does nothing.
    if (menuState.CpCharacter != null) {
      CarArchive carArchive;
      playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carArchive);
      var carCfg = CarCfg.GetCfg(carArchive.AssetID);

      _objPaintColorBtBuy.SetActive(true);
      _cwPaintColorBuy.Refresh((int)carCfg[(int)CarCfg.Key.PaintColor_CurrencyType], (int)carCfg[(int)CarCfg.Key.PaintColor_CurrencyCount]);
    }
  }

  /// <summary>
  /// Steps back through the car list with wrap-around; with 4 entries, index 0 goes to 3.
  /// </summary>
  private void UIGaragePanel_OnBtLeft()
  {
    menuState.CharacterIndex--;
    if (menuState.CharacterIndex < 0) {
      menuState.CharacterIndex = menuState.CharacterArchiveObjList.Count - 1;
    }
    SwitchCar();
  }

  /// <summary>
  /// Steps forward with wrap-around; with 4 entries, index 3 goes back to 0.
  /// </summary>
  private void UIGaragePanel_OnBtRight()
  {
    menuState.CharacterIndex++;
    if (menuState.CharacterIndex > menuState.CharacterArchiveObjList.Count - 1) {
      menuState.CharacterIndex = 0;
    }
    SwitchCar();
  }

  /// <summary>
  /// Shows the car at menuState.CharacterIndex. Unowned cars get a temporary archive that holds
  /// only the AssetID, so the refresh and model code still has data to work with.
  /// </summary>
  private void SwitchCar()
  {
    _tgMenuTuning.isOn = true;
    int carAssetID = menuState.CharacterArchiveObjList[menuState.CharacterIndex].AssetID;
    CarArchive carArchive;
    playerData.GetCarArchive(carAssetID, out carArchive);
    if (carArchive == null) {
      carArchive = new CarArchive();
      carArchive.AssetID = carAssetID;
    }

    var carCfg = CarCfg.GetCfg(carAssetID);
    RefreshTitle(carArchive, carCfg);
    RefreshUnlockBuy(carArchive, carCfg);
    RefreshAttribute(carArchive, carCfg);

    // Swaps the 3D model; the completion callback is left empty.
    menuState.SwitchCarModel(carArchive, () => {});

    // Pushes the archive into CarData so that later RefreshData calls and notifications redraw
    // this car.
    carData.RefreshCar(carArchive);

    int carArchiveIndex = 0;
    // The player's car selection changes only when the browsed car is owned.
    if (playerData.HasCar(carArchive.AssetID, out carArchiveIndex)) {
      playerData.ChangeCarSelection(carArchive.AssetID);
    } else {
      _tgMenuTuning.isOn = true;
    }

    menuState.CpCharacter.Anim.PlayAnim(idleIndex);
    // Cycles the idle animation: 3, 4, 5, 6, then, after the increment reaches 7, a random value
    // from Random.Range(3, 7), which is 3–6 because the integer maximum is exclusive.
    idleIndex++;
    if (idleIndex >= 7) {
      idleIndex = Random.Range(3, 7);
    }
  }

  private void UIGaragePanel_OnBtBack()
  {
    // Resets the tab to tuning so that the next visit starts on the attribute view.
    _tgMenuTuning.isOn = true;

    Game.UIPanelMgr.HidePanel(UIGaragePanel.ID);
    Game.UIPanelMgr.ShowPanel(UIMainMenuPanel.ID);
  }

  private void UIGaragePanel_OnBtStart()
  {
    // Hides every panel before the play state starts.
    Game.UIPanelMgr.HideAllPanel();
    Game.App.ChangeState(PlayState.ID);
  }

  /// <summary>
  /// Buys the car currently browsed in the menu. The new CarArchive starts from that entry's
  /// upgrade indices and paint colour.
  /// </summary>
  private void UIGaragePanel_OnUnlockBuyCar()
  {
    // 操作user数据
    CarArchiveObject carArchiveObj = menuState.CharacterArchiveObjList[menuState.CharacterIndex];
    CarArchive carArchive = new CarArchive();
    carArchive.AssetID = carArchiveObj.AssetID;
    carArchive.CountIndex = carArchiveObj.CountIndex;
    carArchive.TopSpeedIndex = carArchiveObj.TopSpeedIndex;
    carArchive.PaintColorIndex = carArchiveObj.PaintColorIndex;
    carArchive.PaintColor_r = carArchiveObj.PaintColor_r;
    carArchive.PaintColor_g = carArchiveObj.PaintColor_g;
    carArchive.PaintColor_b = carArchiveObj.PaintColor_b;

    var carCfg = CarCfg.GetCfg(carArchive.AssetID);
    // Players at or above the required level pay with config slots 6 and 7; below it they pay with
    // slots 4 and 5.
    if (playerData.Archive.Lv >= (int)carCfg[3]) {
      // 判断使用何种Currency
      int costType = (int)carCfg[6];
      int costCount = (int)carCfg[7];
      // 通过货币、金额判断可不可以购买
      Game.App.Pay(costType, costCount, (bool success, int ctype, int ccount) => {
        if (success) {
          // IAP purchases deduct no in-game currency; the other currency types deduct the amount
          // that Pay reports.
          if (costType != (int)CurrencyType.IAP) {
            playerData.ChangeCurrency(ctype, -ccount);
          }
          // Grants the first paint colour only, with one flag per colour in config slot 8, as
          // RefreshUnlockBuy does for free cars.
          carArchive.PaintColorHads.Add(1);
          List<Color> paintColors = (List<Color>)carCfg[8];
          for (int i = 1; i < paintColors.Count; i++) {
            carArchive.PaintColorHads.Add(0);
          }

          playerData.RefreshCar(carArchive);
          carData.RefreshCar(carArchive);
        }
      });
    } else {
      // 判断使用何种Currency
      int costType = (int)carCfg[4];
      int costCount = (int)carCfg[5];
      // 通过货币、金额判断可不可以购买
      Game.App.Pay(costType, costCount, (bool success, int ctype, int ccount) => {
        if (success) {
          if (costType != (int)CurrencyType.IAP) {
            playerData.ChangeCurrency(ctype, -ccount);
          }
          carArchive.PaintColorHads.Add(1);
          List<Color> paintColors = (List<Color>)carCfg[8];
          for (int i = 1; i < paintColors.Count; i++) {
            carArchive.PaintColorHads.Add(0);
          }

          playerData.RefreshCar(carArchive);
          carData.RefreshCar(carArchive);
        }
      });
    }
  }
}
