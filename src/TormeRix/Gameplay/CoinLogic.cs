/*
 * Spawns pooled reward drops, animates them in an arc to a landing point, and credits or delivers
 * them when their countdown ends. CreateCoin takes an instance from the object pool and sets its
 * sprite, scale, value, reward path and countdown, then starts the arc tweens. Update runs that
 * countdown, or ends it early on a nearby tap. It then adds gold or gems through GameDataManager,
 * or flies hero and chest items to their HUD targets before ReturnToPool. Every instance shares
 * the static prefab cache, the scale base taken in the first Awake and the collect-sound cooldown.
 */
using UnityEngine;
using DG.Tweening;
using System;
using RalraLia;
using TormeRix.Manager;
using TormeRix.GameState;
using TormeRix.UI;
using System.Collections.Generic;

namespace TormeRix.Gameplay
{
	public class CoinLogic : PooledObject
	{
		public const string GOLD_PREFAB = "Assets/Resources_Asset/Common/Prefabs/Item/Gold.prefab";

		public const string GOLD_DROP_IMAGE = "Assets/Resources_Asset/Common/Image/Item/coin_drop.png";
		public const string DIAMON_DROP_IMAGE = "Assets/Resources_Asset/Common/Image/Item/diamon.png";
		public const string CHEST_1_DROP_IMAGE = "Assets/Resources_Asset/Common/Image/Item/1.png";
		public const string CHEST_2_DROP_IMAGE = "Assets/Resources_Asset/Common/Image/Item/2.png";
		public const string CHEST_3_DROP_IMAGE = "Assets/Resources_Asset/Common/Image/Item/3.png";

		/// <summary>
		/// Extra seconds that rewards other than gold and gems wait after landing, so the player
		/// can still tap them before they finish on their own.
		/// </summary>
		private const float LIVE_TIME = 2f;
		/// <summary>
		/// Lowest apex height of the drop arc before the distance bonus in CreateCoin is added.
		/// </summary>
		private const float MAX_HEIGHT = 5.5f;
		private const float AVERAGE_LENGTH = 20f;
		/// <summary>
		/// World units per second, used to turn each arc leg's length into a tween duration.
		/// </summary>
		private const float COIN_DROP_SPEED = 15;

		/// <summary>
		/// Holds the CoinLogic component of the prefab that the pool is keyed on. It is loaded
		/// lazily on first use by CreateCoin or GetCoin, and only the GOLD_PREFAB key is used.
		/// </summary>
		static Dictionary<string, CoinLogic> mCoinObject = new Dictionary<string, CoinLogic>();

		private SpriteRenderer mRenderer;
		private BigInteger mValue;
		private string mRewardName;
		/// <summary>
		/// Countdown in seconds. A negative value means the drop has finished, and Update then does
		/// nothing, so the reward is credited at most once per use.
		/// </summary>
		private float mTime = 1f;
		
		/// <summary>
		/// Boxed Vector3 holding the first instance's world sprite size, set once in Awake. For
		/// example, scale 1 with a sprite 0.64 wide gives a base x of 0.64, so a later sprite 1.28
		/// wide is scaled to 0.5 and appears the same size.
		/// </summary>
		public static object sScaleBase = null;

		private UnityEngine.GameObject mItemEffect;
		
		/// <summary>
		/// Tick time of the last collect sound, shared by all drops, so a burst of coins collected
		/// together plays the sound only once per cooldown.
		/// </summary>
		static long sLastCoinSFXTime = 0;
		static BigInteger mLastCoinReward = 0;
		static int SOUND_COOLDOWN_TIME = 500000; // 50ms in ticks

		/// <summary>
		/// Set only by CreateFlyItem; CreateCoin clears mIsFlyItem to false whenever an instance is
		/// reused.
		/// </summary>
		private Vector3 mFlyPos;
		private bool mIsFlyItem = false;
		/// <summary>
		/// Index into BattleHUD.HeroButtons when zero or more; -1 means the drop is not tied to a
		/// hero.
		/// </summary>
		private int mHeroId = -1;

		/// <summary>
		/// Tap radius in world units, measured in x and y only.
		/// </summary>
		static float CollectRange = 3.5f;

		void Awake()
		{
			// Requires a child named ItemEffect; CreateCoin switches it on only for rewards that
			// are not currency.
			mItemEffect = transform.Find("ItemEffect").gameObject;

			mRenderer = GetComponent<SpriteRenderer>();
	
			// The scale base is measured only once, from the prefab sprite, before any CreateCoin
			// has swapped the sprite.
			if(sScaleBase == null)
			{
				
				Vector3 scale = transform.localScale;
				scale.x *= mRenderer.sprite.bounds.size.x;
				scale.y *= mRenderer.sprite.bounds.size.y;
				sScaleBase = scale;
			}
		}

		public UnityEngine.GameObject GetEffect()
		{
			return mItemEffect;
		}

        void Update()
        {
            if (mTime < 0) return;
            bool collected = false;
            // Only touches that begin this frame count. Each is converted to world space and
            // compared by 2D distance, because the Vector2 cast drops z.
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    float tapDistance = ((Vector2)(UnityEngine.Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position) - gameObject.transform.position)).magnitude;
                    if (tapDistance <= CollectRange)
                    {
                        // Setting -1 keeps the countdown negative after the deltaTime subtraction
                        // below, so the collect branch runs in this same frame.
                        mTime = -1f;
                        collected = true;
                        break;
                    }
                }
            }
            mTime -= Time.deltaTime;
            if (mTime < 0)
            {
                // The reward type is chosen by comparing the sprite path passed to CreateCoin.
                if (mRewardName == GOLD_DROP_IMAGE)
                {
                    // DateTime ticks are 100 ns each, so this measures time since the last collect
                    // sound played by any drop.
                    bool passCoolDown = System.DateTime.Now.Ticks - sLastCoinSFXTime > SOUND_COOLDOWN_TIME;
                    if (mLastCoinReward != mValue || passCoolDown || collected)
                    {
                        mLastCoinReward = mValue;
                    }
                    // Gold is always credited here; the cooldown limits only the sound.
                    SingletonMono<GameDataManager>.instance.AddGold(mValue);
                    if (passCoolDown)
                    {
                        sLastCoinSFXTime = System.DateTime.Now.Ticks;
                        SingletonMono<SoundManager>.instance.PlaySFX("Assets/Resources_Asset/Common/Sound/SFX/CollectCoin.mp3");
                    }
                }
                else if (mRewardName == DIAMON_DROP_IMAGE)
                {
                    SingletonMono<GameDataManager>.instance.AddGem(mValue);
                    if (System.DateTime.Now.Ticks - sLastCoinSFXTime > SOUND_COOLDOWN_TIME)
                    {
                        sLastCoinSFXTime = System.DateTime.Now.Ticks;
                        SingletonMono<SoundManager>.instance.PlaySFX("Assets/Resources_Asset/Common/Sound/SFX/CollectCoin.mp3");
                    }
                }
                else
                {
                    // Hero drops fly to that hero's HUD button at 10 units per second; 20 units
                    // away gives a 2 s flight.
                    if (mHeroId >= 0)
                    {
                        // The button's transform position is treated as a screen point and
                        // converted to world space.
                        Vector3 buttonPos = UnityEngine.Camera.main.ScreenToWorldPoint(BattleHUD.HeroButtons[mHeroId].transform.position);
                        Vector3 distance = transform.position - buttonPos;
                        buttonPos.z = transform.position.z;
                        distance.z = 0;
                        float flyDuration = distance.magnitude / 10;
                        // Stops the arc tweens still running from CreateCoin so they don't fight
                        // the new move.
                        DOTween.Kill(transform, false);
                        transform.DOMove(buttonPos, flyDuration).OnComplete(() =>
                       {
                           BattleHUD.HeroButtons[mHeroId].TriggerScaleEffect();
                           ReturnToPool();
                           return;
                       });
                        // Returning here skips the ReturnToPool at the end; the OnComplete
                        // callback returns the drop to the pool once it arrives.
                        return;
                    }
                    else if (mRewardName == CHEST_1_DROP_IMAGE || mRewardName == CHEST_2_DROP_IMAGE || mRewardName == CHEST_3_DROP_IMAGE)
                    {
                        // Chest drops fly to a free chest slot given by BattleHUD_TopRight.
                        GameObject target = SingletonMono<BattleHUD_TopRight>.instance.GetFreeChestTarget();
                        Vector3 destPos = UnityEngine.Camera.main.ScreenToWorldPoint(target.transform.position);
                        destPos.z = transform.position.z;
                        Vector3 distance = transform.position - destPos;
                        float flyDuration = distance.magnitude / 10;
                        DOTween.Kill(transform, false);
                        // Shrinks the chest to 20% during the last 0.25 s of its flight.
                        transform.DOScale(transform.localScale * 0.2f, 0.25f).SetDelay(flyDuration - 0.25f);
                        transform.DOMove(destPos, flyDuration).OnComplete(() =>
                        {
                            Vector3 originScale = target.gameObject.transform.localScale;
                            // Pulses the target to 1.2x over 0.2 s, then back to its starting
                            // scale over 0.3 s.
                            target.transform.DOScale(originScale * 1.2f, 0.2f).OnComplete(() =>
                            {
                                target.transform.DOScale(originScale, 0.3f).OnComplete(() =>
                                {
                                });
                            });
                            ReturnToPool();
                            return;
                        });
                        return;
                    }
                }
                // Gold, gems and any other reward end immediately: tweens are stopped and the
                // instance goes back to the pool.
                DOTween.Kill(transform, false);
                ReturnToPool();
                return;
            }
        }

		/// <summary>
		/// Builds a normal drop and then marks it as a fly item with its fly position.
		/// </summary>
		public static void CreateFlyItem(string reward_name, BigInteger value, Vector3 currentPos, Vector3 targetPos, Vector3 flyPos)
		{
			CoinLogic flyItem = CreateCoin(reward_name, value, currentPos, targetPos);

			flyItem.mFlyPos = flyPos;
			flyItem.mIsFlyItem = true;
		}

		/// <summary>
		/// Because pooled instances are reused, every per-use field is assigned here. The countdown
		/// is set to the flight time plus 0.5 s, plus LIVE_TIME for rewards other than gold and
		/// gems.
		/// </summary>
		public static CoinLogic CreateCoin(string reward_name, BigInteger value, Vector3 currentPos, Vector3 targetPos, int heroId = -1)
		{
			if (!mCoinObject.ContainsKey(GOLD_PREFAB))
				mCoinObject[GOLD_PREFAB] = ResourceManager.Load<GameObject>(GOLD_PREFAB).GetComponent<CoinLogic>();


			CoinLogic coin = ObjectPool.GetPool(mCoinObject[GOLD_PREFAB]).GetObject() as CoinLogic;
			// Reset on every call so a reused instance never keeps an earlier hero target.
			coin.mHeroId = heroId;

			Sprite dropImage = ResourceManager.Load<Sprite>(reward_name);
			Vector3 localScale = coin.transform.localScale;
			// Divides the shared scale base by this sprite's size so that different sprites keep a
			// matching on-screen size.
			localScale.x = ((Vector3)sScaleBase).x / dropImage.bounds.size.x;
			localScale.y = ((Vector3)sScaleBase).y / dropImage.bounds.size.x;

			if (reward_name == GOLD_DROP_IMAGE || reward_name == DIAMON_DROP_IMAGE)
			{
				// Gold and gems get no extra lifetime and no effect, and are drawn at half size.
				coin.mTime = 0;
				coin.mItemEffect.SetActive(false);
				localScale.x = localScale.x * 0.5f;
				localScale.y = localScale.y * 0.5f;
			}
			else
			{
				coin.mTime = LIVE_TIME;
				coin.mItemEffect.SetActive(true);
			}

			// Sprites whose path contains "Piece" are drawn at a further 60%.
			if(reward_name.Contains("Piece"))
			{
				localScale.x = localScale.x * 0.6f;
				localScale.y = localScale.y * 0.6f;
			}

			coin.mIsFlyItem = false;
			coin.mRenderer.sprite = dropImage;
			coin.transform.position = currentPos;
			coin.transform.localScale = localScale;
			coin.mValue = value;
			coin.mRewardName = reward_name;

			Vector3 distance = targetPos - currentPos;
			// The apex height is random, starting at MAX_HEIGHT plus 2 for every 5 units of
			// horizontal distance; a drop 5 units away gets a peak between 7.5 and 10.
			float maxHeight = UnityEngine.Random.Range(MAX_HEIGHT + 2f * (((Vector2)distance).magnitude / 5f), 10);
			// The apex sits one third of the way toward the target, raised by maxHeight.
			Vector3 midlePos = currentPos + maxHeight * Vector3.up + distance * 1 / 3;

			// Adds the length of the rising leg to 1.1 times the falling leg. For a start at
			// (0,0), target at (6,0) and height 8: 8.25 + 9.84 = 18.09, divided by 15 gives 1.21
			// s, and the countdown gets 1.71 s.
			float flightTime = ((Vector2)(midlePos - currentPos)).magnitude + ((Vector2)(targetPos - midlePos)).magnitude * 1.1f;
			flightTime = flightTime / COIN_DROP_SPEED;

			float duration = flightTime + 0.5f;
			coin.mTime += duration;

			// X and Y are tweened separately to make the arc: Y rises with OutQuad and then
			// bounces down in the OnComplete, while X eases across the whole duration.
			coin.transform.DOMoveY(midlePos.y, ((Vector2)(midlePos - currentPos)).magnitude / COIN_DROP_SPEED).SetEase(Ease.OutQuad).OnComplete(
				() => { coin.transform.DOMoveY(targetPos.y, ((Vector2)(targetPos - midlePos)).magnitude * 1.1f / COIN_DROP_SPEED).SetEase(Ease.OutBounce); });
			coin.transform.DOMoveX(targetPos.x, duration).SetEase(Ease.OutQuart);

			// The drop pops in from 1% of its final scale over 0.5 s.
			Vector3 deaultScale = coin.transform.localScale;
			coin.transform.localScale *= 0.01f;

			coin.transform.DOScale(deaultScale, 0.5f);

			return coin;
		}

		/// <summary>
		/// Returns a pooled instance with none of the setup that CreateCoin performs.
		/// </summary>
		public static CoinLogic GetCoin()
		{
			if (!mCoinObject.ContainsKey(GOLD_PREFAB))
				mCoinObject[GOLD_PREFAB] = ResourceManager.Load<GameObject>(GOLD_PREFAB).GetComponent<CoinLogic>();
				
			return ObjectPool.GetPool(mCoinObject[GOLD_PREFAB]).GetObject() as CoinLogic;
		}
    }
}
