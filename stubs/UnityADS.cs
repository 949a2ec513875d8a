// Stand-in for the Unity Ads provider (rewarded video) that Startup registers: the video is always
// ready and reports watched to the end (0) a second later.
using System;
using UnityEngine;
using Base;

public class UnityADS : ADS
{
    public static int ID = 1008635451;

    public UnityADS() : base(ID)
    {
    }

    public override bool IsRewardedVideoAdReady
    {
        get
        {
            return true;
        }
    }

    public override void PlayRewardedVideoAd(Action<int> callback)
    {
        base.PlayRewardedVideoAd(callback);
        Debug.Log("[UnityADS] rewarded video");

        Utility.WaitForTime(1.0f, ar =>
        {
            if (null != callback)
            {
                callback(0);
            }
        }, this);
    }
}
