/*
 * Shows the player's daily quests in a scrolling list, one reusable row per quest slot, with a
 * live countdown to the next reset. Awake builds the fixed pool of rows once. While the popup is
 * enabled, it listens for quest changes from the quest manager and refills the rows. Update
 * rewrites the countdown every frame. Claiming goes through the quest manager, and then the rows
 * are redrawn at once, so the button state does not wait for the change event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using RalraLia;
using TormeRix.Config;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupDailyQuest : PopupBase
    {
        public GameObject UIDailyQuestTemplate;
        public Transform ScrollContent;
        public Text ResetText;

		/// <summary>
		/// Row pool, filled once in Awake. Rows are reused and never destroyed while the popup
		/// lives.
		/// </summary>
		private List<UIDailyQuestElement> mUIDailyQuests = new List<UIDailyQuestElement>();

		void Awake() {
			mUIDailyQuests.Clear();
			// One row is cloned per possible quest. After that the template is hidden, so it never
			// shows as an extra empty row.
			for(int i = 0; i < QuestManager.MAX_QUEST; i++) {
				mUIDailyQuests.Add(Instantiate<GameObject>(UIDailyQuestTemplate, ScrollContent).GetComponent<UIDailyQuestElement>());
			}
			UIDailyQuestTemplate.SetActive(false);
		}

		void OnEnable() {
			// The subscription is paired with the removal in OnDisable, so a hidden popup does not
			// redraw. The immediate UpdateUI call covers changes made while it was hidden.
			QuestManager.instance.EventOnDailyQuestChange += UpdateUI;
			UpdateUI();
		}

		void OnDisable() {
			QuestManager.instance.EventOnDailyQuestChange -= UpdateUI;
		}

		void Update() {
			var time = QuestManager.instance.GetNewQuestTime();
			ResetText.text = string.Format("Reset after {0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
		}

		void UpdateUI() {
			// Rows are filled in the order of the dictionary's values: the first quest goes into
			// row 0, the next into row 1, and so on. A quest whose config lookup returns null
			// still uses up a row, but that row is hidden.
			var quests = QuestManager.instance.GetDailyQuests().Values;
			int i = 0;
			foreach(var q in quests) {
				var config = ConfigManager.instance.mConfigQuests.GetConfig(q.mId);
				var uiElement = mUIDailyQuests[i++];

				if(config == null) {
					uiElement.gameObject.SetActive(false);
					continue;
				}

				uiElement.gameObject.SetActive(true);
				uiElement.DescriptionTxt.text = config.text;
				uiElement.ProgressImage.fillAmount = q.GetProgress();
				uiElement.ProgressTxt.text = q.GetProgressText();
				uiElement.RewardNumTxt.text = q.GetRewardText();

				Sprite icon = null;
				// Only two reward types have an icon. Any other type logs an error and leaves the
				// icon null, which hides the icon object below.
				switch(q.GetRewardType()) {
				case "gem":
					icon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/diamon.png");
					break;
				case "gold_multiplier":
					icon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/coin.png");
					break;
				default:
					Debug.LogError("Unknow daily quest reward type - "+q.GetRewardType());
					break;
				}
				uiElement.RewardIcon.sprite = icon;
				uiElement.RewardIcon.gameObject.SetActive(icon != null);

				if(!q.mIsClaimed) {
					uiElement.BtnClaim.gameObject.SetActive(true);
					uiElement.BtnClaim.interactable = q.CanClaim();
					uiElement.BtnClaim.image.material = uiElement.BtnClaim.interactable ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
					// Old listeners are removed because the row is reused on every refresh, and
					// stacked listeners would claim more than once per click.
					uiElement.BtnClaim.onClick.RemoveAllListeners();
					var questId = q.mId;
					uiElement.BtnClaim.onClick.AddListener(()=>{ClaimQuest(questId);});
				} else {
					uiElement.BtnClaim.gameObject.SetActive(false);
				}
			}
		}

		void ClaimQuest(int id) {
			QuestManager.instance.ClaimQuest(id);
			// The rows are refreshed right after the claim, so the claimed quest's button
			// disappears without waiting for the change event.
			UpdateUI();
		}
    }
}
