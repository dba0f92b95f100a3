/*
 * Builds a static catalogue of in-app purchase bundles keyed by store product id, and fills the
 * shop's bundle tab from it. GetBundlePack creates the catalogue on its first call. Awake forces
 * that call, clones one BundleItemTemplate per pack into ScrollContent, and moves the active items
 * that were already there after the clones. UpdateUI walks the catalogue, asks GameDataManager for
 * each pack's saved state and IAPManager for its store listing, triggers packs that can start, and
 * shows only activated ones. It then counts the visible booster items and resizes the scroll
 * content so that the row scrolls only when it overflows. Purchase results from
 * OpenIABEventManager and bundle updates from GameDataManager both re-run UpdateUI while the tab
 * is enabled.
 */
namespace TormeRix.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using TormeRix.IAP;
    using RalraLia;
    using TormeRix.Manager;

    /// <summary>
    /// Static description of one bundle. It holds the product id, the hour limit passed to
    /// GameDataManager.BundleTryTrigger, the image path given to BundleItemTemplate.SetData, and
    /// the list of granted items.
    /// </summary>
    public class BundleInfo
    {
        public string PackName;
        public int HourLimit;
        public string ImagePath;
        public PopupBundleInfo.ItemData[] Data;

        public BundleInfo(string nameP, int hour, string imageP, PopupBundleInfo.ItemData[] dataP)
        {
            this.PackName = nameP;
            this.HourLimit = hour;
            this.ImagePath = imageP;
            this.Data = dataP;
        }
    }

    public class PopupAllShop_PackageTab : PopupAllShop_BaseTab
    {
        /// <summary>
        /// Store product ids. Each one is a catalogue key and is passed to IAPManager.FindPackage
        /// and to the GameDataManager bundle calls. A pack whose id FindPackage cannot resolve
        /// stays hidden.
        /// </summary>
        public const string StarterPack = "legacygrimm.grimm.legacy.starter_pack";
        public const string BeastEvolPack = "idlegames.grimm.beast_evolution";
        public const string JackEvolPack = "legacygrimm.grimm.jack_evolution";
        public const string CatEvolPack = "legacygrimm.grimm.cat_evolution";
        public const string AladEvolPack = "legacygrimm.grimm.alad_evolution";
        public const string MermaidUltiEvolPack = "legacygrimm.grimm.mermaid_ultimate";
        public const string BeastUltiEvolPack = "legacygrimm.grimm.beast_ultimate";
        public const string JackUltiEvolPack = "legacygrimm.grimm.jack_ultimate";
        public const string CatUltiEvolPack = "legacygrimm.grimm.cat_ultimate";
        public const string AladUltiEvolPack = "legacygrimm.grimm.alad_ultimate";
        public const string FingerPack = "legacygrimm.grimm.finger_pack";
        public const string GoldenPack = "legacygrimm.grimm.golden_pack";
        public const string DailyBoostPack = "legacygrimm.grimm.daily_boost";
        public const string NoelPack = "legacygrimm.grimm.noel_pack";
        public const string SantaPack1 = "legacygrimm.grimm.santa_pack_1";
        public const string SantaPack2 = "legacygrimm.grimm.santa_pack_2";

        /// <summary>
        /// Cloned once per pack in Awake and then deactivated. Its width is the per-item width used
        /// by the layout sum in UpdateUI.
        /// </summary>
        public GameObject BundleTemplate;
        public RectTransform ScrollContent;
        /// <summary>
        /// Booster entries that share the scroll row. They refresh themselves and only add to the
        /// visible count.
        /// </summary>
        public BoosterUpgradeTemplate[] BoosterItem;
        /// <summary>
        /// One clone per catalogue entry. UpdateUI picks the slot by the pack's position in the
        /// dictionary's enumeration.
        /// </summary>
        private BundleItemTemplate[] mItemList;
        /// <summary>
        /// Read once in Awake and used for every visible item, whether bundle or booster.
        /// </summary>
        private float mItemWidth;

        /// <summary>
        /// Null until the first GetBundlePack call, then shared by all instances.
        /// </summary>
        private static Dictionary<string, BundleInfo> BundlePacks = null;

        /// <summary>
        /// Returns null for an unknown id, including the empty string that Awake passes.
        /// </summary>
        public static BundleInfo GetBundlePack(string packname)
        {
            // Built only once; later calls just look up the id.
            if (BundlePacks == null)
            {
                BundlePacks = new Dictionary<string, BundleInfo>();
                // Each entry lists ItemData pairs of an item type and a number. The key and
                // PackName come from the same constant, so PackName always equals the key.
                BundlePacks[StarterPack] = new BundleInfo(PopupAllShop_PackageTab.StarterPack,
                                                          48,
                                                          "Assets/Resources_Asset/Common/Image/BundleItem/Starter-Pack.png",
                                                          new PopupBundleInfo.ItemData[]
                                                          {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,11),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,3),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,50),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Gold,1000000),
                                                          });

                // HourLimit differs by entry. It is 48 for the starter pack and the Jack, Cat and
                // Alad evolution packs, 24 for the daily boost and Noel packs, and 99999 for all
                // the others, including this one.
                BundlePacks[BeastEvolPack] = new BundleInfo(BeastEvolPack,
                                                            99999,
                                                            "Assets/Resources_Asset/Common/Image/BundleItem/Pack_Beast_LV2.png",
                                                            new PopupBundleInfo.ItemData[]
                                                            {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,10),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,50),
                                                          });

                // The Jack, Cat and Alad evolution packs share one shape: a hero entry, five
                // Chest0 and 50 diamonds. Only the hero number and the image differ.
                BundlePacks[JackEvolPack] = new BundleInfo(JackEvolPack,
                                                           48,
                                                           "Assets/Resources_Asset/Common/Image/BundleItem/Jack-Evo-Pack.png",
                                                           new PopupBundleInfo.ItemData[]
                                                           {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,12),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,5),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,50),
                                                          });

                BundlePacks[CatEvolPack] = new BundleInfo(CatEvolPack,
                                                          48,
                                                          "Assets/Resources_Asset/Common/Image/BundleItem/Cat-Evo-Pack.png",
                                                          new PopupBundleInfo.ItemData[]
                                                          {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,13),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,5),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,50),
                                                          });

                BundlePacks[AladEvolPack] = new BundleInfo(AladEvolPack,
                                                           48,
                                                           "Assets/Resources_Asset/Common/Image/BundleItem/Al-Evo-Pack.png",
                                                           new PopupBundleInfo.ItemData[]
                                                           {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,14),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,5),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,50),
                                                          });

                // The five ultimate packs share one shape: a hero entry, ten Chest0, one Chest1
                // and 100 diamonds. Only the hero number and the image differ.
                BundlePacks[MermaidUltiEvolPack] = new BundleInfo(MermaidUltiEvolPack,
                                                                  99999,
                                                                  "Assets/Resources_Asset/Common/Image/BundleItem/Mermaid-Ulti-Pack.png",
                                                                  new PopupBundleInfo.ItemData[]
                                                                  {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,21),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,10),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest1,1),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,100),
                                                                  });

                BundlePacks[BeastUltiEvolPack] = new BundleInfo(BeastUltiEvolPack,
                                                                99999,
                                                                "Assets/Resources_Asset/Common/Image/BundleItem/Beast-Ulti-Pack.png",
                                                                new PopupBundleInfo.ItemData[]
                                                                {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,20),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,10),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest1,1),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,100),
                                                                 });

                BundlePacks[JackUltiEvolPack] = new BundleInfo(JackUltiEvolPack,
                                                               99999,
                                                               "Assets/Resources_Asset/Common/Image/BundleItem/Jack-Ulti-Pack.png",
                                                               new PopupBundleInfo.ItemData[]
                                                               {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,22),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,10),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest1,1),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,100),
                                                                  });

                BundlePacks[CatUltiEvolPack] = new BundleInfo(CatUltiEvolPack,
                                                              99999,
                                                              "Assets/Resources_Asset/Common/Image/BundleItem/Cat-Ulti-Pack.png",
                                                              new PopupBundleInfo.ItemData[]
                                                              {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,23),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,10),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest1,1),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,100),
                                                              });
                BundlePacks[AladUltiEvolPack] = new BundleInfo(AladUltiEvolPack,
                                                               99999,
                                                               "Assets/Resources_Asset/Common/Image/BundleItem/Al-Ulti-Pack.png",
                                                               new PopupBundleInfo.ItemData[]
                                                               {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,24),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,10),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest1,1),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,100),
                                                                  });
                // The finger and golden packs each grant a permanent item with count 1
                // (AutoPermanent or DoublePermanent) plus diamonds, with no hero or chest.
                BundlePacks[FingerPack] = new BundleInfo(FingerPack,
                                                         99999,
                                                         "Assets/Resources_Asset/Common/Image/BundleItem/Finger-Pack.png",
                                                         new PopupBundleInfo.ItemData[]
                                                         {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.AutoPermanent,1),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,100),
                                                         });

                BundlePacks[GoldenPack] = new BundleInfo(GoldenPack,
                                                         99999,
                                                         "Assets/Resources_Asset/Common/Image/BundleItem/Booster-Pack.png",
                                                         new PopupBundleInfo.ItemData[]
                                                         {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.DoublePermanent,1),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,250),
                                                         });

                // The daily boost pack has no diamonds: two GoldRain, two InstantKill and one
                // Chest0.
                BundlePacks[DailyBoostPack] = new BundleInfo(DailyBoostPack,
                                                             24,
                                                             "Assets/Resources_Asset/Common/Image/BundleItem/Daily-Power-Pack.png",
                                                             new PopupBundleInfo.ItemData[]
                                                             {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.GoldRain,2),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.InstantKill,2),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,1),
                                                             });

                BundlePacks[NoelPack] = new BundleInfo(NoelPack,
                                                       24,
                                                       "Assets/Resources_Asset/Common/Image/BundleItem/Noel-Pack.png",
                                                       new PopupBundleInfo.ItemData[]
                                                       {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,3),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest1,3),
                                                       });

                // The two Santa packs differ in hero number, Chest1 count and diamonds (75 against
                // 150).
                BundlePacks[SantaPack1] = new BundleInfo(SantaPack1,
                                                         99999,
                                                         "Assets/Resources_Asset/Common/Image/BundleItem/Santa-Pack-1.png",
                                                         new PopupBundleInfo.ItemData[]
                                                         {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,5),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,5),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest1,1),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,75),
                                                         });

                BundlePacks[SantaPack2] = new BundleInfo(SantaPack2,
                                                         99999,
                                                         "Assets/Resources_Asset/Common/Image/BundleItem/Santa-Pack-2.png",
                                                         new PopupBundleInfo.ItemData[]
                                                         {
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Hero,15),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest0,5),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Chest1,2),
                                                              new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond,150),
                                                         });
            }
            // Checking ContainsKey before indexing returns null rather than throwing
            // KeyNotFoundException.
            return BundlePacks.ContainsKey(packname) ? BundlePacks[packname] : null;
        }

        void Awake()
        {
            // Called only to build BundlePacks, which the array size below needs.
            GetBundlePack(string.Empty); //Init bundle packs
            mItemWidth = BundleTemplate.GetComponent<RectTransform>().rect.width;
            // This snapshot is taken before cloning, so the clones are not in it.
            // GetComponentsInChildren includes ScrollContent itself and all nested descendants,
            // not only direct children.
            var existingChildren = ScrollContent.GetComponentsInChildren<Transform>();
            mItemList = new BundleItemTemplate[BundlePacks.Count];
            for (int i = 0; i < mItemList.Length; i++)
            {
                // The clones are created while the template is still active. UpdateUI sets their
                // visibility afterwards.
                mItemList[i] = Instantiate(BundleTemplate, ScrollContent).GetComponent<BundleItemTemplate>();
            }
            for (int i = 0; i < existingChildren.Length; i++)
            {
                // Active objects from the snapshot are moved to the end one by one, in snapshot
                // order, so the clones come first in the row. Inactive ones keep their place.
                if (existingChildren[i].gameObject.activeSelf && existingChildren[i] != this.transform)
                {
                    existingChildren[i].SetAsLastSibling();
                }
            }
            // Deactivated so that the HorizontalLayoutGroup, which skips inactive children by
            // default, does not give it a slot.
            BundleTemplate.SetActive(false);
        }

        void OnEnable()
        {
            // Refreshes before subscribing, which covers state changes made while the tab was
            // disabled.
            UpdateUI();
            // These handlers are removed in OnDisable. Success and failure are both handled by
            // redrawing.
            OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
            SingletonMono<GameDataManager>.instance.OnIAPBundleUpdated += OnBundleUpdated;
        }

        void OnDisable()
        {
            OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
            SingletonMono<GameDataManager>.instance.OnIAPBundleUpdated -= OnBundleUpdated;
        }

        /// <summary>
        /// packName is ignored, and every pack is redrawn.
        /// </summary>
        void OnBundleUpdated(string packName)
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            // index follows the dictionary's enumeration and selects the mItemList slot. count
            // tallies visible bundles and boosters for the width calculation.
            int index = 0;
            int count = 0;
            foreach (var templatePair in BundlePacks)
            {
                // A pack needs both saved bundle data and a store listing. If either lookup
                // returns null, its slot is hidden.
                var bundleData = SingletonMono<GameDataManager>.instance.BundleGetData(templatePair.Key);
                var item = mItemList[index];
                IAPManager.IAPPackageInfo packageInfo = SingletonMono<IAPManager>.instance.FindPackage(templatePair.Key);
                if (bundleData != null && packageInfo != null)
                {
                    // A pack that can activate is triggered with its HourLimit. State is read
                    // again on the next line, so if the trigger changes this same data object, the
                    // pack shows in this pass.
                    if (bundleData.State == BundleItemData.eBundleState.CAN_ACTIVE)
                    {
                        SingletonMono<GameDataManager>.instance.BundleTryTrigger(templatePair.Key, templatePair.Value.HourLimit);
                    }
                    // Only ACTIVATED packs are visible.
                    item.gameObject.SetActive(bundleData.State == BundleItemData.eBundleState.ACTIVATED);
                    if (item.gameObject.activeSelf)
                    {
                        count++;
                        // Slot data is reassigned on every pass, so the slot only has to match its
                        // pack within one pass. The price text is LocalCurrency, a space, then
                        // LocalPrice.
                        item.SetData(bundleData.TimeExpired, templatePair.Value.ImagePath, packageInfo.LocalCurrency + " " + packageInfo.LocalPrice);
                        item.BundleName = templatePair.Key;
                        // The notice marker stays on until the bundle's IsViewed flag is set.
                        item.NoticeObj.SetActive(!bundleData.IsViewed);
                    }
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
                index++;
            }
            for (int i = 0; i < BoosterItem.Length; i++)
            {
                // Each booster decides its own visibility, and only active ones widen the row.
                BoosterItem[i].UpdateUI();
                if (BoosterItem[i].gameObject.activeSelf)
                {
                    count++;
                }
            }
            var layout = ScrollContent.GetComponent<HorizontalLayoutGroup>();
            // Worked example: padding 10 and 10, three items 200 wide and spacing 20 give 20 + 600
            // + 40 = 660. With count 0 the spacing term is negative, which still falls in the
            // centred branch whenever the parent is wider than the padding.
            float TotalWidth = layout.padding.left + layout.padding.right + count * mItemWidth + (count - 1) * layout.spacing;
            float ParentWidth = ScrollContent.parent.GetComponent<RectTransform>().rect.width;
            // With a parent 500 wide, the row overflows. sizeDelta.x becomes 160 and items align
            // left so the row scrolls; otherwise sizeDelta.x is 0 and the items are centred.
            if (ParentWidth < TotalWidth)
            {
                layout.childAlignment = TextAnchor.MiddleLeft;
                ScrollContent.sizeDelta = new Vector2(TotalWidth - ParentWidth, ScrollContent.sizeDelta.y);
            }
            else
            {
                layout.childAlignment = TextAnchor.MiddleCenter;
                ScrollContent.sizeDelta = new Vector2(0, ScrollContent.sizeDelta.y);
            }
        }

        /// <summary>
        /// The purchase details are ignored, and the tab is redrawn from GameDataManager state.
        /// </summary>
        void OnPurchaseSucceededEvent(OnePF.Purchase _purchase)
        {
            UpdateUI();
        }

        /// <summary>
        /// The error code and message are ignored. A failed purchase also triggers a redraw.
        /// </summary>
        void OnPurchaseFailedEvent(int _error, string _message)
        {
            UpdateUI();
        }

    }
}
