/*
 * Holds the game's tuning values as mutable static fields with no logic, so any code can read
 * them, and since none is const or readonly, a runtime change is seen by every reader.
 */
using UnityEngine;

/// <summary>
/// 全局配置
/// </summary>
public static class GlobalSetting
{
    /// <summary>
    /// These three ad slots share one ID value; changing one leaves the other two as they are.
    /// </summary>
    public static int ADS_Banner_ID = 1007208844;
    public static int ADS_Interstitial_ID = 1007208844;
    public static int ADS_RewardedVideo_ID = 1007208844;
    public static int ADS_RewardedVideo1_ID = 1008635451;
    public static int IAP_ID = 1240442146;
    /// <summary>
    /// Unassigned, so it stays null until code sets it.
    /// </summary>
    public static string RemoveAds_SkuID;
    public static int RemoveAds_StoreID = 16;


    public static float Countdown = 120; //全局倒计时

    public static float NPCTopSpeed = 0.5f;  
    public static float PlayerInitSpeed = 1;
    public static int DefaultMode = 2; // 默认难度 normal

    public static float ComboDuration = 6;	//连击持续6秒
    public static float DieDuration = 0.5f;	//死亡延迟后才结算
    public static float InvincibleDuration = 3;	//死亡复活后的无敌持续时间

    public static float RebirthPassCountdownAdd = 10; //复活视频倒计时增加秒数

    public static float OverDlgCountdown = 3;  //游戏结束倒计时（没有看奖励宝箱视频时）

    /// <summary>
    /// Unassigned item-type fields here and below start at 0, while their counts are set.
    /// </summary>
    public static int RebirthPayType;	//复活消耗物品类型 
    public static int RebirthPayCount = 500;

    public static int RankNO1RewardType;    //第一名奖励物品类型
    public static int RankNO1RewardCount = 30;
	public static int RankNO2RewardType;    //第二名奖励物品类型
    public static int RankNO2RewardCount = 20;
	public static int RankNO3RewardType;    //第三名奖励物品类型
    public static int RankNO3RewardCount = 10;
	public static int RankNOxRewardType;    //第四名,第五名奖励物品类型
    public static int RankNOxRewardCount = 1;
	public static int ExtraRewardType;		//额外宝箱奖励物品类型
    public static int ExtraRewardCount = 40;
   
}
