/*
 * Shows what finishing a chapter earned and which element the next boss has. Start wires the info
 * button to open an element-info popup at the button's position. Init fills the chapter caption,
 * loads the boss element icon by the element's numeric value, and maps a reward key to an icon and
 * caption. Only the first reward the dictionary yields is displayed.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using System.Collections.Generic;
using TormeRix.Gameplay;

namespace TormeRix.UI
{
    public class PopupChapterReward : PopupBase
    {
        #region Variable
        public Image BossElementImage;
        public Text CurrentChapterText;
        public Image RewardImage;
        public Text RewardText;
        public Button ElementInfoButton;
        #endregion

        void Start()
        {
            // Listeners added from code are cleared first, so the button ends up with a single
            // code-added handler.
            ElementInfoButton.onClick.RemoveAllListeners();
            ElementInfoButton.onClick.AddListener(() => {
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupElementInfo2");
                // Moves the pushed popup to the button's world position so it appears beside it.
                popup.GetComponent<RectTransform>().position = ElementInfoButton.GetComponent<RectTransform>().position;
            });
        }

        /// <summary>
        /// currentChapter only feeds the caption. rewardEarneds maps a reward key to a count, which
        /// only the chest, piece and buff captions use.
        /// </summary>
        public void Init(int currentChapter, Dictionary<string, int> rewardEarneds, Gameplay.eCharacterElement nextBossElement)
        {
            CurrentChapterText.text = string.Format("Your reward after finish chapter {0}", currentChapter);
            // The sprite file is named after the element's integer value; for example, value 2
            // loads Elements/2.png.
            BossElementImage.sprite = ResourceManager.Load<Sprite>(string.Format("Assets/Resources_Asset/Common/Image/Elements/{0}.png", ((int)nextBossElement)));

            // The break after the switch leaves the loop after the first entry. An empty
            // dictionary leaves the image and reward text as they were.
            foreach (var reward in rewardEarneds)
            {
                Sprite spr = null;
                // An unrecognised key matches no case, so the image is set to null and RewardText
                // keeps its previous text.
                switch (reward.Key)
                {
                    case "UnlockMermaid":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/HeroAvatar/Mermaid/1.png");
                            RewardText.text = "Unlocked new powerful hero: Mermaid";
                            // This break leaves only the switch. The loop ends at the break that
                            // follows it.
                            break;
                        }
                    case "UnlockAutoTap":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/AutoTap.png");
                            RewardText.text = "Unlocked AutoTap";
                            break;
                        }
                    case "UnlockJack":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/HeroAvatar/Jack/1.png");
                            RewardText.text = "Unlocked new powerful hero: Jack";
                            break;
                        }
                    case "UnlockGoldBooster":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/coin2.png");
                            RewardText.text = "Unlocked GoldBooster";
                            break;
                        }
                    case "UnlockCat":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/HeroAvatar/Cat/1.png");
                            RewardText.text = "Unlocked new powerful hero: Cat";
                            break;
                        }
                    case "BeastPiece":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/HeroAvatar/Beast/1_Piece.png");
                            // Count rewards put the value into the caption: BeastPiece with 3
                            // reads "Get 3 Beast Piece".
                            RewardText.text = string.Format("Get {0} Beast Piece", reward.Value);
                            break;
                        }
                    case "UnlockAlad":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/HeroAvatar/Alad/1.png");
                            RewardText.text = "Unlocked new powerful hero: Alad";
                            break;
                        }
                    case "OfflineRawDiamondBuff":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Icon_Fairy.png");
                            // The value is the number of diamonds granted per 8 offline hours.
                            // Unlock rewards ignore the value.
                            RewardText.text = string.Format("Get Offline Diamond Buff: {0} diamond per 8 offline hours", reward.Value);
                            break;
                        }
                    case "FairyRewardBuff":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Icon_Fairy.png");
                            RewardText.text = string.Format("Get Fairy Reward Buff: +{0}% Fairy Reward", reward.Value);
                            break;
                        }
                    case "GoldenChest":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/2.png");
                            // Example: GoldenChest with value 2 reads "Get 2 Golden Chest".
                            RewardText.text = string.Format("Get {0} Golden Chest", reward.Value);
                            break;
                        }
                    case "WoodenChest":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/1.png");
                            RewardText.text = string.Format("Get {0} Wooden Chest", reward.Value);
                            break;
                        }
                    case "LegendChest":
                        {
                            spr = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/3.png");                       
                            RewardText.text = string.Format("Get {0} Legend Chest", reward.Value);
                            break;
                        }
                }
                RewardImage.sprite = spr;
                break;
            }
        }

    }

}
