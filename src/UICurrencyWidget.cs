/*
 * Shows an amount, grouped by commas, and an inline sprite tag numbered by the currency type in a
 * TextMeshPro label found under a root; Init must run before Refresh.
 */
using DG.Tweening;
using static Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICurrencyWidget
{
	public GameObject GO;
	private TextMeshProUGUI _txCurrency;

	public UICurrencyWidget()
	{

	}

	public void Init(Transform root)
	{
		GO = root.gameObject;

		var tf = root.Find("Text");
		if (tf != null)
		{
			_txCurrency = tf.GetComponent<TextMeshProUGUI>();
		}
	}
	
	public void Refresh(int currencyType, int currencyCount)
	{
		// The amount splits into groups of three digits: 1234567 gives 1, 234 and 567 and prints
		// 1,234,567, while 5007 prints 5,007.
		var million = (int) Mathf.Floor(currencyCount / 1000000);
        var thousand = (int) Mathf.Floor((currencyCount % 1000000) / 1000);
        var single = (currencyCount % 1000);
        var curStr = string.Empty;
        if (million >= 1)
        {
            curStr = string.Format("{0:D},{1:D3},{2:D3}", million, thousand, single);
        }
        else if (thousand >= 1)
        {
            curStr = string.Format("{0:D},{1:D3}", thousand, single);
        }
        else
        {
            curStr = string.Empty + currencyCount;
        }

        _txCurrency.text = curStr + " " + "<sprite=" + currencyType + ">";
    }
}
