/*
 * Shows one progress element per chapter reward entry in a scroll list, with a background image
 * picked by the chapter's land type. Awake builds all elements from a template once. UpdateUI
 * fills them, adds a coming-soon row and sizes the scroll content, and it runs on enable and on
 * every map change while enabled. During tutorial 17 the list scrolls up by itself after a short
 * delay until step 1 of that tutorial is complete. The static TryEarnReward grants rewards for
 * chapters the current stage has passed and later opens the reward popup from a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Config;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupMapProgress : PopupBase
    {
        public Text InfoText;
        public Text RewardInfoText;
        public GameObject UIMapProgressTemplate;

        public RectTransform ScrollContent;

        public GameObject ComingSoonObject;

        /// <summary>
        /// Height of one element, taken from the template, used to size the scroll content.
        /// </summary>
        private float mItemHeight;

        private List<UIMapProgressElement> mItems = new List<UIMapProgressElement>();

        private bool mAutoScroll;
        /// <summary>
        /// Auto-scroll speed in local units per second.
        /// </summary>
        private float mAutoScrollSpeed = 500;
        /// <summary>
        /// Delay in seconds before auto-scroll starts; it is only counted down, never reset here.
        /// </summary>
        private float mDelayAutoScrollTimer = 0.5f;

        /// <summary>
        /// Maps a land name to an image prefix, where MOUNTAIN and DESERT share "Sky" and any other
        /// name gives an empty prefix. For example, ("SEA", 2) gives ".../ProgressMap/Water2.jpg".
        /// </summary>
        private string GetMapBackgroundPath(string name, int id)
        {
            string typeString = string.Empty;
            switch (name)
            {
                case "FOREST":
                    typeString = "Forest";
                    break;
                case "SEA":
                    typeString = "Water";
                    break;
                case "MOUNTAIN":
                case "DESERT":
                    typeString = "Sky";
                    break;
                case "CASTLE":
                    typeString = "Tower";
                    break;
            }
            return string.Format("Assets/Resources_Asset/Common/Image/ProgressMap/{0}{1}.jpg", typeString, id);
        }

        protected override void Awake()
        {
            base.Awake();

            var rewardList = Singleton<ConfigManager>.instance.mConfigChapterReward.GetConfigList();

            // ChapterLand must be one of these five keys, since the lookup below indexes the
            // dictionary directly; each count tracks how many chapters of that land came before.
            Dictionary<string, int> landShowCount = new Dictionary<string, int>();
            landShowCount["FOREST"] = 0;
            landShowCount["SEA"] = 0;
            landShowCount["MOUNTAIN"] = 0;
            landShowCount["DESERT"] = 0;
            landShowCount["CASTLE"] = 0;

            for (int i = 0; i < rewardList.Count; i++){
                mItems.Add(Instantiate(UIMapProgressTemplate, ScrollContent).GetComponent<UIMapProgressElement>());
                // Chapters of one land cycle through images 1, 2 and 3. For example, the fourth
                // FOREST chapter has count 3, so 3 % 3 + 1 = 1 and it reuses Forest1.jpg.
                mItems[i].ProgressImage.GetComponent<Image>().sprite = ResourceManager.Load<Sprite>(GetMapBackgroundPath(rewardList[i].ChapterLand, (landShowCount[rewardList[i].ChapterLand] % 3) + 1));
                mItems[i].ProgressBGImage.sprite = mItems[i].ProgressImage.sprite;
                mItems[i].gameObject.SetActive(false);
                landShowCount[rewardList[i].ChapterLand]++;
            }

            UIMapProgressTemplate.SetActive(false);
            // The template is hidden so it does not show as an extra row, and its height is read
            // for the size calculation.
            mItemHeight = UIMapProgressTemplate.GetComponent<RectTransform>().rect.height;
        }

        void OnEnable()
        {
            // Subscribed only while enabled and removed in OnDisable.
            Singleton<StagesManager>.instance.OnMapChanged += UpdateUI;
            UpdateUI();
            // Auto-scroll runs only during tutorial 17, and the content returns to the top each
            // time the popup opens.
            mAutoScroll = SingletonMono<TutorialManager>.instance.IsOnTutorial(17);
            var pos = ScrollContent.localPosition;
            pos.y = 0;
            ScrollContent.localPosition = pos;
        }

        void OnDisable()
        {
            Singleton<StagesManager>.instance.OnMapChanged -= UpdateUI;
        }

        private void UpdateUI()
        {
            var rewardList = Singleton<ConfigManager>.instance.mConfigChapterReward.GetConfigList();

            int curLevel = Singleton<StagesManager>.instance.GetCurrentLevel();
            InfoText.text = string.Format("Stage {0}", curLevel);
            // Offline income is shown per hour by asking GetOfflineGoldNumber for 60.
            RewardInfoText.text = string.Format("Offline rewards: {0} gold/h", OfflineGold.GetOfflineGoldNumber(60).ToDisplayString());

            int showedItemCount = 0;
            // Every element is shown, so after the loop showedItemCount equals the list count and
            // the coming-soon row is always added.
            for (int i = 0; i < rewardList.Count; i++){
                mItems[i].gameObject.SetActive(true);
                showedItemCount++;
                var data = rewardList[i];
                var item = mItems[i];
                item.MapNameText.text = "Chapter " + data.Chapter;
                item.MapRewardText.text = string.Format("Clear reward: {0}", GameDataManager.GetRewardText(data.RewardType, data.RewardValue));
                // Progress is the stages passed since the chapter's first stage over its stage
                // count. For example, stage 25 with RequireStage 20 and NumberStage 10 gives 0.5.
                // Earlier or later chapters pass values below 0 or above 1 as they are.
                item.SetProgress((curLevel - data.RequireStage) / (float)data.NumberStage);
            }

            if (showedItemCount == rewardList.Count){
                showedItemCount++;
                ComingSoonObject.SetActive(true);
                // Moved to the last sibling so it sits below all chapter elements.
                ComingSoonObject.transform.SetAsLastSibling();
            }
            else
            {
                ComingSoonObject.SetActive(false);
            }

            var verticalGroup = ScrollContent.GetComponent<VerticalLayoutGroup>();
            // Content height is the top and bottom padding, plus n item heights, plus (n-1)
            // spacings. For example, padding 10+10, 3 rows of 200 and spacing 20 give 20 + 600 +
            // 40 = 660.
            float scrollContentHeight = verticalGroup.padding.top + verticalGroup.padding.bottom+ showedItemCount * mItemHeight + (showedItemCount - 1) * verticalGroup.spacing;
            verticalGroup.childAlignment = TextAnchor.UpperCenter;
            ScrollContent.sizeDelta = new Vector2(ScrollContent.sizeDelta.x, scrollContentHeight);
        }

        /// <summary>
        /// Index of the first chapter not yet handled. It is static, so it carries across calls and
        /// popup instances, and chapters are checked in list order from here.
        /// </summary>
        static int s_lastRewardIndex = 0;
        public static void TryEarnReward(bool hasPopup = true)
        {
            int curLevel = Singleton<StagesManager>.instance.GetCurrentLevel();
            var rewardList = Singleton<ConfigManager>.instance.mConfigChapterReward.GetConfigList();

            var earnInfo = new Dictionary<string, int>();
            eCharacterElement nextBoss = eCharacterElement.ECE_NONE;

            // A chapter is complete once the stage reaches RequireStage + NumberStage, and the
            // loop stops at the first incomplete one. The index advances even when
            // EarnMapProgresss returns false, but only a true result adds RewardValue to the
            // totals grouped by RewardType.
            while (s_lastRewardIndex < rewardList.Count)
            {
                var curElement = rewardList[s_lastRewardIndex];
                if (curLevel >= curElement.RequireStage + curElement.NumberStage)
                {
                    if (SingletonMono<GameDataManager>.instance.EarnMapProgresss(curElement.Chapter))
                    {
                        if (!earnInfo.ContainsKey(curElement.RewardType))
                            earnInfo[curElement.RewardType] = 0;
                        earnInfo[curElement.RewardType] += curElement.RewardValue;
                    }
                    s_lastRewardIndex++;
                }
                else
                {
                    break;
                }
            }

            // Boss element of the next incomplete chapter; it stays ECE_NONE once all chapters are
            // done.
            if (s_lastRewardIndex < rewardList.Count)
                nextBoss = rewardList[s_lastRewardIndex].MainBossElement;

            if (hasPopup && earnInfo.Count > 0)
            {
                // The coroutine runs on the GameplayState singleton, because this static method
                // has no MonoBehaviour of its own. It passes the next incomplete chapter's index
                // as currentChapter.
                SingletonMono<GameState.GameplayState>.instance.StartCoroutine(TryOpenRewardPopup(s_lastRewardIndex, earnInfo, nextBoss));
            }

        }

        private void Update()
        {
            if (mAutoScroll)
            {
                // Counts down the delay first, and scrolling starts on the first frame after the
                // timer drops below zero.
                if (mDelayAutoScrollTimer >= 0)
                {
                    mDelayAutoScrollTimer -= Time.deltaTime;
                    return;
                }
                // Stops for good once tutorial 17 step 1 is complete; until then the content moves
                // up by speed × deltaTime each frame.
                if (SingletonMono<TutorialManager>.instance.IsCompleteTutorialStep(17, 1))
                {
                    EndAutoScroll();
                    return;
                }

                var scrolContentPos = ScrollContent.localPosition;
                scrolContentPos.y += mAutoScrollSpeed * Time.deltaTime;
                ScrollContent.localPosition = scrolContentPos;
            }
        }

        public void EndAutoScroll()
        {
            mAutoScroll = false;
        }

        /// <summary>
        /// Waits until the game has started and there is no cutscene, tutorial or unclaimed daily
        /// reward, and no daily reward popup on top. It then waits 2 seconds and checks again for a
        /// tutorial that may have started meanwhile before pushing the chapter reward popup.
        /// </summary>
        static IEnumerator TryOpenRewardPopup(int currentChapter, Dictionary<string, int> rewardEarned, eCharacterElement nextBossElement)
        {
            yield return new WaitUntil(() => Singleton<StagesManager>.instance.IsGameStarted() && !SingletonMono<CutSceneManager>.instance.OnCutScene && !SingletonMono<TutorialManager>.instance.OnTutorial && !Singleton<DailyRewardManager>.instance.HaveRewardToClaim() &&
                (SingletonMono<PopUpManager>.instance.GetCurrentPopup() == null || SingletonMono<PopUpManager>.instance.GetCurrentPopup().GetComponent<PopupDailyReward>() == null));
            yield return new WaitForSeconds(2);

            yield return new WaitUntil(() => !SingletonMono<TutorialManager>.instance.OnTutorial);
            var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupChapterReward");
            ((PopupChapterReward)popup).Init(currentChapter, rewardEarned, nextBossElement);
        }
    }


}
