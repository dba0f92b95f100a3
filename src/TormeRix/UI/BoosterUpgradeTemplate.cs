/*
 * Shows and sells upgrades for either the gold or the fairy booster, chosen by BoosterType. The
 * level tables hold a zero entry at index 0, and the click handler, UpdateUI and
 * IsBoosterAvailable all index them with the stored level plus one, so they describe the next
 * level to buy. Each path checks that a tutorial is complete and that this next index is still
 * inside the table. While enabled, UpdateUI redraws on every diamond change, and the static
 * helpers let other code read bonuses and ask whether any upgrade is still open.
 */
using RalraLia;

using UnityEngine;
using UnityEngine.UI;

using TormeRix.Gameplay;
using TormeRix.Manager;
using TormeRix.Common;

namespace TormeRix.UI
{
    public class BoosterUpgradeTemplate : MonoBehaviour
    {
        public enum eBoosterType
        {
            Gold,
            Fairy
        }
        #region Properties
        public eBoosterType BoosterType;
        public Text FakeText;
        public Text DescriptionText;
        public Text PriceText;

        public Button BuyButton;
        public GameObject MaxObject;

        /// <summary>
        /// Bonus percent per level. Gold has ten buyable levels, so a stored level of 10 gives
        /// index 11, which is past the end and means the booster is maxed.
        /// </summary>
        static int[] GoldBonus = {
            0,
            10, 10, 10, 20, 30, 50, 70, 100, 150,    200,
        };

        /// <summary>
        /// Gem price per level, matched by index with GoldBonus; for example stored level 0 gives
        /// index 1, which costs 50 gems for +10%.
        /// </summary>
        static int[] GoldPrice = {
            0,
            50, 100, 200, 300, 400, 600, 800, 1100, 1500, 2000,
        };

        /// <summary>
        /// The fairy tables follow the same scheme with five buyable levels, so a stored level of 5
        /// or more is treated as maxed.
        /// </summary>
        static int[] FairyBonus = {
            0,
            10, 20, 30, 40, 50
        };

        static int[] FairyPrice = {
            0,
            25, 50, 100, 150, 200,
        };
        #endregion

        #region Init
        void Awake()
        {
            // Buys the next level, but returns early if the tutorial isn't complete, the level is
            // maxed, or the price exceeds the current gems. Price starts at int.MaxValue, so a
            // BoosterType outside both cases always fails the gem check. After paying and
            // upgrading, the UI is redrawn.
            BuyButton.onClick.AddListener(delegate {
                int level = 0;
                int price = int.MaxValue;
                switch(BoosterType) {
                    case eBoosterType.Gold:
                        level = SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel() + 1;
                        if(!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(16) || level >= GoldBonus.Length) {
                            return;
                        }
                        price = GoldPrice[level];
                        break;
                    case eBoosterType.Fairy:
                        level = SingletonMono<GameDataManager>.instance.GetBoosterFairyLevel() + 1;
                        if(!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(6) || level >= FairyBonus.Length) {
                            return;
                        }
                        price = FairyPrice[level];
                        break;
                }

                if(price > SingletonMono<GameDataManager>.instance.GetCurrentGem()) {
                    return;
                }
                SingletonMono<GameDataManager>.instance.UseGem(price);
                SingletonMono<GameDataManager>.instance.UpgradeBooster(BoosterType);
                UpdateUI();
            });
        }

        void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable means UpdateUI follows diamond
            // changes only while this template is active.
            SingletonMono<GameDataManager>.instance.OnDiamondUpdated += UpdateUI;
        }

        void OnDisable()
        {
            SingletonMono<GameDataManager>.instance.OnDiamondUpdated -= UpdateUI;
        }
        #endregion

        #region Instance Function
        /// <summary>
        /// Hides the whole object while the tutorial is incomplete, which also unsubscribes it
        /// through OnDisable. Otherwise the final SetActive(true) re-enables it, and OnEnable
        /// subscribes again if it was inactive.
        /// </summary>
        public void UpdateUI()
        {
            int level = 0;
            int price = int.MaxValue;
            switch(BoosterType) {
                case eBoosterType.Gold:
                    level = SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel() + 1;
                    if(!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(16)) {
                        gameObject.SetActive(false);
                        return;
                    }
                    // At max, the index is clamped to the last entry, so the final price and bonus
                    // still display while the buy button is hidden and MaxObject shows.
                    if(level >= GoldBonus.Length) {
                        level = GoldBonus.Length - 1;
                        BuyButton.gameObject.SetActive(false);
                    }

                    else {
                        BuyButton.gameObject.SetActive(true);
                    }
                    price = GoldPrice[level];
                    // The text is built as one format string in which every line uses the same
                    // {0}, filled once with the next level's bonus; for example, index 3 gives
                    // three lines that each read +10%.
                    FakeText.text = " +{0}% Gold when using Gold Booster";
                    if(level > 1) {
                        FakeText.text += " \n+{0}% Offline Gold";
                    }

                    if(level > 2) {
                        FakeText.text += " \n+{0}% Gold when using Gold Rain";
                    }
                    FakeText.text = string.Format(FakeText.text, GoldBonus[level]);
                    DescriptionText.text = FakeText.text;
                    break;
                case eBoosterType.Fairy:
                    level = SingletonMono<GameDataManager>.instance.GetBoosterFairyLevel() + 1;
                    if(!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(6)) {
                        gameObject.SetActive(false);
                        return;
                    }

                    if(level >= FairyBonus.Length) {
                        level = FairyBonus.Length - 1;
                        BuyButton.gameObject.SetActive(false);
                    }

                    else {
                        BuyButton.gameObject.SetActive(true);
                    }
                    price = FairyPrice[level];
                    FakeText.text = string.Format(" +{0}% rewards of fairy's blessing", FairyBonus[level]);
                    DescriptionText.text = FakeText.text;
                    break;
            }


            PriceText.text = price.ToString();

            // The grey material only marks an unaffordable price; the button stays clickable, and
            // the handler checks the gems again.
            if(price > SingletonMono<GameDataManager>.instance.GetCurrentGem()) {
                BuyButton.image.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            } else {
                BuyButton.image.material = null;
            }
            // MaxObject is shown exactly when the buy button is hidden, which happens only at max
            // level.
            MaxObject.SetActive(!BuyButton.gameObject.activeSelf);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The argument is a table index, so level 0 returns 0 and index 1 is the first purchase;
        /// the same applies to GetBoosterFairyBonus.
        /// </summary>
        public static int GetBoosterGoldBonus(int level)
        {
            return GoldBonus[level];
        }

        public static int GetBoosterFairyBonus(int level)
        {
            return FairyBonus[level];
        }

        /// <summary>
        /// Returns true if at least one booster has its tutorial complete and a next level still in
        /// its table.
        /// </summary>
        public static bool IsBoosterAvailable()
        {
            int gold = SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel() + 1;
            int fairy = SingletonMono<GameDataManager>.instance.GetBoosterFairyLevel() + 1;
            
            return (SingletonMono<TutorialManager>.instance.IsCompleteTutorial(16) && gold < GoldBonus.Length)
                    || (SingletonMono<TutorialManager>.instance.IsCompleteTutorial(6) && fairy < FairyBonus.Length);
        }
        #endregion
    }
}
