/*
 * Keeps per-achievement progress (points and claimed level) keyed by achievement id, and hands it
 * to the save system as mandatory data. Gameplay code feeds progress through the add and set
 * methods, by id or by configured name. These light the HUD notice when an achievement first
 * becomes claimable, and send the value to Google Play for achievements that have a Google Play
 * id. Claiming grants the reward of the next level, and the two buff reward types rebuild passive
 * skills on the alien hero from each achievement's last claimed level. SetData must run before
 * progress is recorded, and Init before name lookups or buffs, because those fields are only
 * assigned there.
 */
using com.spacepuppy.Collections;
using System;
using System.Collections.Generic;
using TormeRix.Config;
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.UI;
using UnityEngine;

namespace TormeRix.Manager
{
    [Serializable]
    public class AchievementData
    {
        /// <summary>
        /// Accumulated progress; compared against the configured requirement for the next unclaimed
        /// level.
        /// </summary>
        public long CurrentPoint;
        /// <summary>
        /// Number of levels already claimed; also the index of the next level whose requirement and
        /// reward apply.
        /// </summary>
        public int ClaimedLevel;
    }

    public class AchievementManager : Singleton<AchievementManager>, ISaveData
    {
        [Serializable]
        public class AchievementDictionary : SerializableDictionaryBase<int, AchievementData>
        {

        }

        /// <summary>
        /// Achievement ids by name; the other ids are written as literals by their callers.
        /// </summary>
        public static class AchievementTag
        {
            public const int OPEN_CHEST = 4;
        }

        /// <summary>
        /// Saved progress; assigned only in SetData, so that must run before any add, set, claim or
        /// lookup.
        /// </summary>
        AchievementDictionary mData;

        List<AchievementInfo> mInfos;

        /// <summary>
        /// Buff skills keyed by achievement id, built lazily on the first ActiveAchievementBuff
        /// call and reused afterwards.
        /// </summary>
        protected Dictionary<int, PassiveSkill> mPassiveSkills;

        public void Init()
        {
            mInfos = Singleton<ConfigManager>.instance.mConfigAchievement.GetConfigList();
        }

        public void AchievementAdd(int id, long num)
        {
            if (id < 0)
                return;

            if(!mData.ContainsKey(id))
            {
                mData[id] = new AchievementData();
            }

            AchievementData data = mData[id];
            AchievementInfo info = ConfigManager.instance.mConfigAchievement.GetConfig(id);

            long requirement = info.GetRequirement(data.ClaimedLevel);
            // Claimability before the change, so the notice only fires on the transition: with
            // requirement 10 and 8 points, adding 5 gives 13 and shows the notice, but at 12
            // points it was already claimable and stays quiet.
            bool wasClaimable = data.ClaimedLevel < info.MaxLevel && !(data.CurrentPoint < requirement);
            // data is the same object stored in the dictionary, so the requirement check below
            // sees the new total.
            mData[id].CurrentPoint += num;

            if (!wasClaimable && data.ClaimedLevel < info.MaxLevel && data.CurrentPoint >= requirement)
            {
                BattleHUD_TopRight.instance.AchievementNotice.SetActive(true);
                BattleHUD_TopRight.instance.OnNoticeUpdated();
            }


            if (!string.IsNullOrEmpty(info.GPSID))
            {
                // Google Play receives the raw increment, truncated to int.
                Singleton<GooglePlayServiceManager>.instance.IncrAchievement(info.GPSID, (int)num);
            }
        }

        public void AchievementAdd(string name, long num)
        {
            int id = FindAchievementIdByName(name);
            if (id >= 0)
            {
                this.AchievementAdd(id, num);
            }
        }

        public void AchievementSet(int id, long num)
        {
            if (id < 0)
                return;

            if (!mData.ContainsKey(id))
            {
                mData[id] = new AchievementData();
            }

            AchievementData data = mData[id];
            AchievementInfo info = ConfigManager.instance.mConfigAchievement.GetConfig(id);


            // Only raises the local total; a lower value leaves progress untouched, though it is
            // still sent to Google Play below.
            if (num > data.CurrentPoint)
            {
                long requirement = info.GetRequirement(data.ClaimedLevel);
                bool wasClaimable = data.ClaimedLevel < info.MaxLevel && !(data.CurrentPoint < requirement);
                data.CurrentPoint = num;

                if (!wasClaimable && data.ClaimedLevel < info.MaxLevel && data.CurrentPoint >= requirement)
                {
                    BattleHUD_TopRight.instance.AchievementNotice.SetActive(true);
                    BattleHUD_TopRight.instance.OnNoticeUpdated();
                }
            }


            if (!string.IsNullOrEmpty(info.GPSID))
            {
                Singleton<GooglePlayServiceManager>.instance.SetAchievement(info.GPSID, (int)num);
            }
        }

        public void AchievementSet(string name, long num)
        {
            int id = FindAchievementIdByName(name);
            if (id >= 0)
            {
                this.AchievementSet(id, num);
            }
        }

        public void ClaimAchievementReward(int id)
        {
            // Creates an empty entry when the id has none, so claiming never finds a missing
            // record.
            AchievementData data = GetAchievementData(id);
            AchievementInfo info = ConfigManager.instance.mConfigAchievement.GetConfig(id);
            if (data.ClaimedLevel >= info.MaxLevel)
                return;

            // The reward is read at the current claimed level before it is incremented, e.g.
            // ClaimedLevel 0 grants the level-0 reward and becomes 1.
            eAchievementRewardType type = info.GetRewardType(data.ClaimedLevel);
            long num = info.GetRewardNum(data.ClaimedLevel);

            data.ClaimedLevel++;

            switch (type)
            {
                case eAchievementRewardType.Diamond:
                    SingletonMono<GameDataManager>.instance.AddGem(num);

                    break;
                case eAchievementRewardType.WoodenChest:
                    SingletonMono<GameDataManager>.instance.AddFreeChest(0, (int)num);

                    break;
                case eAchievementRewardType.RareChest:
                    SingletonMono<GameDataManager>.instance.AddFreeChest(1, (int)num);

                    break;
                case eAchievementRewardType.CritDmgBuff:
                    // Buff rewards grant nothing directly; recomputing all buffs picks up the
                    // level just claimed.
                    ActiveAchievementBuff();
                    break;
                case eAchievementRewardType.DamageBuff:
                    ActiveAchievementBuff();
                    break;
            }
        }

        public AchievementData GetAchievementData(int id)
        {
            if(!mData.ContainsKey(id))
            {
                mData[id] = new AchievementData();
            }
            return mData[id];
        }

        /// <summary>
        /// Linear search of the configured list; -1 when the name is unknown, which both name
        /// overloads treat as a no-op.
        /// </summary>
        int FindAchievementIdByName(string name)
        {
            AchievementInfo info = mInfos.Find(x => x.Name == name);
            if (info != null)
            {
                return info.Id;
            }
            return -1;
        }

        public void ActiveAchievementBuff()
        {
            if(mPassiveSkills == null)
            {
                mPassiveSkills = new Dictionary<int, PassiveSkill>();

                for (int i = 0; i < mInfos.Count; ++i)
                {
                    AchievementInfo info = mInfos[i];
                    // Only the first reward's type decides whether an achievement is a buff
                    // achievement.
                    if(info.Rewards[0].Type == eAchievementRewardType.DamageBuff ||
                       info.Rewards[0].Type == eAchievementRewardType.CritDmgBuff)
                    {
                        SkillEffectStat skillEffectStat = new SkillEffectStat();
                        if(info.Rewards[0].Type == eAchievementRewardType.DamageBuff)
                        {
                            skillEffectStat.ClassName = "DamageBuffAll";
                        }
                        else if(info.Rewards[0].Type == eAchievementRewardType.CritDmgBuff)
                        {
                            skillEffectStat.ClassName = "CritDamBuffAll";
                        }
                        else
                        {
                            Debug.LogError("Unknow bonus effect");
                        }
                        skillEffectStat.Duration = 0.0f;


                        SkillStat stat = new SkillStat();
                        stat.SkillEffects = new List<SkillEffectStat>();
                        stat.SkillEffects.Add(skillEffectStat);

                        PassiveSkill passiveSkill = new PassiveSkill();

                        mPassiveSkills[info.Id] = passiveSkill;

                        // Every buff skill is attached to the alien hero.
                        passiveSkill.Init(stat, Singleton<HeroesManager>.instance.GetHero(eHeroId.ALIEN), false);
                    }
                }
            }

            foreach(var pair in mPassiveSkills)
            {
                int id = pair.Key;
                if(!mData.ContainsKey(id))
                {
                    continue;
                }
                AchievementData data = mData[id];
                // Buffs stay off until at least one level is claimed.
                if(data.ClaimedLevel <= 0)
                {
                    continue;
                }
                AchievementInfo info = ConfigManager.instance.mConfigAchievement.GetConfig(id);
                PassiveSkill passiveSkill = pair.Value;
                // Uses the reward of the last claimed level: with ClaimedLevel 3 the value comes
                // from level index 2. It replaces, rather than adds to, the values of earlier
                // levels.
                long num = info.GetRewardNum(data.ClaimedLevel - 1);

                // Damage is changed only while the skill is deactivated, then the skill is
                // reactivated with the new value.
                passiveSkill.DeActiveSkill();
                passiveSkill.Stat.SkillEffects[0].Damage = (int)num;
                passiveSkill.ActiveSkill();
            }
        }

        public object GetData()
        {
            return mData;
        }

        public void SetData(string data)
        {
            // An empty save string starts fresh progress; anything else is parsed as JSON with
            // Unity's JsonUtility.
            if (data == string.Empty)
            {
                mData = new AchievementDictionary();
            }
            else
            {
                mData = JsonUtility.FromJson<AchievementDictionary>(data);
            }
        }

        public void RegisterSaveData()
        {
            // Registers this object under that key; GetData and SetData implement the ISaveData
            // side of the exchange.
            SaveGameManager.instance.RegisterMandatoryData("AchievemeData", this);
        }
    }
}
