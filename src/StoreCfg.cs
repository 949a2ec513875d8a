/*
 * Reads the store table from Config/Store.csv and answers lookups by store ID, by SKU ID, or by
 * store type plus an amount. Init must run before any lookup. GetIDs and GetCfg use TryParse, so
 * malformed numeric cells become 0 instead of throwing.
 */
using System.Collections;
using System.Collections.Generic;
using Base;

public static class StoreCfg
{
    public enum Key
    {
        StoreID,
        Store_Type,
        Store_Title,
        Store_Count,
        SKU_ID,
        SKU_Type,
        CurrencyType,
        CurrencyCount,
        Sale
    }

    static string ConfigFile = "Config/Store.csv";
    static List<List<string>> _content;

    public static void Init()
    {
		_content = CSVHelper.ReadCSVCache(ConfigFile);
    }

    public static List<int> GetIDs()
    {
        List<int> ids = new List<int>();
        for (int i = 2; i < _content.Count; i++)
        {
            int id = -1;
            // Rows whose StoreID does not parse are left out of the result.
            if(int.TryParse(_content[i][(int)Key.StoreID], out id))
            {
                ids.Add(id);
            }
        }

        return ids;
    }

    /// <summary>
    /// Returns an empty dictionary when no row matches. CurrencyCount is stored as a float, and
    /// SKU_ID and Store_Title as strings, so callers must cast each entry to the matching type.
    /// </summary>
    public static IDictionary<int, object> GetCfg(int id)
    {
        IDictionary<int, object> cfg = new Dictionary<int, object>();
        int index = -1;
        for (int i = 2; i < _content.Count; i++)
        {
            int curRowID;
            int.TryParse(_content[i][(int)Key.StoreID], out curRowID);
            if (id == curRowID)
            {
                index = i;
                break;
            }
        }
        if (index >= 0)
        {
            int storeID;
            int.TryParse(_content[index][(int)Key.StoreID], out storeID);
            cfg[(int)Key.StoreID] = storeID;

            int storeType;
            int.TryParse(_content[index][(int)Key.Store_Type], out storeType);
            cfg[(int)Key.Store_Type] = storeType;

            cfg[(int)Key.Store_Title] = _content[index][(int)Key.Store_Title];
            
            int storeCount;
            int.TryParse(_content[index][(int)Key.Store_Count], out storeCount);
            cfg[(int)Key.Store_Count] = storeCount;

            cfg[(int)Key.SKU_ID] = _content[index][(int)Key.SKU_ID];

            int skuType;
            int.TryParse(_content[index][(int)Key.SKU_Type], out skuType);
            cfg[(int)Key.SKU_Type] = skuType;

            int currencyType;
            int.TryParse(_content[index][(int)Key.CurrencyType], out currencyType);
            cfg[(int)Key.CurrencyType] = currencyType;

            int saleOn;
            float currencyCount;
            float.TryParse(_content[index][(int)Key.CurrencyCount], out currencyCount);
            cfg[(int)Key.CurrencyCount] = currencyCount;
            int.TryParse(_content[index][(int)Key.Sale], out saleOn);
            cfg[(int)Key.Sale] = saleOn;
        }

        return cfg;
    }

    /// <summary>
    /// 通过sku取得storeID
    /// </summary>
    /// <returns>The store ID with SkuID.</returns>
    /// <param name="skuID">Product ID</param>
    public static int GetStoreIDWithSkuID(string skuID)
    {
        // -1 means no row has this SKU. A matching row whose StoreID does not parse yields 0,
        // since TryParse sets its out value to 0 on failure.
        int cfg = -1;
        for (int i = 2; i < _content.Count; i++)
        {
            string curRowSkuID = _content[i][(int)Key.SKU_ID];
            if (skuID == curRowSkuID)
            {
                int.TryParse(_content[i][(int)Key.StoreID], out cfg);
                break;
            }
        }
       
        return cfg;
    }

    /// <summary>
    /// 通过store总类型以及当前类型下的currenty数量获取skuID以及currenty数量(请确保已经按照currenty数量从小到大排序)
    /// </summary>
    /// <returns>The store ID with store count.</returns>
    /// <param name="storeType">Store type.</param>
    /// <param name="storeCount">Store count.</param>
    /// <param name="curStoreCount">Current store count.</param>
    public static string GetSkuIDWithStoreCount(int storeType, int storeCount, out int curStoreCount)
    {
        string cfg = string.Empty;
        curStoreCount = 0;

        // Only the Copper, Silver and Gold store types are searched. Any other type returns an
        // empty SKU with curStoreCount 0.
        if(storeType != (int)StoreUI.StoreType.Copper && storeType != (int)StoreUI.StoreType.Silver && storeType != (int)StoreUI.StoreType.Gold)
        {
            return cfg;
        }

        // Row 0 is never a data row, so an index left at 0 marks no match for the check below.
        int index = 0;
        for (int i = 2; i < _content.Count; i++)
        {
            int currency;
            int.TryParse(_content[i][(int)Key.Store_Type], out currency);
            int curCount;
            int.TryParse(_content[i][(int)Key.Store_Count], out curCount);
            // The first row of the type whose Store_Count is strictly greater than storeCount
            // wins. With Gold rows of 100, 500 and 1200 and storeCount 300, the 500 row is chosen;
            // with storeCount 1200 no row qualifies.
            if(currency == storeType && curCount > storeCount)
            {
                index = i;
                break;
            }
        }
        if (index >= 2)
        {
            cfg = _content[index][(int)Key.SKU_ID];
            // Unlike the search, int.Parse here throws if the cell is malformed.
            curStoreCount = int.Parse(_content[index][(int)Key.Store_Count]);
        }

        return cfg;
    }
}
