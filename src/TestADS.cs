/*
 * Test ad provider registered under a fixed ID. Its banner, interstitial and video calls only
 * defer to the base class, rewarded video always reports ready, and rewarded playback reports back
 * through the stored callback.
 */
using System;
using Base;

public class TestADS : ADS
{
    public static int ID = 892833357;

    public TestADS() : base(ID)
    {
    }

    public override void OnRegister(ADSManager adsMgr)
    {
        base.OnRegister(adsMgr);
    }

    public override void OnUnregister()
    {
        base.OnUnregister();
    }

    public override void Update()
    {

    }

    public override void PlayBannerAd()
    {
        base.PlayBannerAd();
    }

    public override void StopBannerAd()
    {
        base.StopBannerAd();
    }

    public override void PlayInterstitialAd()
    {
        base.PlayInterstitialAd();
    }

    public override void PlayVideoAd()
    {
        base.PlayVideoAd();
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

        // Schedules a delegate with 1.0f and this. When it runs, it calls
        // _rewardedVideoAdPlayCallback with 0 if that field is set.
        Utility.WaitForTime(1.0f, delegate(AsyncResult ar)
        {
            if(null != _rewardedVideoAdPlayCallback)
            {
                _rewardedVideoAdPlayCallback(0);
            }
        }, this);
    }
}
