/*
 * Sells and grants in-app purchases through OpenIAB's Google Play store, and keeps a small save
 * record with a daily free-gem timer and a starter-pack counter. On Start, a coroutine waits for
 * network access. It then calls InitIAP every ten seconds until an inventory query succeeds, and
 * the billing-supported event is what starts that query. The query copies each package's store
 * title and local price, then grants and consumes any purchase the store still lists. Later
 * purchases start in PurchaseItem and are granted in OnPurchaseSucceededEvent, and both paths go
 * through IAPPackageInfo.ClaimRewards. The save record arrives through SetData and must be loaded
 * before GetFreePackage writes to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalraLia;
using OnePF;
using TormeRix.Manager;
using TormeRix.UI;
using TormeRix.Config;
using UnityEngine;

namespace TormeRix.IAP
{
    public class IAPManager : SingletonMono<IAPManager>,RalraLia.ISaveData
    {
        public static string FreePackageID = "legacygrimm.grimm.free";
        public static int FreePackageReward = 20;

        /// <summary>
        /// Store package set up in the inspector. PackageID must equal the store SKU, because every
        /// purchase and inventory lookup matches on it. PackageName, LocalPrice and LocalCurrency
        /// are filled at runtime from the inventory query.
        /// </summary>
        [Serializable]
        public class IAPPackageInfo
        {
            public string PackageID;      // Store Package ID
            
            [HideInInspector]
            public string PackageName;
            
            public IAPReward[] Rewards;
                                  // Rewards 
            public int NormalGem;         // Normal Gem after buy package

            // Visual
            public Sprite PackageIcon;

            [HideInInspector]
            public string LocalPrice;
            [HideInInspector]
            public string LocalCurrency;

            /// <summary>
            /// Grants each entry in Rewards. A gem entry adds its Quality to the gem count. Any
            /// other type calls EarnReward with the package ID, once per such entry, whatever its
            /// Type.
            /// </summary>
            public void ClaimRewards()
            {
                bool x2 = false;
                // The bonus applies only to packages whose ID contains "diamonds", and only while
                // NerverPuschase is set. The flag is cleared here, so later purchases get no
                // bonus.
                if (PackageID.Contains("diamonds") 
                    && SingletonMono<GameDataManager>.instance.NerverPuschase)
                {
                    x2 = true;
                    SingletonMono<GameDataManager>.instance.NerverPuschase = false;
                }

                foreach (var reward in Rewards)
                {
                    switch (reward.Type)
                    {
                        case IAPRewardType.IAPRewardType_Gem:
                            // The bonus adds half of Quality again, using integer division:
                            // Quality 100 gives 150, and Quality 15 gives 15 + 7 = 22.
                            SingletonMono<GameDataManager>.instance.AddGem(reward.Quality 
                                + (x2 ? reward.Quality * 50 / 100 : 0));
                            break;
                        default:
                            SingletonMono<GameDataManager>.instance.EarnReward(PackageID, 1);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Every entry's ID is mapped as a Google SKU in InitIAP and is queried in
        /// OnBillingSupportedEvent.
        /// </summary>
        public IAPPackageInfo[] Packages;

        [Serializable]
        public class IAPReward
        {
            public IAPRewardType Type;
            /// <summary>
            /// Amount of the reward; for gem rewards it is the number passed to AddGem.
            /// </summary>
            public int Quality;
        }        

        public enum IAPRewardType
        {
            IAPRewardType_Gem,
            IAPRewardType_StarterPack1,
            IAPRewardType_PromoPack1,
            IAPRewardType_PromoPack2,
            IAPRewardType_None
        }

        /// <summary>
        /// Returns the first package whose PackageID equals the argument, or null when none
        /// matches.
        /// </summary>
        public IAPPackageInfo FindPackage(string packageID)
        {
            return Array.Find(Packages, x => x.PackageID == packageID);
        }

        /// <summary>
        /// Passed to OpenIAB as the key for the Google store in InitIAP.
        /// </summary>
        public string GoogleKeyStore;
        /// <summary>
        /// Set true only after an inventory query succeeds; that is what ends the retry loop in
        /// CRInitIAP.
        /// </summary>
        public bool IsItemLoaded{get; private set;}
        /// <summary>
        /// Set when billing is reported supported. PurchaseItem does nothing until then.
        /// </summary>
        bool IsInited;

        Inventory mInventory;

        IAPSaveData mSaveData;

        void Start()
        {
            IsItemLoaded = false;

            StartCoroutine(CRInitIAP());
        }

        /// <summary>
        /// True while an OpenIAB.init call waits for a billing-supported or billing-not-supported
        /// event, so that retries never overlap.
        /// </summary>
        bool mOnIniting;
        /// <summary>
        /// Each pass waits for the previous init to be answered, starts a new one, then sleeps 10
        /// s. A failed inventory query leaves IsItemLoaded false, so the next pass initializes
        /// again.
        /// </summary>
        IEnumerator CRInitIAP()
        {
            yield return new WaitUntil(() => Application.internetReachability != NetworkReachability.NotReachable);

            while (!IsItemLoaded)
            {
                yield return new WaitUntil(() => mOnIniting == false);
                InitIAP();
                yield return new WaitForSeconds(10.0f);
            }
        }

        /// <summary>
        /// Maps each package ID to the same Google SKU, then starts OpenIAB with Google as the only
        /// store. checkInventory is off because OnBillingSupportedEvent queries the inventory
        /// itself. The results come back through the events subscribed in OnEnable.
        /// </summary>
        void InitIAP()
        {
            mOnIniting = true;

            foreach (var p in Packages)
            {
                OpenIAB.mapSku(p.PackageID, OpenIAB_Android.STORE_GOOGLE, p.PackageID);
            }

            var options = new Options
            {
                checkInventoryTimeoutMs = 20000,
                discoveryTimeoutMs = 10000,
                checkInventory = false,
                availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE },
                prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE },
                verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN,
                storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT,
                storeKeys = new Dictionary<string, string>{
                    { OpenIAB_Android.STORE_GOOGLE, GoogleKeyStore }
                }
            };

            OpenIAB.init(options);
        }

        /// <summary>
        /// Handlers are attached only while the object is enabled. OnDisable removes the same set,
        /// so the two lists must stay matched.
        /// </summary>
        private void OnEnable() {
			OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
			OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
			OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
			OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
			OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
			OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumeSucceededEvent;
			OpenIABEventManager.consumePurchaseFailedEvent += OnConsumeFailedEvent;
        }
		
		private void OnDisable() {
			OpenIABEventManager.billingSupportedEvent -= OnBillingSupportedEvent;
			OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;
			OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;
			OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
			OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
			OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumeSucceededEvent;
			OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumeFailedEvent;
        }

        /// <summary>
        /// Marks billing as ready, releases the retry gate in CRInitIAP, and asks for the inventory
        /// of every configured package ID.
        /// </summary>
        void OnBillingSupportedEvent()
        {
            IsInited = true;
            mOnIniting = false;            
            Debug.Log(string.Format("IAPManager::OnBillingSupportedEvent"));

            List<string> skus = new List<string>();
            foreach (var p in Packages)
            {
                skus.Add(p.PackageID);
            }

            OpenIAB.queryInventory(skus.ToArray());
        }

        void OnBillingNotSupportedEvent(string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnBillingNotSupportedEvent {0}", _message));

            mOnIniting = false;
        }

        /// <summary>
        /// First copies the store title, price and currency onto matching packages. It then grants
        /// and consumes every purchase the store still lists, and consuming removes it so a later
        /// query does not grant it again.
        /// </summary>
        void OnQueryInventorySucceededEvent(Inventory _inventory)
        {
            mInventory = _inventory;

            foreach (var sku in mInventory.GetAllAvailableSkus())
            {
                var package = Array.Find(Packages, x => x.PackageID == sku.Sku);
                package.PackageName = sku.Title;
                package.LocalPrice = sku.PriceValue;
                package.LocalCurrency = sku.CurrencyCode;
            }

            foreach (var p in mInventory.GetAllPurchases())
            {
                var package = Array.Find(Packages, x => x.PackageID == p.Sku);

                // First Time Claim Reward
                if(package != null)
                {
                    package.ClaimRewards();
                    OpenIAB.consumeProduct(p);
                }
            }

            // Since only this point ends the retry loop, a failed query leads to another InitIAP
            // after the 10 s wait.
            IsItemLoaded = true;
        }

        void OnQueryInventoryFailedEvent(string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnQueryInventoryFailedEvent {0}", _message));
        }

        /// <summary>
        /// A purchase whose SKU matches no package is ignored. A matching one is granted, consumed,
        /// tracked as SHOP_PACK_DONE, and followed by a cloud-save request.
        /// </summary>
        void OnPurchaseSucceededEvent(Purchase _purchase)
        {
            var package = Array.Find(Packages, x => x.PackageID == _purchase.Sku);
            if(package != null)
            {
                package.ClaimRewards(); 
                OpenIAB.consumeProduct(_purchase);
                // Tracking event
                Dictionary<string, object> parameter = new Dictionary<string, object>();
                parameter["Time"] = Time.realtimeSinceStartup.ToString();
                parameter["Level"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.SHOP_PACK_DONE.ToString(), parameter);

                SingletonMono<SettingManager>.instance.TriggerSaveToCloud();
            }
        }

        void OnPurchaseFailedEvent(int _error, string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnPurchaseFailedEvent {0}", _message));
        }

        void OnConsumeSucceededEvent(Purchase _purchase)
        {
        }

        void OnConsumeFailedEvent(string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnConsumeFailedEvent {0}", _message));
        }

        /// <summary>
        /// Starts a store purchase with the argument as the SKU and an empty payload, and returns
        /// quietly before billing is ready. BUY_PACK is tracked when the purchase is requested,
        /// before its outcome is known.
        /// </summary>
        public void PurchaseItem(string _packageName)
        {
            if (!IsInited)
            {
                return;
            }

            OpenIAB.purchaseProduct(_packageName, string.Empty);

            // Tracking event
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            parameter["Time"] = Time.realtimeSinceStartup.ToString();
            parameter["Level"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
            parameter["Type"] = _packageName;
            parameter["Day"] = TrackingManager.GetTotalPlayDay();
            parameter["UDID"] = Utility.GetUDID();
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.BUY_PACK.ToString(), parameter);
        }

        /// <summary>
        /// Without server time it shows an OK popup and grants nothing. Otherwise it sets the next
        /// free time to server time plus one day, stored as a string, and adds FreePackageReward
        /// gems. mSaveData is used without a null check here.
        /// </summary>
        public void GetFreePackage()
        {
            if(!SingletonMono<TimeServer>.instance.IsServerTime)
            {
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk");
                (popup as PopupYesNo).Init("Please check your internet conntection and wait a while");
                return;
            }

            mSaveData.NextFreeDiamondTime = SingletonMono<TimeServer>
                .instance.CurrentDateTime.AddDays(1).ToString();
            SingletonMono<GameDataManager>.instance.AddGem(FreePackageReward);
        }

        public bool IsFreePackageAvaiable()
        {
            return false;
        }

        /// <summary>
        /// Seconds left until NextFreeDiamondTime, measured on server time; the result is 0 without
        /// server time or save data. An empty stored time is set to now, which gives about 0. A
        /// time one day ahead gives 86400, and a past time gives a negative value. The value is
        /// written with DateTime.ToString and read back with DateTime.Parse, so both must see the
        /// same culture format.
        /// </summary>
        public double FreePackageRemainTimeInSeconds()
        {
            if (!SingletonMono<TimeServer>.instance.IsServerTime)
            {
                return 0;
            }

            if(mSaveData == null)
            {
                return 0;
            }
            
            if (string.IsNullOrEmpty(mSaveData.NextFreeDiamondTime))
            {
                mSaveData.NextFreeDiamondTime = SingletonMono<TimeServer>.instance.CurrentDateTime.ToString();
            }

            DateTime timeRemain = DateTime.Parse(mSaveData.NextFreeDiamondTime);
            return (timeRemain - SingletonMono<TimeServer>.instance.CurrentDateTime).TotalSeconds;
        }

        /// <summary>
        /// Reads as 0, and ignores writes, until save data has been set.
        /// </summary>
        public int ShowStarterPackCounter
        {
            get{return mSaveData != null ? mSaveData.ShowStarterPackCounter : 0;}
            set
            {
                if(mSaveData != null)
                {
                    mSaveData.ShowStarterPackCounter = value;
                }
            }
        }

        static int CurrentSaveVersion = 1;

        /// <summary>
        /// Returned to the save system by GetData and restored with JsonUtility in SetData. A new
        /// record takes SaveVersion from CurrentSaveVersion.
        /// </summary>
        class IAPSaveData
        {
            public int ShowStarterPackCounter;
            public int SaveVersion = CurrentSaveVersion;
            public string NextFreeDiamondTime;
        }

        #region ISaveData
        public object GetData()
        {
            return mSaveData;
        }

        /// <summary>
        /// Empty data starts a fresh record; otherwise the parsed JSON replaces the current record.
        /// </summary>
        public void SetData(string data)
        {
            if(string.IsNullOrEmpty(data))
            {
                mSaveData = new IAPSaveData();
            }
            else
            {
                mSaveData = JsonUtility.FromJson<IAPSaveData>(data);
            }
        }
        #endregion       

        /// <summary>
        /// Registers this object with the save system under the key "iap_save".
        /// </summary>
        public void RegisterSaveData()
        {
            RalraLia.Singleton<SaveGameManager>.instance.RegisterMandatoryData("iap_save", this);
        }
    }
}
