/*
 * Routes ad calls by an integer platform ID to registered ADS objects. ADSManager keeps one ADS
 * per ID in a dictionary; registering another with the same ID unregisters the old one first, and
 * each new one gets a reference back to the manager through OnRegister. StartRequest and Update go
 * out to every registered platform, while each Is...Ready and Play... call looks up a single ID
 * and reports not ready, or does nothing, when that ID is absent. The base ADS reports nothing
 * ready, plays nothing and only stores the rewarded-video callback.
 */
using System;
using System.Collections.Generic;

namespace Base
{
    //广告平台, 子类实现各个平台
    public class ADS
    {
        protected int _id;
        /// <summary>
        /// Set by OnRegister and cleared by OnUnregister, so it is null before registration and
        /// after this platform has been replaced.
        /// </summary>
        protected ADSManager _adsMgr;
        /// <summary>
        /// Stored by PlayRewardedVideoAd; the base class keeps it but never invokes it.
        /// </summary>
        protected Action<int> _rewardedVideoAdPlayCallback;

        public ADS(int id)
        {
            _id = id;
        }

        virtual public int Id
        {
            get
            {
                return _id;
            }
        }

        virtual public void OnRegister(ADSManager adsMgr)
        {
            _adsMgr = adsMgr;
        }

        virtual public void OnUnregister()
        {
            _adsMgr = null;
        }

        virtual public void Update()
        {
        }

        //按ADSManager的Request...On开始请求广告
        virtual public void StartRequest()
        {
        }

        virtual public bool IsBannerAdReady
        {
            get
            {
                return false;
            }
        }

        virtual public bool IsInterstitialAdReady
        {
            get
            {
                return false;
            }
        }

        virtual public bool IsRewardedVideoAdReady
        {
            get
            {
                return false;
            }
        }

        virtual public void PlayBannerAd()
        {
        }

        virtual public void StopBannerAd()
        {
        }

        virtual public void PlayInterstitialAd()
        {
        }

        virtual public void PlayVideoAd()
        {
        }

        //callback(0): 看完
        virtual public void PlayRewardedVideoAd(Action<int> callback)
        {
            // Only the latest callback is kept: a second call overwrites the first one's callback.
            _rewardedVideoAdPlayCallback = callback;
        }
    }

    //广告管理: 按ID选择广告平台
    public class ADSManager
    {
        public enum BannerAdPosition
        {
            Up,
            Down
        }

        //视频没有播放(没有此平台)
        private const int RewardedVideoNotPlayed = -1;

        public BannerAdPosition BannerPos = BannerAdPosition.Down;
        public int BannerWidth;
        public int BannerHeight;

        public bool RequestBannerOn;
        public bool RequestInterstitialOn;
        public bool RequestRewardedVideoOn;

        /// <summary>
        /// One platform per ID; an absent ID makes the Is...Ready getters return false and the
        /// Play... calls do nothing.
        /// </summary>
        private Dictionary<int, ADS> _ads = new Dictionary<int, ADS>();

        //同ID的平台被替换
        public void RegisterADS(ADS ads)
        {
            if (null == ads)
            {
                return;
            }

            ADS old;
            // The old platform drops its manager reference before it is overwritten; registering
            // the same instance twice calls OnUnregister and then OnRegister on it, so it ends up
            // registered.
            if (_ads.TryGetValue(ads.Id, out old))
            {
                old.OnUnregister();
            }

            _ads[ads.Id] = ads;
            ads.OnRegister(this);
        }

        public void StartRequest()
        {
            // Walks a copy of the values, so a platform's StartRequest may register or replace
            // platforms without breaking the dictionary enumeration.
            foreach (ADS ads in new List<ADS>(_ads.Values))
            {
                ads.StartRequest();
            }
        }

        public void Update()
        {
            // Same copy as in StartRequest, for registrations made from inside a platform's
            // Update.
            foreach (ADS ads in new List<ADS>(_ads.Values))
            {
                ads.Update();
            }
        }

        public bool IsBannerAdReady(int id)
        {
            ADS ads = GetADS(id);
            // Returns false, not an exception, when no platform has this ID.
            return null != ads && ads.IsBannerAdReady;
        }

        public void PlayBannerAd(int id)
        {
            ADS ads = GetADS(id);
            if (null != ads)
            {
                ads.PlayBannerAd();
            }
        }

        public bool IsInterstitialAdReady(int id)
        {
            ADS ads = GetADS(id);
            return null != ads && ads.IsInterstitialAdReady;
        }

        public void PlayInterstitialAd(int id)
        {
            ADS ads = GetADS(id);
            if (null != ads)
            {
                ads.PlayInterstitialAd();
            }
        }

        public bool IsRewardedVideoAdReady(int id)
        {
            ADS ads = GetADS(id);
            return null != ads && ads.IsRewardedVideoAdReady;
        }

        public void PlayRewardedVideoAd(int id, Action<int> callback)
        {
            // With no platform for the ID, the callback still runs, synchronously, with -1; a null
            // callback is skipped.
            ADS ads = GetADS(id);
            if (null != ads)
            {
                ads.PlayRewardedVideoAd(callback);
            }
            else if (null != callback)
            {
                callback(RewardedVideoNotPlayed);
            }
        }

        private ADS GetADS(int id)
        {
            ADS ads;
            _ads.TryGetValue(id, out ads);
            return ads;
        }
    }
}
