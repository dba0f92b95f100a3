/*
 * Shows the contents and local price of an in-app bundle and grants its items once the store
 * reports a successful purchase. LoadData receives a package name and an ItemData array; it fills
 * the price, hides every item template and then reveals one template per item, picked by the item
 * type's enum value. The buy button starts the purchase and stays disabled until the store
 * answers. A failure re-enables the button, while a success looks the bundle up again by SKU,
 * applies each item to the game data, marks the bundle bought, saves and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using RalraLia;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Manager;
using TormeRix.IAP;
using Spine.Unity;

namespace TormeRix.UI
{
    public class PopupBundleInfo : PopupBase
    {
        /// <summary>
        /// The order of these values matters: ItemTemplates is indexed by the enum value, and the
        /// chest grant subtracts 5 so that Chest0, Chest1 and Chest2 become chest indices 0, 1 and
        /// 2.
        /// </summary>
        public enum eItemType
        {
            Hero,
            Gold,
            Diamond,
            AutoPermanent,
            DoublePermanent,
            Chest0,
            Chest1,
            Chest2,
            GoldRain,
            InstantKill
        }

        public class ItemData
        {
            public eItemType eType;
            /// <summary>
            /// For Hero items this packs two numbers: the last decimal digit is the hero ID and the
            /// rest is the level, so 23 means hero 3 at level 2. For every other type it is an
            /// amount.
            /// </summary>
            public int iValue;

            public ItemData(eItemType type, int value)
            {
                eType = type;
                iValue = value;
            }
        }

        #region Variable
        /// <summary>
        /// Holds one template per eItemType, in enum order, so it needs an entry for the highest
        /// type value any bundle uses.
        /// </summary>
        public GameObject[] ItemTemplates;

        public Button BuyButton;
        public Text PriceText;

        /// <summary>
        /// Kept from LoadData so the buy button purchases the package currently shown.
        /// </summary>
        private string mPackageName;
        private ItemData[] mItemData;
        #endregion

        protected override void Awake()
        {
            base.Awake();
            BuyButton.onClick.AddListener(delegate ()
            {
                // While store items are not loaded, no purchase is attempted: a message popup is
                // pushed and the button stays enabled.
                if (!SingletonMono<IAPManager>.instance.IsItemLoaded)
                {
                    PopupBase popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk");
                    ((PopupYesNo)popup).Init("Please check your internet conntection and wait a while");
                    return;
                }

                SingletonMono<IAPManager>.instance.PurchaseItem(mPackageName);
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters["Time"] = Time.realtimeSinceStartup.ToString();
                parameters["Level"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.STARTER_PACK.ToString(), parameters);
                // Stays disabled until OnPurchaseFailedEvent or the next LoadData re-enables it,
                // so repeated taps cannot start overlapping purchases.
                BuyButton.interactable = false;
            });
        }

        private void OnEnable()
        {
            // Subscribing here and removing the handlers in OnDisable means a closed popup no
            // longer reacts to store results.
            OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
        }

        private void OnDisable()
        {
            OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
        }

        public void LoadData(string packageName, object[] args)
        {
            mPackageName = packageName;

            IAPManager.IAPPackageInfo package = SingletonMono<IAPManager>.instance.FindPackage(packageName);

            PriceText.text = package.LocalCurrency + " " + package.LocalPrice;
            BuyButton.interactable = true;

            // The cast succeeds only when the caller passed an actual ItemData array, which array
            // covariance lets travel as object[]. An object[] that merely holds ItemData elements
            // would throw here.
            mItemData = (ItemData[])args;

            // Every template is hidden first so that items from a previously shown bundle do not
            // stay visible. Two items of the same type share one template, and the later item's
            // values win.
            for (int i = 0; i < ItemTemplates.Length; i++)
            {
                ItemTemplates[i].SetActive(false);
            }

            for (int i = 0; i < mItemData.Length; i++)
            {
                GameObject template = ItemTemplates[(int)mItemData[i].eType];
                template.SetActive(true);

                switch (mItemData[i].eType)
                {
                    case eItemType.Hero:
                        {
                            // Example: iValue 23 gives heroID 3 and heroLevel 2.
                            int heroID = mItemData[i].iValue % 10;
                            int heroLevel = mItemData[i].iValue / 10;
                            CharacterInfo hero = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHero(heroID);
                            template.transform.Find("HeroName").GetComponent<Text>().text = hero.Name;
                            Transform stars = template.transform.Find("HeroStars");
                            for (int j = 0; j < stars.childCount; j++)
                            {
                                // Star j is shown when j is at most heroLevel, so level 0 shows
                                // one star and level 2 shows three.
                                stars.GetChild(j).gameObject.SetActive(j <= heroLevel);
                            }

                            // heroLevel also indexes EvolutionLevelInfos, so it must be a valid
                            // evolution index for that hero.
                            PopupHeroInfo.UpdateUIHeroAnimation(template.transform.Find("HeroBG").Find("HeroAvatarFull").GetComponent<SkeletonGraphic>(), ResourceManager.Load<GameObject>(TapGlobalConfig.AssetHeroPath + hero.EvolutionLevelInfos[heroLevel].HeroGraphicPrefabPath).GetComponent<HeroGraphic>());
                        }
                        break;

                    default:
                        template.transform.Find("AmountText").GetComponent<Text>().text = mItemData[i].iValue.ToString();
                        break;
                }
            }
        }

        private void OnPurchaseSucceededEvent(OnePF.Purchase _purchase)
        {
            // The reported SKU is matched against all known packages rather than mPackageName, so
            // the grant follows what the store reports.
            IAPManager.IAPPackageInfo package = System.Array.Find(SingletonMono<IAPManager>.instance.Packages, x => x.PackageID == _purchase.Sku);
            // When no package or bundle matches, nothing is granted, but the popup still closes
            // below.
            if (package != null)
            {
                BundleInfo info = PopupAllShop_PackageTab.GetBundlePack(package.PackageID);
                if (info != null)
                {
                    ItemData[] items = info.Data;
                    for (int i = 0; i < items.Length; i++)
                    {
                        switch (items[i].eType)
                        {
                            case eItemType.Hero:
                                {
                                    int heroID = items[i].iValue%10;
                                    int heroLevel = items[i].iValue/10;

                                    // Level 0 buys the hero outright. A higher level makes one
                                    // Evolve call chosen by the hero's current evolution level: 10
                                    // relics first at level 0, 30 at level 1, and nothing at level
                                    // 2 or above.
                                    if (heroLevel == 0)
                                    {
                                        Singleton<HeroesManager>.instance.BuyHero(heroID);
                                    }
                                    else
                                    {
                                        HeroLogic hero = Singleton<HeroesManager>.instance.GetHero(heroID);
                                        if (hero.CharacterStat.EvolutionLevel == 0)
                                        {
                                            hero.GainRelic(10);
                                            hero.Evolve();
                                        }
                                        else if (hero.CharacterStat.EvolutionLevel == 1)
                                        {
                                            hero.GainRelic(30);
                                            hero.Evolve();
                                        }
                                    }
                                }
                                break;

                            case eItemType.Gold:
                                SingletonMono<GameDataManager>.instance.AddGold(items[i].iValue);
                                break;

                            case eItemType.Diamond:
                                SingletonMono<GameDataManager>.instance.AddGem(items[i].iValue);
                                break;

                            case eItemType.AutoPermanent:
                            case eItemType.DoublePermanent:
                                // Both permanent types grant by the bundle's pack name with count
                                // 1, so each such item in the bundle calls EarnReward once.
                                SingletonMono<GameDataManager>.instance.EarnReward(info.PackName, 1);
                                break;

                            case eItemType.Chest0:
                            case eItemType.Chest1:
                            case eItemType.Chest2:
                                // Chest0 has enum value 5, so subtracting 5 yields chest index 0,
                                // 1 or 2.
                                SingletonMono<GameDataManager>.instance.AddFreeChest((int)items[i].eType - 5, items[i].iValue);
                                break;

                            case eItemType.GoldRain:
                                SingletonMono<GameDataManager>.instance.AddDiamondSkill_GoldRain(items[i].iValue);
                                break;

                            case eItemType.InstantKill:
                                SingletonMono<GameDataManager>.instance.AddDiamondSkill_InstantKill(items[i].iValue); 
                                break;

                            default:
                                Debug.LogError("Unknow Bundle Item");
                                break;
                        }
                    }

                    // The bundle is marked bought and saved only after every item has been
                    // applied.
                    SingletonMono<GameDataManager>.instance.BundleSetBought(package.PackageID);
                    SingletonMono<GameDataManager>.instance.TriggerSave();
                }
            }

            OnButtonClose();
        }

        private void OnPurchaseFailedEvent(int _error, string _message)
        {
            // Lets the user retry, since nothing is granted on failure.
            BuyButton.interactable = true;
        }
    }

}
