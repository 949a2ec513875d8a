// Stand-in for the AdMob ad provider (banner, interstitial, rewarded video) that Startup registers:
// every ad is ready, and a rewarded video reports watched to the end (0) a second later.
using System;
using UnityEngine;
using Base;

public class AdMobADS : ADS
{
    public static int ID = 1007208844;

    public AdMobADS() : base(ID)
    {
    }

    public override void StartRequest()
    {
        Debug.Log("[AdMobADS] request banner " + _adsMgr.RequestBannerOn + ", interstitial " + _adsMgr.RequestInterstitialOn
            + ", rewarded video " + _adsMgr.RequestRewardedVideoOn);
    }

    public override bool IsBannerAdReady
    {
        get
        {
            return true;
        }
    }

    public override bool IsInterstitialAdReady
    {
        get
        {
            return true;
        }
    }

    public override bool IsRewardedVideoAdReady
    {
        get
        {
            return true;
        }
    }

    public override void PlayBannerAd()
    {
        Debug.Log("[AdMobADS] banner " + _adsMgr.BannerWidth + "x" + _adsMgr.BannerHeight + " " + _adsMgr.BannerPos);
    }

    public override void StopBannerAd()
    {
        Debug.Log("[AdMobADS] banner stopped");
    }

    public override void PlayInterstitialAd()
    {
        Debug.Log("[AdMobADS] interstitial");
    }

    public override void PlayRewardedVideoAd(Action<int> callback)
    {
        base.PlayRewardedVideoAd(callback);
        Debug.Log("[AdMobADS] rewarded video");

        Utility.WaitForTime(1.0f, ar =>
        {
            if (null != callback)
            {
                callback(0);
            }
        }, this);
    }
}
