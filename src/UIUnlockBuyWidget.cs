/*
 * Shows a shop item's panel. Init finds its parts by child paths under a root transform.
 * RefreshData hides the panel for an owned item, or shows either the buy price or a locked state
 * with the unlock level and unlock price. Init must run before RefreshLanguage or RefreshData,
 * because both use the text fields that Init looks up.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUnlockBuyWidget
{
public GameObject Obj;
public Text TxName;//装备名称
public GameObject ObjUnlock;//未解锁
public Text TxUnlock;
public Text TxUnlockLevel;//未解锁是解锁关卡
public UICurrencyWidget Cw = new UICurrencyWidget();//购买是货币类型
public Text TxPrice;//现金购买时显示的价格

/// <summary>
/// Each child path must exist exactly as written. If one is missing, Find returns null and the
/// chained call throws.
/// </summary>
public void Init(Transform root)
{
    Obj = root.gameObject;
    TxName = root.Find("Name/Text").GetComponent<Text>();
    ObjUnlock = root.Find("Unlock").gameObject;
    TxUnlock = root.Find("Unlock/Text-Unlock").GetComponent<Text>();
    TxUnlockLevel = root.Find("Unlock/Text-Unlock/Text-Level").GetComponent<Text>();
    Cw.Init(root.Find("Currency"));
    TxPrice = root.Find("Text-Price").GetComponent<Text>();
}

public void RefreshLanguage()
{
    TxUnlock.text = LocalizationCfg.GetContent(2009);
}

public void RefreshData(int unlockPlayerLevel, int unlockCurrencyType, string unlockCurrencyCount, int buyCurrencyType, string buyCurrencyCount, int playerLevel, bool had)
{
    if (had)
    {
        Obj.SetActive(false);
        return;
    }
    Obj.SetActive(true);
    // For example, playerLevel 5 with unlockPlayerLevel 5 counts as unlocked and shows the buy
    // price, while playerLevel 4 shows the lock with level 5.
    if (playerLevel >= unlockPlayerLevel)//大于等于解锁等级
    {
        TxName.text = LocalizationCfg.GetContent(2008);
        ObjUnlock.SetActive(false);
        // The IAP type puts the count string into TxPrice as it is, so it may hold any text. Any other
        // type goes through int.Parse, which throws on non-numeric text.
        if (buyCurrencyType == (int)CurrencyType.IAP)
        {
            Cw.GO.SetActive(false);
            TxPrice.gameObject.SetActive(true);
            TxPrice.text = buyCurrencyCount;
        }
        else
        {
            Cw.GO.SetActive(true);
            TxPrice.gameObject.SetActive(false);
            Cw.Refresh(buyCurrencyType, int.Parse(buyCurrencyCount));
        }
    }
    else
    {
        TxName.text = LocalizationCfg.GetContent(2009);
        ObjUnlock.SetActive(true);
        TxUnlockLevel.text = string.Empty + unlockPlayerLevel;
        if (unlockCurrencyType == (int)CurrencyType.IAP)
        {
            Cw.GO.SetActive(false);
            TxPrice.gameObject.SetActive(true);
            TxPrice.text = unlockCurrencyCount;
        }
        else
        {
            Cw.GO.SetActive(true);
            TxPrice.gameObject.SetActive(false);
            Cw.Refresh(unlockCurrencyType, int.Parse(unlockCurrencyCount));
        }
    }
}
}
