/*
 * Sells a starter pack through in-app purchase, shows the avatar animation of created hero 1 and
 * counts down to the pack's end time. The buy button is hidden when no package named
 * StarterPackName is found. Its price text is filled from the package only if store items are
 * already loaded when the popup is enabled. A buy attempt while items are not loaded shows a
 * notice instead; an attempt that goes ahead is tracked with play time and current level.
 */
using RalraLia;
using RalraLia.CustomWidget;
using System.Collections.Generic;
using TormeRix.Manager;
using TormeRix.Ads;
using TormeRix.Cloud;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.IAP;
using TormeRix.Network;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace TormeRix.UI
{
    public class PopupStarterPack : PopupBase
    {
        public string StarterPackName;
        public GameObject HeroAvatarAnimationObj;
        public Text CountdownText;

        public Button BuyButton;
        public Text BuyButtonText;

        protected override void Awake()
        {
            base.Awake();
            // Loads the graphic prefab for evolution entry 1 of hero 1 and applies it to the
            // SkeletonGraphic.
            PopupHeroInfo.UpdateUIHeroAnimation
                (HeroAvatarAnimationObj.GetComponent<Spine.Unity.SkeletonGraphic>(),
                ResourceManager.Load<GameObject>(TapGlobalConfig.AssetHeroPath 
                + Singleton<HeroesManager>.instance.GetCreatedHero(1).CharacterInfo.EvolutionLevelInfos[1].HeroGraphicPrefabPath)
                .GetComponent<HeroGraphic>());

            BuyButton.onClick.AddListener(() => {
                // When store items are not loaded, a notice is shown instead of a purchase.
                if (!SingletonMono<IAPManager>.instance.IsItemLoaded)
                {
                    // Pushed as PopupOk and cast to PopupYesNo, so that popup must be a PopupYesNo
                    // or the Init call fails on null.
                    PopupBase popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk");
                    (popup as PopupYesNo).Init("Please check your internet conntection and wait a while", null);
                }
                else
                {
                    SingletonMono<IAPManager>.instance.PurchaseItem(StarterPackName);

                    var dict = new Dictionary<string, object>();
                    // Tracks the attempt, not a completed purchase, with seconds since startup and
                    // the current level.
                    dict["Time"] = Time.realtimeSinceStartup.ToString();
                    dict["Level"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.STARTER_PACK.ToString(), dict);
                }
            });
        }

        private void Update()
        {
            // The countdown shows only while IsServerTime is set; otherwise the text is empty.
            if (SingletonMono<TimeServer>.instance.IsServerTime)
            {
                // StarterPack1Time is parsed on every frame. Example: 5000 seconds left gives
                // 01:23:20.
                var _totalSec = (DateTime.Parse(SingletonMono<GameDataManager>.instance.StarterPack1Time) - DateTime.UtcNow).TotalSeconds;
                // Hours are not capped at 24, so 90000 seconds shows 25:00:00.
                CountdownText.text = string.Format("Don't misss out! Only {0:00}:{1:00}:{2:00} time left", Mathf.FloorToInt((float)(_totalSec / 3600)), Mathf.FloorToInt((float)(_totalSec % 3600) / 60), Mathf.FloorToInt((float)(_totalSec % 60)));
            }
            else
                CountdownText.text = string.Empty;
        }

        /// <summary>
        /// Each showing increments ShowStarterPackCounter before the package lookup.
        /// </summary>
        void OnEnable()
        {
            SingletonMono<IAPManager>.instance.ShowStarterPackCounter++;
            var package = SingletonMono<IAPManager>.instance.FindPackage(StarterPackName);
            if (package == null)
                BuyButton.gameObject.SetActive(false);
            else
            {
                BuyButton.gameObject.SetActive(true);
                // If items load later, the button keeps whatever text it already had.
                if (SingletonMono<IAPManager>.instance.IsItemLoaded)
                    BuyButtonText.text = package.LocalCurrency + " " + package.LocalPrice;
            }
        }
    }
}
