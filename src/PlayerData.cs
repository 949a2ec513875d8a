/*
 * Owns the player's save: currency, level, sign-ons, owned cars, and unlocked modes and maps.
 * Every mutator edits the PlayerArchive, calls Notify, then saves it under "savename". Cars are
 * kept as serialized CarArchive byte arrays. Lookups deserialize each array in turn until the
 * asset ID matches, so HasCar and GetCarArchive cost one deserialization per stored car before the
 * match.
 */
using System;
using Base;

public class PlayerData : Data
{
    public static int ID = 652280336;

    public PlayerArchive Archive;

    public string SaveKey = "savename";

    public PlayerData() : base(ID)
    {
    }

    /// <summary>
    /// Times are appended as DateTime.ToBinary values, which keep the DateTimeKind, and are read
    /// back with FromBinary.
    /// </summary>
    public void SignOn(DateTime dateTime)
    {
        long curTime = dateTime.ToBinary();
        Archive.SignOnTimes.Add(curTime);
        Notify();
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

    public DateTime GetLastSignOnTime()
    {
        // With no sign-on recorded, the current time is returned.
        DateTime lastSignOnTime = DateTime.Now;
        if (Archive.SignOnTimes.Count > 0)
        {
            long lastSignOnTimeLong = Archive.SignOnTimes[Archive.SignOnTimes.Count - 1];
            lastSignOnTime = DateTime.FromBinary(lastSignOnTimeLong);
        }

        return lastSignOnTime;
    }

    /// <summary>
    /// Stores the claim time as a binary DateTime along with the index of the reward claimed.
    /// </summary>
    public void GetVideoReward(DateTime checkTime, int index)
    {
        Archive.VideoRewardGetTime = checkTime.ToBinary();
        Archive.VideoRewardIndex = index;
        Notify();
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

    public void SetExpLv(int exp, int lv)
    {
        Archive.Exp = exp;
        Archive.Lv = lv;
        Notify();
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

    public void ToggleADS(bool on)
    {
        Archive.HasAds = on;
        Notify();
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

    /// <summary>
    /// Returns false with needCount set to the shortfall, so 30 copper against a cost of 50 gives
    /// needCount 20. An unrecognised currency type is allowed with needCount 0.
    /// </summary>
    public bool CheckCurrency(int currencyType, int currencyCount, out int needCount)
    {
        bool allow = true;
        needCount = 0;

        if(currencyType == (int)CurrencyType.Copper)
        {
            if(Archive.CurrencyCopper < currencyCount)
            {
                allow = false;
                needCount = currencyCount - Archive.CurrencyCopper;
            }
        }
        else if(currencyType == (int)CurrencyType.Silver)
        {
            if(Archive.CurrencySilver < currencyCount)
            {
                allow = false;
                needCount = currencyCount - Archive.CurrencySilver;
            }
        }
        else if(currencyType == (int)CurrencyType.Gold)
        {
            if(Archive.CurrencyGold < currencyCount)
            {
                allow = false;
                needCount = currencyCount - Archive.CurrencyGold;
            }
        }

        return allow;
    }

    /// <summary>
    /// currencyCount is a signed delta, so spending passes a negative value. An unrecognised type
    /// changes nothing but still notifies and saves.
    /// </summary>
    public void ChangeCurrency(int currencyType, int currencyCount)
    {
        if (currencyType == (int)CurrencyType.Copper)
        {
            Archive.CurrencyCopper += currencyCount;
        }
        else if (currencyType == (int)CurrencyType.Silver)
        {
            Archive.CurrencySilver += currencyCount;
        }
        else if (currencyType == (int)CurrencyType.Gold)
        {
            Archive.CurrencyGold += currencyCount;
        }

        Notify();
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

    public void ChangeCarSelection(int carAssetID)
    {
        Archive.CurrentCarAssetID = carAssetID;
        Notify();
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

    /// <summary>
    /// Inserts or replaces the car's serialized archive and makes it the current car. It raises the
    /// stored CarRating only if this car scores higher, so the rating never drops here.
    /// </summary>
    public void RefreshCar(CarArchive carArchive)
    {
        // Get the current Car archive
        CarArchive curArchive = null;
        int index = GetCarArchive(carArchive.AssetID, out curArchive);

        // Seiralize
        byte[] serializeBytes = Utility.Serialize<CarArchive>(carArchive);
        // A non-null curArchive means index points at the existing entry, which is overwritten in
        // place.
        if (curArchive != null)
        {
            Archive.CarArchiveStrings[index] = serializeBytes;
        }
        else
        {
            Archive.CarArchiveStrings.Add(serializeBytes);
        }

        Archive.CurrentCarAssetID = carArchive.AssetID;
        float rating = CarCfg.GetRating(carArchive);
        if (rating > Archive.CarRating)
        {
            Archive.CarRating = rating;
        }
        Notify();
        // Save
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

    /// <summary>
    /// Notifies and saves even when the car is not owned.
    /// </summary>
    public void RemoveCar(int carAssetID)
    {
        int index = -1;
        bool has = HasCar(carAssetID, out index);
        if (has)
        {
            Archive.CarArchiveStrings.RemoveAt(index);
        }

        Notify();
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

    /// <summary>
    /// index stays -1 when no stored car has the ID.
    /// </summary>
    public bool HasCar(int carAssetID, out int index)
    {
        bool has = false;
        index = -1;
        for (int i = 0; i < Archive.CarArchiveStrings.Count; ++i)
        {
            byte[] archiveArray = Archive.CarArchiveStrings[i];
            CarArchive carArchive = App.UnSerialize<CarArchive>(archiveArray);
            if (carAssetID == carArchive.AssetID)
            {
                index = i;
                has = true;
                break;
            }
        }

        return has;
    }

    public int GetCarArchive(int carAssetID, out CarArchive carArchive)
    {
        carArchive = null;
        if (Archive == null) { return -1; }
        int index = -1;
        bool has = HasCar(carAssetID, out index);
        if (!has) { return -1; }

        byte[] archiveArray = Archive.CarArchiveStrings[index];
        carArchive = App.UnSerialize<CarArchive>(archiveArray);

        return index;
    }

    /// <summary>
    /// Unlike HasCar, index stays 0 when the mode is absent, so callers must check the return value
    /// before using index.
    /// </summary>
    public bool HasGameMode(int modeID, out int index)
    {
        bool has = false;
        index = 0;
        for (int i = 0; i < Archive.GameModeIDs.Count; ++i)
        {
            int id = Archive.GameModeIDs[i];
            if (modeID == id)
            {
                index = i;
                has = true;
                break;
            }
        }

        return has;
    }

    /// <summary>
    /// Adding an ID that is already present leaves the list unchanged but still notifies and saves.
    /// </summary>
    public void AddGameMode(int modeID)
    {
        int index = 0;
        bool has = HasGameMode(modeID, out index);
        if (!has)
        {
            Archive.GameModeIDs.Add(modeID);
        }

        Notify();
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

    /// <summary>
    /// index stays 0 when the map is absent, as in HasGameMode.
    /// </summary>
    public bool HasGameMap(int mapID, out int index)
    {
        bool has = false;
        index = 0;
        for (int i = 0; i < Archive.GameMapIDs.Count; ++i)
        {
            int id = Archive.GameMapIDs[i];
            if (mapID == id)
            {
                index = i;
                has = true;
                break;
            }
        }

        return has;
    }

    /// <summary>
    /// Duplicate IDs are ignored, but the call still notifies and saves.
    /// </summary>
    public void AddGameMap(int mapID)
    {
        int index = 0;
        bool has = HasGameMap(mapID, out index);
        if (!has)
        {
            Archive.GameMapIDs.Add(mapID);
        }

        Notify();
        App.SaveArchive<PlayerArchive>(SaveKey, Archive);
    }

}
