/*
 * Routes in-app purchases by integer platform ID to registered IAP objects. IAPManager keeps one
 * IAP per ID; registering another with the same ID unregisters the old one first, then hands the
 * SKU lists to the new one. Purchase and Restore reach a platform only when it exists and reports
 * IsInitialized; otherwise the callback runs at once with RESULT_ERROR. The base IAP never becomes
 * initialized, ignores the Restore callback and only stores the purchase callback.
 */
using System;
using System.Collections.Generic;

namespace Base
{
    public static class CommonDefinition
    {
        //购买/恢复的结果
        public enum EPURCHASE_RESPONSE
        {
            SUCCESS = 0,
            USER_CANCELED = 1,
            RESULT_ERROR = 4
        }
    }

    //内购平台, 子类实现各个平台
    public class IAP
    {
        protected int _id;
        protected bool _initialized;
        /// <summary>
        /// Keyed by SKU ID; the base class never adds to it, so GetInfo on the base alone returns
        /// null.
        /// </summary>
        protected Dictionary<string, IAPManager.Product> _products = new Dictionary<string, IAPManager.Product>();
        protected Action<int, string> _onPurchaseCallback;
        protected string _purchaseSkuID;

        public IAP(int id)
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

        virtual public bool IsInitialized
        {
            get
            {
                return _initialized;
            }
        }

        //skuIDs与skuTypes按下标对应
        virtual public void OnRegister(List<string> skuIDs, List<int> skuTypes)
        {
        }

        virtual public void OnUnregister()
        {
        }

        virtual public void Update()
        {
        }

        virtual public IAPManager.Product GetInfo(string skuID)
        {
            IAPManager.Product product;
            _products.TryGetValue(skuID, out product);
            return product;
        }

        //callback(responseCode, skuID)
        virtual public void Purchase(string skuID, Action<int, string> callback)
        {
            _purchaseSkuID = skuID;
            // A later Purchase overwrites both fields, so only the latest SKU and callback are
            // remembered.
            _onPurchaseCallback = callback;
        }

        //callback(responseCode)
        virtual public void Restore(Action<int> callback)
        {
        }
    }

    //内购管理: 按ID选择内购平台
    public class IAPManager
    {
        public class Product
        {
            public string SkuID;
            public string Title;
            public string Description;
            public string Price;
        }

        public static class ResponseCode
        {
            /// <summary>
            /// Only success and cancel get int constants here; the manager's error fallback casts
            /// the enum's RESULT_ERROR instead.
            /// </summary>
            public const int RESULT_OK = (int)CommonDefinition.EPURCHASE_RESPONSE.SUCCESS;
            public const int RESULT_USER_CANCELED = (int)CommonDefinition.EPURCHASE_RESPONSE.USER_CANCELED;
        }

        private Dictionary<int, IAP> _iaps = new Dictionary<int, IAP>();

        //同ID的平台被替换
        public void RegisterIAP(IAP iap, List<string> skuIDs, List<int> skuTypes)
        {
            if (null == iap)
            {
                return;
            }

            IAP old;
            // The old platform is unregistered before it is overwritten; registering the same
            // instance twice calls OnUnregister and then OnRegister on it.
            if (_iaps.TryGetValue(iap.Id, out old))
            {
                old.OnUnregister();
            }

            _iaps[iap.Id] = iap;
            // The lists are passed through as given, with no check on null or on matching lengths.
            iap.OnRegister(skuIDs, skuTypes);
        }

        public bool IsInitialized(int id)
        {
            IAP iap = GetIAP(id);
            return null != iap && iap.IsInitialized;
        }

        public Product GetInfo(int id, string skuID)
        {
            IAP iap = GetIAP(id);
            // Null when the platform is missing, the SKU is null or the SKU is unknown; unlike
            // Purchase, this does not require IsInitialized.
            return null != iap && null != skuID ? iap.GetInfo(skuID) : null;
        }

        //没有此平台或未初始化时立即回调RESULT_ERROR
        public void Purchase(int id, string skuID, Action<int, string> callback)
        {
            IAP iap = GetIAP(id);
            if (null != iap && iap.IsInitialized)
            {
                iap.Purchase(skuID, callback);
            }
            else if (null != callback)
            {
                // The error callback runs synchronously, before Purchase returns.
                callback((int)CommonDefinition.EPURCHASE_RESPONSE.RESULT_ERROR, skuID);
            }
        }

        public void Restore(int id, Action<int> callback)
        {
            IAP iap = GetIAP(id);
            if (null != iap && iap.IsInitialized)
            {
                iap.Restore(callback);
            }
            else if (null != callback)
            {
                callback((int)CommonDefinition.EPURCHASE_RESPONSE.RESULT_ERROR);
            }
        }

        public void Update()
        {
            // Walks a copy of the values, so a platform's Update may register or replace platforms
            // without breaking the enumeration.
            foreach (IAP iap in new List<IAP>(_iaps.Values))
            {
                iap.Update();
            }
        }

        private IAP GetIAP(int id)
        {
            IAP iap;
            _iaps.TryGetValue(id, out iap);
            return iap;
        }
    }
}
