/*
 * Keeps the gold and diamond counters in sync with GameDataManager and animates them. Each update
 * event rewrites the text and, when the amount grew, pulses the icon. AddDiamondGoldCollectEffect
 * flies reward sprites from a screen point to the matching icon, and each sprite refreshes its
 * counter as it lands. The two reward prefabs are loaded in Awake, so the effect depends on Awake
 * having run.
 */
using UnityEngine;
using System.Collections;
using RalraLia;
using UnityEngine.UI;
using System.Collections.Generic;
using ScrollView.SelectionGroup;
using DG.Tweening;
using TormeRix.Manager;

namespace TormeRix.UI
{
	public class CurrencyHUD : ManualSingletonMono<CurrencyHUD> 
	{
		public Text GoldText;
		public GameObject GoldIcon;
		public Text DiamondText;
		public GameObject DiamondIcon;

        public Text RelicText;
        public Button ShopButton;

		/// <summary>
		/// Set while an icon pulse runs, so a second increase neither starts another pulse nor
		/// captures an already enlarged scale as the origin.
		/// </summary>
		private bool mIsGoldInScale;
		private bool mIsDiamondInScale;
		/// <summary>
		/// Last shown amounts, compared with the next update to decide whether to pulse. Since they
		/// start at 0, the first positive balance pulses.
		/// </summary>
		private BigInteger mLastGold = 0;
		private BigInteger mLastDiamond = 0;

		private GameObject DiamondPrefab;
		private GameObject GoldPrefab;

		private void Awake()
		{
			SingletonMono<GameDataManager>.instance.OnGoldUpdated += OnGoldUpdated;
			SingletonMono<GameDataManager>.instance.OnDiamondUpdated += OnDiamondUpdated;

            // Clears listeners set elsewhere, such as in the scene, so a click only opens the
            // diamond tab of the shop.
            ShopButton.onClick.RemoveAllListeners();
            ShopButton.onClick.AddListener(() => { PopupAllShop popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupAllShop", null) as PopupAllShop; popup.OnTabSelected(PopupAllShop.eShopType.Diamond); });

            GoldPrefab = ResourceManager.Load<GameObject> ("Assets/Resources_Asset/Common/Image/Item/CoinReward.prefab");
			DiamondPrefab = ResourceManager.Load<GameObject> ("Assets/Resources_Asset/Common/Image/Item/DiamondReward.prefab");
            base.Awake();
		}

		private void OnGoldUpdated()
        {
			BigInteger goldValue = SingletonMono<GameDataManager>.instance.GetCurrentGold();
			GoldText.text = goldValue.ToDisplayString();
			// The pulse scales to 1.2x in 0.2 s, then back to the captured scale in 0.2 s, and
			// clears the flag at the end. A drop in gold updates the text without a pulse.
			if (mLastGold < goldValue && !mIsGoldInScale)
            {
				mIsGoldInScale = true;

				Vector3 originScale = GoldIcon.gameObject.transform.localScale;
				GoldIcon.gameObject.transform.DOScale (originScale * 1.2f, 0.2f).OnComplete(()=> { 
					GoldIcon.gameObject.transform.DOScale (originScale, 0.2f).OnComplete (()=>mIsGoldInScale = false);
				});
			}
			mLastGold = goldValue;
		}

		private void OnDiamondUpdated()
        {
			BigInteger diamondValue = SingletonMono<GameDataManager>.instance.GetCurrentGem();
			DiamondText.text = diamondValue.ToDisplayString();

			if (mLastDiamond < diamondValue && !mIsDiamondInScale)
            {
				mIsDiamondInScale = true;

				Vector3 originScale = DiamondIcon.gameObject.transform.localScale;
				DiamondIcon.gameObject.transform.DOScale (originScale * 1.2f, 0.2f).OnComplete(()=> { 
					DiamondIcon.gameObject.transform.DOScale (originScale, 0.2f).OnComplete (()=>mIsDiamondInScale = false);
				});
			}
			mLastDiamond = diamondValue;
		}

		public void AddDiamondGoldCollectEffect(int numObj, Vector3 startPos, float duration, bool isDiamond)
		{
			// Starts one coroutine per sprite; each picks its own delay, curve and speed, so the
			// sprites arrive scattered.
			for (int i = 0; i < numObj; i++)
			{
				StartCoroutine(CRAddDiamondGoldCollectEffect(startPos, duration, isDiamond));
			}
		}

		private IEnumerator CRAddDiamondGoldCollectEffect(Vector3 startPos, float duration, bool isDiamond)
		{
			// Random stagger of 0 to 0.4 s before this sprite appears.
			yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 0.4f));

			Vector3 endPos = GoldIcon.transform.position;
			// A midpoint offset of up to 100 units each way in x and y bends each sprite's
			// Catmull-Rom path differently.
			Vector3 mediatePos = startPos + new Vector3 (UnityEngine.Random.Range (-100f, 100f), UnityEngine.Random.Range (-100f, 100f), 0f);

			if (isDiamond) {
				endPos = DiamondIcon.transform.position;
			}

			Vector3[] path = new Vector3[] {startPos, mediatePos, endPos};
			GameObject go = Instantiate (isDiamond ? DiamondPrefab : GoldPrefab);

			go.transform.SetParent(gameObject.transform, true);
			go.transform.position = startPos;
			go.transform.localScale = gameObject.transform.localScale * 1.1f;

			// Flight time is duration times 1 to 1.2; for example, a duration of 1 gives 1 to 1.2
			// s. On landing the counter refresh runs, which pulses the icon if the stored amount
			// rose, and the sprite is destroyed.
			go.transform.DOPath (path, duration * UnityEngine.Random.Range(1f, 1.2f), PathType.CatmullRom, PathMode.Full3D).SetEase (Ease.Linear).OnComplete (
				() => 
				{
					if (isDiamond)
						OnDiamondUpdated ();
					else
						OnGoldUpdated ();
					Destroy (go);
				});
		}
	}
}
