/*
 * Shows the rewards of a gacha chest opening. Open pushes the popup and starts a coroutine that
 * grants each item to the player's data and builds one card per reward, sorted by rarity. Update
 * then reveals the cards one at a time every 0.36 seconds and slides the content left until the
 * scrollbar reaches its end. Gold rewards of the same rarity and image are merged into one card
 * with a summed amount. The card list is static, so every instance shares it; closing destroys the
 * cards, clears the list and resets the reveal flags.
 */
using RalraLia;
using RalraLia.CustomWidget;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TormeRix.Manager;
using TormeRix.Ads;
using TormeRix.Cloud;
using TormeRix.Config;
using TormeRix.Item;
using TormeRix.Network;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace TormeRix.UI
{
    public class PopupOpenChest : PopupBase
    {
        /// <summary>
        /// Static, so it outlives a single popup instance. CloseRewards destroys each card's object
        /// and empties it, and GenerateRewardUI searches it for gold cards to merge.
        /// </summary>
        public static List<UIGachaRewardElement> rewardItemList = new List<UIGachaRewardElement>();
        /// <summary>
        /// Set true in OnEnable and false in OnDisable, so it follows whether the popup object is
        /// active.
        /// </summary>
        public static bool IsShowed = false;

        public Button CloseButton;
        public GameObject rewardTemplate;
        public RectTransform content;
        public Scrollbar scrollBar;
        /// <summary>
        /// Width of one reward card in layout units, used to size the scrolling content once there
        /// are more than three cards.
        /// </summary>
        float itemSize = 340f;
        /// <summary>
        /// Seconds since the last card reveal; reset to zero on each reveal.
        /// </summary>
        float timeInverval = 0f;
        /// <summary>
        /// Index in rewardItemList of the next card to reveal.
        /// </summary>
        int rewardIndex = 0;
        /// <summary>
        /// isPlayAnimRewardDone turns true when the last card is revealed; shouldScroll turns true
        /// on the first reveal and starts the slide.
        /// </summary>
        bool isPlayAnimRewardDone = false, shouldScroll = false;
        bool generateRewardDone = false;
        /// <summary>
        /// Set once the scrollbar reaches 1 after every card is revealed, which stops further
        /// sliding.
        /// </summary>
        bool isScrollFinished = false;

        protected override void Awake()
        {
            base.Awake();
            // The close listener is added only when a close button is assigned.
            if (CloseButton != null)
                CloseButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    CloseRewards();
                });
        }

        void OnEnable()
        {
            IsShowed = true;
        }

        void OnDisable()
        {
            IsShowed = false;
        }

        void Update()
        {
            // Revealing waits until the coroutine has built every card.
            if (generateRewardDone && rewardItemList.Count > 0)
            {
                timeInverval += Time.deltaTime;
                // Example: at 60 fps deltaTime is about 0.0167, so a card is revealed about every
                // 22 frames; with 5 cards the last one appears about 1.8 seconds after generation.
                if (timeInverval >= 0.36f && rewardIndex < rewardItemList.Count)
                {
                    timeInverval = 0.0f;
                    rewardItemList[rewardIndex].PlayAnimation();
                    rewardIndex++;
                    shouldScroll = true;
                    // True only on the reveal that reaches the end of the list.
                    isPlayAnimRewardDone = rewardIndex == rewardItemList.Count ? true : false;
                }
            }
            // Slides the content left at 750 units per second once the first card is shown, until
            // the scrollbar value reaches 1.
            if (scrollBar.value < 1 && !isScrollFinished && shouldScroll)
                content.anchoredPosition += Vector2.left * 750.0f * Time.deltaTime;
            // Scrolling counts as finished only when the end is reached and every card has been
            // revealed.
            if (scrollBar.value >= 1 && isPlayAnimRewardDone)
                isScrollFinished = true;
        }

        public static void Open(List<PopupAllShop_GachaTab.GachaItem> itemList)
        {
            PopupOpenChest popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOpenChest", null) as PopupOpenChest;
            popup.ShowGachaRewards(itemList);
            // The coroutine runs on the PopUpManager with a copy of the list, so later changes to
            // the caller's list do not change the rewards shown.
            SingletonMono<PopUpManager>.instance.StartCoroutine(popup.ShowGachaRewards(new List<PopupAllShop_GachaTab.GachaItem>(itemList.ToArray())));
        }

        /// <summary>
        /// Grants every item and builds its card, then sets generateRewardDone so Update starts
        /// revealing.
        /// </summary>
        IEnumerator ShowGachaRewards(List<PopupAllShop_GachaTab.GachaItem> itemList)
        {
            // Waits until the end of the frame, so GenerateRewardUI reads the viewport width after
            // this frame's layout.
            yield return new WaitForEndOfFrame();
            // Sorted ascending by the rarity's numeric value. OrderBy is stable, so items of equal
            // rarity keep their original order.
            var sortList = itemList.OrderBy(h => (ushort)h.Rariry).ToList<PopupAllShop_GachaTab.GachaItem>();
            foreach (var item in sortList)
            {
                switch (item.Type)
                {
                    case PopupAllShop_GachaTab.GachaType.Gold:
                        {
                            // Each case grants the reward to the player's data before it builds
                            // the card.
                            SingletonMono<GameDataManager>.instance.AddGold((BigInteger)item.Data);
                            GenerateRewardUI(PopupAllShop_GachaTab.GachaType.Gold, item.Rariry, "Bag of Gold", (BigInteger)item.Data, "Assets/Resources_Asset/Common/Image/Item/coin.png");
                        }
                        break;

                    case PopupAllShop_GachaTab.GachaType.Piece:
                        {
                            // The rarity indexes GachaPieceNum to give how many pieces the hero
                            // gains, while the card shows an amount of 1.
                            Singleton<HeroesManager>.instance.GetCreatedHero((int)item.Data).GainRelic(PopupAllShop_GachaTab.GachaPieceNum[(int)item.Rariry]);
                            var heroTemplate = Singleton<HeroesManager>.instance.GetHero((int)item.Data);
                            GenerateRewardUI(PopupAllShop_GachaTab.GachaType.Piece, item.Rariry, string.Format("{0} {1}", heroTemplate.CharacterInfo.Name, "Fragment"), 1, heroTemplate.CharacterInfo.HeroAvatarPath + "1_Piece.png");
                        }
                        break;

                    case PopupAllShop_GachaTab.GachaType.Equipment:
                        // Data holds an EquipmentData here; its TemplateId selects the config that
                        // supplies the card's name and image.
                        SingletonMono<InventoryManager>.instance.AddEquipment((EquipmentData)item.Data);
                        var equipmentTemplate = Singleton<ConfigManager>.instance.mConfigEquipmentTemplate.GetConfig((item.Data as EquipmentData).TemplateId);
                        GenerateRewardUI(PopupAllShop_GachaTab.GachaType.Equipment, item.Rariry, equipmentTemplate.Description, 1, equipmentTemplate.ImagePath);
                        break;
                    case PopupAllShop_GachaTab.GachaType.IntanstKill:
                        {
                            SingletonMono<GameDataManager>.instance.AddDiamondSkill_InstantKill(1);
                            GenerateRewardUI(PopupAllShop_GachaTab.GachaType.IntanstKill, item.Rariry, "Instanst Kill", 1, "Assets/Resources_Asset/Common/Image/Icon_Kill-Boss.png");
                        }
                        break;

                    // Any other type is neither granted nor shown.
                    default:
                        break;
                }
            }
            // rewardIndex is reset so revealing starts from the first card.
            generateRewardDone = true;
            rewardIndex = 0;
        }

        /// <summary>
        /// Adds the amount to a matching gold card, or clones the template into a new card and
        /// resizes the scroll content to fit the card count.
        /// </summary>
        void GenerateRewardUI(PopupAllShop_GachaTab.GachaType type, PopupAllShop_GachaTab.GachaRarity rewardRarity, string rewardName, BigInteger amount, string rewardImagePath)
        {
            UIGachaRewardElement itemElement = null;
            // Only gold is merged, into a card with the same rarity, type and image; every other
            // reward gets its own card.
            if (type == PopupAllShop_GachaTab.GachaType.Gold)
                itemElement = rewardItemList.FirstOrDefault(h => h.RewardRarity == rewardRarity && h.Type == type && h.RewardImagePath == rewardImagePath);
            if (itemElement != null)
            {
                itemElement.Add(amount);
                return;
            }
            else
            {
                // The clone is placed under the template's parent, and the template itself is left
                // unchanged.
                GameObject rewardObject = GameObject.Instantiate(rewardTemplate, rewardTemplate.transform.parent);
                var rewardElement = rewardObject.GetComponent<UIGachaRewardElement>();
                rewardItemList.Add(rewardElement);
                rewardObject.SetActive(true);
                rewardElement.Init(type, rewardRarity, rewardName, amount, rewardImagePath);
                var originalWidth = content.transform.parent.GetComponent<RectTransform>().rect.width;
                // Example: with a viewport width of 1000 and 5 cards, the padding is (1000-340)/2
                // = 330 on each side and the content width is 1000 + 5*340 - 340 = 2360.
                if (rewardItemList.Count > 3)
                {
                    var layout = content.GetComponent<HorizontalLayoutGroup>();
                    // The cast applies before the division, so it divides integers: a width of 999
                    // gives 659/2 = 329.
                    layout.padding.left = (int)(originalWidth - itemSize) / 2;
                    layout.padding.right = (int)(originalWidth - itemSize) / 2;
                    content.sizeDelta = new Vector2(originalWidth + rewardItemList.Count * itemSize - itemSize, content.sizeDelta.y);
                }
                else
                {
                    // With three or fewer cards the content matches the viewport width, with 50
                    // units of padding on each side.
                    var layout = content.GetComponent<HorizontalLayoutGroup>();
                    layout.padding.left = 50;
                    layout.padding.right = 50;
                    content.sizeDelta = new Vector2(originalWidth, content.sizeDelta.y);
                }
            }
        }

        /// <summary>
        /// Destroys every card and resets the reveal flags so the next opening starts empty, then
        /// closes through the base popup.
        /// </summary>
        void CloseRewards()
        {
            foreach (var item in rewardItemList)
                Destroy(item.gameObject);
            rewardItemList.Clear();
            // Returns the content to its start position for the next opening.
            content.anchoredPosition = Vector3.zero;
            generateRewardDone = false;
            isPlayAnimRewardDone = false;
            isScrollFinished = false;
            shouldScroll = false;
            OnButtonClose();
        }
    }
}
