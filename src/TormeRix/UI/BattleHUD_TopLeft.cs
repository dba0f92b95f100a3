/*
 * Drives the top-left battle HUD: it shows an offline-gold button when OfflineGold reports pending
 * gold, swaps a notice and a Wi-Fi icon as internet availability changes, spawns scrolling notices
 * for fairy and diamond-skill events, and toggles a small Google Play Games menu. Awake wires the
 * events and buttons, Update polls connectivity each frame, and OnNoticeEvent turns an event's
 * argument array into either a reward notice or a buff notice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using RalraLia;
using DG.Tweening;
using TormeRix.Main;
using ScrollView.SelectionGroup;
using TormeRix.UI;
using TormeRix.Gameplay;
using TormeRix.Manager;

namespace TormeRix.UI
{
	public class BattleHUD_TopLeft : MonoBehaviour 
	{
		public GameObject OfflineGoldObj;
		public GameObject OfflineGoldNoticeObj;
		public GameObject WifiIcon;
		public GameObject NoticeArea;
		public GameObject FairyRewardNotice;
		public GameObject FairyBuffNotice;

		public Button GPSMenuButton;
		public GameObject GPSMenu;
		public Button GPSAchievementButton;
		public Button GPSLeaderboardButton;

		/// <summary>
		/// Last polled result of Utility.HasInternet. It starts false, so the two objects are only
		/// toggled once a poll first returns a different state.
		/// </summary>
		private bool mLastInternetState;

		private void Awake()
		{
			SingletonMono<OfflineGold>.instance.OnHasOfflineGold += OnHasOfflineGold;
			// Hides itself before handing the claim to OfflineGold, so the button stays hidden
			// until OnHasOfflineGold fires again.
			OfflineGoldObj.GetComponent<Button>().onClick.AddListener(()=> 
			{
				OfflineGoldObj.SetActive(false);
				SingletonMono<OfflineGold>.instance.OnOfflineBtnClick(null);
			});

			OfflineGoldObj.SetActive(false);

			FairyController.OnFairyEvent += OnNoticeEvent;
			SingletonMono<GameDataManager>.instance.OnDiamondSkillTrigger += OnNoticeEvent;



			GPSMenuButton.onClick.AddListener(()=> {
				GPSMenu.SetActive(!GPSMenu.activeSelf);
			});

			GPSAchievementButton.onClick.AddListener(()=> {
                Singleton<GooglePlayServiceManager>.instance.ShowAchievements ();
			});
			GPSLeaderboardButton.onClick.AddListener(()=> {
                Singleton<GooglePlayServiceManager>.instance.ShowLeaderboard ();
			});
		}

		private void OnDestroy()
		{
			FairyController.OnFairyEvent -= OnNoticeEvent;
		}

		private void Update()
		{
			bool currentInternetState = Utility.HasInternet ();
			if (mLastInternetState == currentInternetState) {
				return;
			}

			mLastInternetState = currentInternetState;

			// With a connection the offline-gold notice shows and the Wi-Fi icon hides; without
			// one it is the reverse.
			OfflineGoldNoticeObj.SetActive (mLastInternetState);
			WifiIcon.SetActive (!mLastInternetState);
		}

		private void OnHasOfflineGold()
		{
			OfflineGoldObj.SetActive(true);
		}

		private void OnNoticeEvent(object[] arg)
		{
			// arg holds a sprite at 0, a text at 1 and an optional PassiveSkill at 2. With fewer
			// than three items, or a null third one, a plain reward notice scrolls; otherwise a
			// buff notice is registered for that skill. Both kinds are spawned as children of
			// NoticeArea.
			if (arg.Length <= 2 || arg[2] == null)
			{
			    ScrollLeftRightNotice item = Instantiate(FairyRewardNotice, this.NoticeArea.GetComponent<RectTransform>()).GetComponent<ScrollLeftRightNotice>();
				item.StartNotice((Sprite)arg[0], (string)arg[1]);
			}
			else
			{
				GameBuffNotice item = Instantiate(FairyBuffNotice, this.NoticeArea.GetComponent<RectTransform>()).GetComponent<GameBuffNotice>();
				item.Register((PassiveSkill)arg[2], (string)arg[1]);

			}
		}
	}
}
