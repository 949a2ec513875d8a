/*
 * Drives one store entry. Init looks up the child objects, player data and panels, and wires a
 * click on the root button. RefreshCfgInfo fills the title, price style and sale from a config
 * row, and RefreshProductInfo sets the icon and price text; it reads StoreCfgInfo, so
 * RefreshCfgInfo must run first. Clicking a money entry starts an in-app purchase that grants the
 * bought currency or turns ads off on success, and every outcome is reported to the store panel.
 */
using System;
using System.Collections.Generic;
using Base;
using DG.Tweening;
using static Game;
using UnityEngine;
using UnityEngine.UI;

public class UIStoreItemWidget
{
	public int StoreID;
	public IDictionary<int, object> StoreCfgInfo;

	public UICurrencyWidget CwTitle = new UICurrencyWidget();
	private GameObject _objTxTitle;
	private Text _txTitle;
	private GameObject _objCwTitle;

	private Text _txDesc;
	private Image _imDescIcon;

	private GameObject _objSale;
	private Text _txSale;

	private GameObject _objPrice;
	private Text _txPrice;
	private GameObject _objPriceADS;

	private IAPManager.Product ProductInfo;

	private PlayerData playerData;
	private UICommonPanel commonPanel;
	private UIStorePanel storePanel;

	public void Init(Transform root)
	{
		// Each lookup runs only while its field is null, so calling Init again reuses the cached
		// objects.
		if (playerData == null)
			playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);

		if (commonPanel == null)
			commonPanel = (UICommonPanel)UIPanelMgr.GetPanel(UICommonPanel.ID);

		if (storePanel == null)
			storePanel = (UIStorePanel)UIPanelMgr.GetPanel(UIStorePanel.ID);

		_objTxTitle = root.Find("Title/Text").gameObject;
		_txTitle = _objTxTitle.GetComponent<Text>();
		_objCwTitle = root.Find("Title/Currency").gameObject;
		CwTitle.Init(root.Find("Title/Currency"));

		_txDesc = root.Find("Desc/Text").GetComponent<Text>();
		_imDescIcon = root.Find("Desc/Icon").GetComponent<Image>();

		_objSale = root.Find("Desc/Sale").gameObject;
		_txSale = _objSale.transform.Find("Text").GetComponent<Text>();

		_objPrice = root.Find("Price").gameObject;
		_txPrice = root.Find("Price/Text").GetComponent<Text>();
		_objPriceADS = root.Find("Price-ADS").gameObject;

		var btPurchase = root.GetComponent<Button>();
		btPurchase.onClick.AddListener(UIStoreItemWidget_OnBtClick);
	}

	public void RefreshCfgInfo(IDictionary<int, object> storeCfgInfo)
	{
		StoreCfgInfo = storeCfgInfo;

		StoreID = (int)StoreCfgInfo[(int)StoreCfg.Key.StoreID];

		// Type 3 shows a localized text title whose id is stored as a string. Any other type goes
		// to the currency widget, where the type also picks the sprite.
		if ((int)StoreCfgInfo[(int)StoreCfg.Key.Store_Type] == 3)
		{
			_objTxTitle.SetActive(true);
			_objCwTitle.SetActive(false);

			var packTitleID = int.Parse((string)StoreCfgInfo[(int)StoreCfg.Key.Store_Title]);
			_txTitle.text = LocalizationCfg.GetContent(packTitleID);
		}
		else
		{
			_objTxTitle.SetActive(false);
			_objCwTitle.SetActive(true);
			CwTitle.Refresh((int)StoreCfgInfo[(int)StoreCfg.Key.Store_Type], (int)StoreCfgInfo[(int)StoreCfg.Key.Store_Count]);
		}

		// A currency type other than these two leaves both price objects as they were.
		if ((int)StoreCfgInfo[(int)StoreCfg.Key.CurrencyType] == (int)StoreConfig.BuyType.Money)
		{
			_objPrice.SetActive(true);
			_objPriceADS.SetActive(false);
		}
		else if ((int)StoreCfgInfo[(int)StoreCfg.Key.CurrencyType] == (int)StoreConfig.BuyType.WatchADS)
		{
			_objPrice.SetActive(false);
			_objPriceADS.SetActive(true);
		}

		if ((int)StoreCfgInfo[(int)StoreCfg.Key.Sale] == 0)
		{
			_objSale.SetActive(false);
		}
		else
		{
			_objSale.SetActive(true);
			string strSale = LocalizationCfg.GetContent(4006);
			// The value is written between a percent sign and a zero, so Sale 3 shows %30.
			_txSale.text = string.Format("%{0}0", (int)StoreCfgInfo[(int)StoreCfg.Key.Sale]);
		}
	}

	public void RefreshProductInfo(IAPManager.Product productInfo)
	{
		if (storePanel == null)
			storePanel = (UIStorePanel)UIPanelMgr.GetPanel(UIStorePanel.ID);

		if (storePanel != null)
		{
			var skuID = (string) StoreCfgInfo[(int)StoreCfg.Key.SKU_ID];
			// The icon key is the text after the last dot, so a.b.gold gives gold. With no dot,
			// LastIndexOf returns -1 and the whole id is used.
			var strKey = skuID.Substring(skuID.LastIndexOf('.') + 1);
			_imDescIcon.sprite = storePanel.SpriteList_Item.GetSprite(strKey);
		}

		ProductInfo = productInfo;
		
		// A null product shows N/A instead of a price.
		if (ProductInfo != null)
		{
			_txPrice.text = ProductInfo.Price;
		}
		else
		{
			_txPrice.text = "N/A";
		}
	}

	private void UIStoreItemWidget_OnBtClick()
	{
		var curSkuID = (string)StoreCfgInfo[4];

		if ((int)StoreCfgInfo[6] == (int)StoreConfig.BuyType.Money)
		{
			// The waiting dialog stays up until the purchase callback, which clears it for every
			// response code.
			commonPanel.ToggleWaitingDlg(true, LocalizationCfg.GetContent(4003));
			Core.IAPMgr.Purchase(GlobalSetting.IAP_ID, curSkuID, (int responseCode, string skuID) =>
			{
				if (responseCode == IAPManager.ResponseCode.RESULT_OK)
				{
					// The grant is looked up from the sku id that the purchase reports, while the
					// ads check below compares the id that was clicked.
					var storeID = StoreCfg.GetStoreIDWithSkuID(skuID);
					var storeCfg = StoreCfg.GetCfg(storeID);

					var type = (int)storeCfg[1];
					if (type == (int) StoreConfig.CurrencyType.Silver
					    || type == (int) StoreConfig.CurrencyType.Gold
					    || type == (int) StoreConfig.CurrencyType.Diamond)
					{
						playerData.ChangeCurrency((int)storeCfg[1], (int)storeCfg[3]);
					}

					if (curSkuID == (string)GlobalSetting.RemoveAds_SkuID)
					{
						playerData.ToggleADS(false);
					}
				}
				else if (responseCode == IAPManager.ResponseCode.RESULT_USER_CANCELED
				         || responseCode == 4)
				{
					commonPanel.ShowMessageBoxDlg1(ret =>
					{

					}, string.Empty, LocalizationCfg.GetContent(4002), LocalizationCfg.GetContent(2001));
				}

				commonPanel.ToggleWaitingDlg(false, string.Empty);

				if (storePanel == null)
					storePanel = (UIStorePanel)UIPanelMgr.GetPanel(UIStorePanel.ID);

				storePanel.InAppPurchaseCallback(responseCode == IAPManager.ResponseCode.RESULT_OK);

			});
		}
		else if ((int)StoreCfgInfo[6] == (int)StoreConfig.BuyType.WatchADS)
		{
		}

	}
}
