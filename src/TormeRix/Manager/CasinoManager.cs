/*
 * Runs the casino wheel: RandomRewward picks a slot and remembers it, GetReward computes or grants
 * that slot's prize, and GiveRewward grants the remembered slot once, clears it and saves. Each
 * slot's prize type comes from RewardList, which swaps in a holiday list when server time is known
 * and the event is on, and its amount comes from the matching multiplier. Update tracks internet
 * reachability and the free-spin timer stored in game data, raising the notice and free-spin
 * events when either changes.
 */
using System;
using UnityEngine;
using RalraLia;
using TormeRix.Gameplay;

namespace TormeRix.Manager
{
    public class CasinoManager : SingletonMono<CasinoManager>
    {
        public enum eCasinoReward
        {
            GOLD = 0,
            DIAMOND = 1,
            PIECE = 2,
            EQUIP = 3,
            SANTA_PIECE = 4,
            NUM,
        }

        BigInteger GEM_COST = new BigInteger(10);
        int mRewardId = -1;
        eCasinoReward[] mRewardList = { eCasinoReward.GOLD, eCasinoReward.PIECE, eCasinoReward.GOLD, eCasinoReward.DIAMOND, eCasinoReward.GOLD, eCasinoReward.DIAMOND };
        eCasinoReward[] mNoelRewardList = { eCasinoReward.GOLD, eCasinoReward.SANTA_PIECE, eCasinoReward.GOLD, eCasinoReward.DIAMOND, eCasinoReward.GOLD, eCasinoReward.DIAMOND };
        /// <summary>
        /// Cumulative thresholds over 0-99, one per slot: the slot chances are 55, 3, 27, 3, 5 and
        /// 7 percent.
        /// </summary>
        int[] mRate = new int[] { 55, 58, 85, 88, 93, 100 };
        /// <summary>
        /// Per-slot amount: gold multiples of enemy gold, diamond count, relic pieces or equipment
        /// count, depending on the slot's prize type.
        /// </summary>
        int[] mRewardMultiplier = new int[] { 100, 1, 200, 50, 600, 20 };

        bool mInited;

        public event CustomDelegate.void_None OnFreeSpinUpdated;
        public event CustomDelegate.void_None OnNoticeUpdated;

        private bool mIsFreeSpin;
        private bool mInternetState;
        private bool mEnoughDiamond;

        /// <summary>
        /// Minutes until the next free spin; static, and only read when a free spin is used.
        /// </summary>
        static double FREE_SPIN_TIME = 5.0;


        public BigInteger SpinCost
        {
            get
            {
                return GEM_COST;
            }
        }


        public eCasinoReward[] RewardList
        {
            get
            {
                // The holiday list only replaces slot 1's hero piece with a piece for the
                // Christmas hero.
                if(TimeServer.instance.IsServerTime && GameDataManager.CheckNoelEventAvailable())
                {
                    return mNoelRewardList;
                }
                return mRewardList;
            }
        }

        public void Init()
        {
            if (mInited)
                return;
            mInited = true;
        }

        void Update()
        {
            if(!GameDataManager.instance.IsReady())
            {
                return;
            }
            bool currentReach = Utility.HasInternet();

            // Listeners hear only changes in reachability, not every frame.
            if (mInternetState != currentReach)
            {
                mInternetState = currentReach;
                if (OnNoticeUpdated != null)
                {
                    OnNoticeUpdated();
                }
            }

            if (!mIsFreeSpin && TimeServer.instance.IsServerTime)
            {
                // NextFreeCasino holds the time the free spin unlocks; a positive difference means
                // that time has passed.
                double diff = (TimeServer.instance.CurrentDateTime - DateTime.Parse(GameDataManager.instance.NextFreeCasino)).TotalMilliseconds;
                if (diff > 0)
                {
                    // Once set, the check stops until UseFreeSpin clears the flag and stores a new
                    // unlock time.
                    mIsFreeSpin = true;
                    if (OnNoticeUpdated != null)
                    {
                        OnNoticeUpdated();
                    }
                    if (OnFreeSpinUpdated != null)
                    {
                        OnFreeSpinUpdated();
                    }
                }
            }
        }

        public Boolean IsNoticeActive()
        {
            return mInternetState && (mIsFreeSpin || mEnoughDiamond);
        }

        public void UpdateFreeSpinTime(double time)
        {
            FREE_SPIN_TIME = time;
        }

        public void UseFreeSpin()
        {
            mIsFreeSpin = false;
            // The sortable "s" format round-trips through DateTime.Parse in Update and
            // GetNextFreeTime.
            GameDataManager.instance.NextFreeCasino = TimeServer.instance.CurrentDateTime.AddMinutes(FREE_SPIN_TIME).ToString("s");
            if (OnNoticeUpdated != null)
            {
                OnNoticeUpdated();
            }
        }

        public Boolean IsFreeSpinAvailable()
        {
            return mIsFreeSpin;
        }

        public DateTime GetNextFreeTime()
        {
            return DateTime.Parse(GameDataManager.instance.NextFreeCasino);
        }

        public int RandomRewward()
        {
            // Takes the first slot whose threshold exceeds the roll: a roll of 86 skips 55, 58 and
            // 85 and stops at 88, slot 3. Every roll is below 100, so the loop always ends inside
            // the table.
            int rand = UnityEngine.Random.Range(0, 100);
            for (int i = 0; i < mRate.Length; ++i)
            {
                mRewardId = i;
                if (rand < mRate[i])
                    break;
            }
            return mRewardId;
        }

        public BigInteger GetReward(int rewardId, bool give = false)
        {
            switch (RewardList[rewardId])
            {
                case eCasinoReward.GOLD:
                    // Gold scales with the current stage's enemy gold, e.g. multiplier 200 on slot
                    // 2.
                    BigInteger goldReward = Singleton<StagesManager>.instance.EnemyGold * mRewardMultiplier[rewardId];
                    if (give)
                    {
                        GameDataManager.instance.AddGold(goldReward);
                    }
                    return goldReward;
                case eCasinoReward.DIAMOND:
                    if (give)
                    {
                        SingletonMono<GameDataManager>.instance.AddGem(mRewardMultiplier[rewardId]);
                    }
                    return mRewardMultiplier[rewardId];
                case eCasinoReward.PIECE:
                    if (give)
                    {
                        // Chooses a hero uniformly, then walks the dictionary values to reach it,
                        // since they cannot be indexed.
                        int pickedIndex = UnityEngine.Random.Range(0, Singleton<HeroesManager>.instance.Heroes.Values.Count);
                        int index = 0;
                        foreach (HeroLogic h in Singleton<HeroesManager>.instance.Heroes.Values)
                        {
                            if (index == pickedIndex)
                            {
                                h.GainRelic(mRewardMultiplier[rewardId]);
                                break;
                            }
                            ++index;
                        }
                    }
                    return mRewardMultiplier[rewardId];
                case eCasinoReward.SANTA_PIECE:
                    if (give)
                    {
                        Manager.HeroesManager.instance.GetCreatedHero(eHeroId.CHRISTMAS).GainRelic(1);
                    }
                    return 1;
                case eCasinoReward.EQUIP:
                    if(give)
                    {
                        for (int i = mRewardMultiplier[rewardId]; i > 0; --i)
                        {
                            InventoryManager.instance.AddEquipment(InventoryManager.instance.GenerateEquipment());
                        }
                    }
                    return mRewardMultiplier[rewardId];
                default:
                    break;
            }
            return null;
        }

        public void GiveRewward()
        {
            // Nothing happens without a pending spin, so repeated calls cannot grant the prize
            // twice.
            if (mRewardId < 0)
                return;
            GetReward(mRewardId, true);
            mRewardId = -1;

            // Saves immediately after granting.
            SaveGameManager.instance.Save(true, false);
        }
    }
}
