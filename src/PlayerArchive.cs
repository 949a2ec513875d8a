/*
 * Serializable save record of one player: level and experience, top score, three currencies, the
 * ad flag, the current car and each owned car's archive as bytes, plus lists of timestamps, a
 * video reward time and index, and lists of map and mode IDs.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerArchive
{
    public string Nickname = string.Empty;
    public int Lv = 1;
    public int Exp;
    public int TopScore;

    public int CurrencyCopper;
    public int CurrencySilver;
    public int CurrencyGold;

    public bool HasAds = true;

    public int CurrentCarAssetID;
    // Each owned car's CarArchive, serialized
    public List<byte[]> CarArchiveStrings = new List<byte[]>();
    public float CarRating;

    public List<long> SignOnTimes = new List<long>();
    public long VideoRewardGetTime;
    public int VideoRewardIndex;

    public List<int> GameMapIDs = new List<int>();
    public List<int> GameModeIDs = new List<int>();
}
