/*
 * Shows one hero's avatar in the popup's left column: a greyed avatar and evolution stars while
 * locked, a leader icon, a new-hero badge, and a notice badge. Init looks up the HeroLogic for
 * HeroId once and listens to its hero updates until the object is destroyed. Notice updates are
 * followed only while the object is enabled. PopupHeroInfo may call Init before this object's
 * Awake, which the guard allows.
 */
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
	public class PopupHeroInfo_HeroButton : MonoBehaviour
	{
		public int HeroId;

		public Button AvatarBtn;
		public Image AvatarImage;
		public GameObject AvatarBorder;
		public GameObject LeaderIcon;
		public GameObject NewIcon;
		public GameObject NoticeIcon;
        public Image[] EvolutionLevel;

		protected HeroLogic mHero;
		protected bool mInit;

		private void Awake()
		{
			Init();
		}

		public void Init()
		{
			// Makes repeated calls harmless, so the hero handler is added only once whether Awake
			// or PopupHeroInfo calls first.
			if(mInit)
				return;

			mInit = true;

			mHero = Singleton<HeroesManager>.instance.GetCreatedHero(HeroId);
			mHero.OnHeroUpdate += OnHeroUpdate;
		}

		void OnEnable()
		{
			OnHeroUpdate();

            mHero.OnNoticeUpdated += OnNoticeUpdated;
            OnNoticeUpdated();
		}

        void OnDisable()
        {
            mHero.OnNoticeUpdated -= OnNoticeUpdated;
        }

        void OnDestroy()
        {
            mHero.OnHeroUpdate -= OnHeroUpdate;
        }

        private void OnHeroUpdate()
		{
            // Updates while hidden are skipped; OnEnable repaints everything when the button is
            // shown again.
            if (!gameObject.activeSelf)
				return;
            bool isHeroUnlocked = Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId);
			AvatarImage.material = isHeroUnlocked ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
			AvatarImage.sprite = mHero.GetHeroAvatar();

			LeaderIcon.SetActive(mHero.IsLeader());

            // -1 greys every star for a locked hero; at evolution level 1, stars 0 and 1 keep the
            // default material.
            int level = isHeroUnlocked ? mHero.CharacterStat.EvolutionLevel : -1;
            bool isShow;
            for (int i = 0; i < EvolutionLevel.Length; i++)
            {
                isShow = i <= level;

                EvolutionLevel[i].material = isShow ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            }
		}

        public void OnNoticeUpdated()
        {
            NewIcon.SetActive(mHero.HasNewNotice("UnlockNotice"));
            // True once the first active skill reaches the cap that EvolMaxActiveSkill gives for
            // the current evolution level; an upgrade-skill notice is then ignored.
            bool maxLevelSkill = (mHero.CharacterStat as HeroStat).SkillLevel[(int)ECharacterSkill.ActiveSkill1] >= HeroLogic.EvolMaxActiveSkill((mHero.CharacterStat as HeroStat).EvolutionLevel);
            // Hidden on the selected button (border active), which is why PopupHeroInfo refreshes
            // every button after moving the border. Because && binds tighter than ||, the
            // skill-cap check applies only to the upgrade-skill notice.
            NoticeIcon.SetActive(!AvatarBorder.activeSelf && (mHero.HasNewNotice("EvolNotice")
                || mHero.HasNewNotice("UpgradeSkillNotice") && !maxLevelSkill
                || SingletonMono<InventoryManager>.instance.IsHeroHasNewItem(mHero.CharacterInfo.id)
                || mHero.HasNewNotice("Slot4Notice")
                || mHero.HasNewNotice("Slot5Notice")));
        }
    }
}
