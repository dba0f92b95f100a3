/*
 * Runs the enemy side of a stage. SpawnWave takes positions and stats from StagesManager, creates
 * enemies through SpawnEnemy and may start a boss intro. OnEnemyDead removes the dead and refills
 * from the pending count, while SpawnEnemyReward and SpawnReward turn kills into coin, equipment
 * and diamond drops through CoinLogic. mEnemies (live enemies) and mEnemyRemain (enemies not yet
 * spawned) together describe the wave, and IsWaveFinished is true only when both are empty.
 * Listeners hear of changes through OnEnemyChange and OnUpdateBossStatus, with boss HP and time
 * ratios pushed in through UpdateBossInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using RalraLia;
using RalraLia.Analytics;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Item;
using TormeRix.UI;
using CharacterInfo = TormeRix.Gameplay.CharacterInfo;

namespace TormeRix.Manager
{
    public class WavesManager : Singleton<WavesManager>
    {
        /// <summary>
        /// Live enemies of the current wave; emptied at the start of each wave, by ForceEndWave and
        /// after a mirror hero dies.
        /// </summary>
        public List<EnemyLogic> mEnemies = new List<EnemyLogic>();

        /// <summary>
        /// Enemies still to spawn in this wave; SpawnWave sets it and every SpawnEnemy call lowers
        /// it by one.
        /// </summary>
        int mEnemyRemain = 0;

        /// <summary>
        /// Rolled in 0..99 on Awake and again after each boss death.
        /// </summary>
        int mGoldBossRandom = 999;

        int[] mEnemyList;
        const int MaxEnemy = 5;

        /// <summary>
        /// Boss HP and time ratios, reset to 1 at each wave and replaced through UpdateBossInfo.
        /// </summary>
        private float mCurrentBossHPRatio;
        private float mCurrentBossTimeRatio;
        private BigInteger mBossMaxHP;

        /// <summary>
        /// Handle returned by CutSceneManager.StartIntro, kept so ForceEndWave can stop the intro;
        /// 0 when no intro was started.
        /// </summary>
        private int mBossAppearEffect;

        /// <summary>
        /// Percent chance per spawn: Random.Range(0, 100) below 10 hits on rolls 0 to 9, so 10 in
        /// 100.
        /// </summary>
        private const float GoldEnemyRate = 10;
        private const int GoldEnemyId = 14;
        /// <summary>
        /// Set true at the start of each non-boss wave and cleared after the first gold enemy, so a
        /// wave holds at most one.
        /// </summary>
        private bool mCanSpawnGoldEnemy = false;

        /// <summary>
        /// Free spawn spots. SpawnEnemy removes the spot it uses and OnEnemyDead returns the dead
        /// enemy's spot.
        /// </summary>
        private List<Vector3> mRemainPosList = new List<Vector3>();

        public event CustomDelegate.void_None OnEnemyChange;
        public event CustomDelegate.void_None OnUpdateBossStatus;
        public event CustomDelegate.void_None EventOnEnemyDead;

        private const int GoldBossId = 999;

        void Awake()
        {
            mGoldBossRandom = Random.Range(0, 100);
        }

        /// <summary>
        /// A normal wave picks one of these at random; boss waves play their own clip.
        /// </summary>
        string[] MonsterAppearSFX = {
            "Assets/Resources_Asset/Common/Sound/SFX/MonsterNoise1.mp3",
            "Assets/Resources_Asset/Common/Sound/SFX/MonsterNoise2.mp3",
            "Assets/Resources_Asset/Common/Sound/SFX/MonsterNoise3.mp3",
            "Assets/Resources_Asset/Common/Sound/SFX/MonsterNoise4.mp3",
            "Assets/Resources_Asset/Common/Sound/SFX/MonsterNoise5.mp3",
        };

        /// <summary>
        /// Enemy ids whose appearance as a boss plays a cut-scene intro, once per id as recorded by
        /// SettingManager.
        /// </summary>
        static int[] EnemyNeedToIntroList = new int[]
        {
            101,102,103,104,105
        };

        public bool SpawnWave(bool isBossWave, bool forceFightBoss = false)
        {
            mEnemies.Clear();

            mCanSpawnGoldEnemy = !isBossWave;
            lock (mRemainPosList)
            {
                mRemainPosList.Clear();
                // Indices here are 1-based and shifted by one below, so the boss stands at map
                // position 5 and normal enemies use positions 0-4 and 6-8.
                List<int> posIndexList = isBossWave ? new List<int>() { 5 + 1 } : new List<int>() { 1, 2, 3, 4, 5, 7, 8, 9 };
                for (int i = 0; i < posIndexList.Count; i++)
                    mRemainPosList.Add(StagesManager.instance.GetMapPos(posIndexList[i] - 1));
            }

            // Random.Range on ints excludes the upper bound, so a normal wave has 2 to 4 enemies
            // and a boss wave has one.
            var remain = isBossWave ? 1 : Random.Range(2, 5);
            mEnemyRemain = remain;

            BigInteger damage = isBossWave ? StagesManager.instance.BossDamage : StagesManager.instance.EnemyDamage;
            float speed = isBossWave ? StagesManager.instance.BossSpeed : StagesManager.instance.EnemySpeed;
            BigInteger hp = isBossWave ? StagesManager.instance.BossHp : StagesManager.instance.EnemyHp;

            // Must be set before SpawnEnemy runs, since SpawnEnemy draws enemy ids from this list.
            mEnemyList = isBossWave ? StagesManager.instance.GetCurrentLevelBossList() : StagesManager.instance.GetCurrentLevelEnemyList();

            if (remain > MaxEnemy)
                remain = MaxEnemy;
            for (int i = 0; i < remain; ++i)
            {
                SpawnEnemy(hp, damage, speed);
            }

            mBossAppearEffect = 0;
            // The intro plays only when the boss id is in EnemyNeedToIntroList, it has not been
            // seen before and no cut scene is running; the seen flag is saved at once. Otherwise a
            // boss whose graphic has MiniBossAppearFX plays that effect instead.
            if (isBossWave && System.Array.Exists(EnemyNeedToIntroList, x => x == mEnemyList[0]) && !SettingManager.instance.IsBossIntroPlayed(mEnemyList[0]) && !CutSceneManager.instance.OnCutScene)
            {
                mBossAppearEffect = CutSceneManager.instance.StartIntro(mEnemies[0].gameObject, new Vector3(0, -2), mEnemies[0].transform.position);
                SettingManager.instance.ViewBossIntro(mEnemyList[0]);
                Singleton<SaveGameManager>.instance.Save(false, true);
            }
            else if (isBossWave && mEnemies[0].mCharacterGraphic.GetComponent<MiniBossAppearFX>())
            {
                mEnemies[0].mCharacterGraphic.GetComponent<MiniBossAppearFX>().StartEffect();
            }

            if (isBossWave)
            {
                // The boss element comes from the chapter reward config: the main boss element on
                // main boss stages, otherwise a mini boss element chosen by StagesManager for this
                // level.
                int curLevel = StagesManager.instance.GetCurrentLevel();
                ChapterRewardData rewardInfo = ConfigManager.instance.mConfigChapterReward.GetConfigByStage(curLevel);
                if(rewardInfo.IsMainBossStage(curLevel))
                    mEnemies[0].CharacterInfo.CharacterElement = rewardInfo.MainBossElement;
                else
                    mEnemies[0].CharacterInfo.CharacterElement = StagesManager.instance.GetUnchangeRandomMiniBossElement(curLevel, rewardInfo.MiniBossElement);
            }

            SoundManager.instance.PlaySFX(isBossWave ? "Assets/Resources_Asset/Common/Sound/SFX/Boss_Appear.mp3" : MonsterAppearSFX[Random.Range(0, MonsterAppearSFX.Length)]);

            // The ratios are reset before listeners are told, so they read full values for the new
            // wave.
            mCurrentBossHPRatio = 1.0f;
            mCurrentBossTimeRatio = 1.0f;
            OnEnemyChange();

            return true;
        }

        /// <summary>
        /// Takes a random free spot, picks a config, writes the given HP, damage and attack speed
        /// into it, then instantiates and registers the enemy and lowers mEnemyRemain.
        /// </summary>
        void SpawnEnemy(BigInteger hp, BigInteger damage, float speed)
        {
            Vector3 pos;
            lock (mRemainPosList)
            {
                int randIndex = Random.Range(0, mRemainPosList.Count);
                pos = mRemainPosList[randIndex];
                mRemainPosList.RemoveAt(randIndex);
            }
            CharacterInfo enemyInfo;

            if (mCanSpawnGoldEnemy && Random.Range(0, 100) < GoldEnemyRate)
            {
                enemyInfo = ConfigManager.instance.mConfigEnemies.GetConfig(GoldEnemyId);
                mCanSpawnGoldEnemy = false; //只出現1隻
            }
            else
            {
                // Counts OGRE and GOLEM enemies already live. Once there are two, any draw that
                // would add another is rerolled, so a wave holds at most two of them.
                int golemNum = 0;
                for (int i = 0; i < mEnemies.Count;++i)
                {
                    string name = mEnemies[i].CharacterInfo.Name;
                    if (name.Contains("OGRE") || name.Contains("GOLEM"))
                    {
                        ++golemNum;
                    }
                }

                do
                {
                    enemyInfo = ConfigManager.instance.mConfigEnemies.GetConfig(mEnemyList[Random.Range(0, mEnemyList.Length)]);
                }
                while (golemNum >= 2 && (enemyInfo.Name.Contains("OGRE") || enemyInfo.Name.Contains("GOLEM")));
            }

            string prefabpath = enemyInfo.PrefabPath;

            // Configs with ids of 1000 and above load their prefab from under the hero asset path.
            if(enemyInfo.id >= 1000)
            {
                prefabpath = TapGlobalConfig.AssetHeroPath + enemyInfo.PrefabPath;
            }

            EnemyLogic enemy = GameObject.Instantiate(ResourceManager.Load<GameObject>(prefabpath)).GetComponent<EnemyLogic>();

            enemy.transform.position = pos;
            // These stats are written into the object GetConfig returned, before Init receives it.
            enemyInfo.Hp = hp;
            enemyInfo.Damage = damage;
            enemyInfo.AttackSpeed = speed;
            enemy.Init(enemyInfo, new CharacterStat());

            mEnemies.Add(enemy.GetComponent<EnemyLogic>());

            mEnemyRemain--;
        }

        /// <summary>
        /// Replaces the whole wave with one copy of a random hero, placed where the boss stands;
        /// does nothing when HeroesManager returns no hero.
        /// </summary>
        public void SpawnMirrorHero()
        {
            HeroStat heroStat = HeroesManager.instance.GetRandomHeroForCreateMirror();
            if(heroStat == null)
                return;

            CharacterInfo heroInfo = ConfigManager.instance.mConfigHeroes.GetConfigHero(heroStat.HeroID);
            // Clamped to 0..sMaxEvolutionLevel because it indexes EvolutionLevelInfos to choose
            // the mirror prefab.
            int evolutionLevel = heroStat.EvolutionLevel;
            if (evolutionLevel < 0)
                evolutionLevel = 0;
            else if(evolutionLevel > HeroLogic.sMaxEvolutionLevel)
                evolutionLevel = HeroLogic.sMaxEvolutionLevel;

            MirrorHeroLogic enemy = GameObject.Instantiate(ResourceManager.Load<GameObject>(TapGlobalConfig.AssetHeroPath + heroInfo.EvolutionLevelInfos[evolutionLevel].MirrorHeroPrefabPath)).GetComponent<MirrorHeroLogic>();

            enemy.transform.position = StagesManager.instance.GetMapPos(5); //站在BOSS原本的位置

            // Stats start from enemy config 0 and scale the stage's normal enemy values: attack
            // speed halved, HP tripled and damage doubled.
            CharacterInfo enemyInfo = ConfigManager.instance.mConfigEnemies.GetConfig(0);
            enemyInfo.AttackSpeed = StagesManager.instance.EnemySpeed / 2f;
            enemyInfo.Hp = StagesManager.instance.EnemyHp * 3;
            enemyInfo.Damage = StagesManager.instance.EnemyDamage * 2;
            enemy.Init(enemyInfo, new CharacterStat());
            enemyInfo.id = heroInfo.id;//借 ID 傳遞, 出生時計算需要時間

            mEnemies.Clear();
            mEnemies.Add(enemy);
            // With nothing pending, the wave counts as finished once the mirror hero leaves
            // mEnemies.
            mEnemyRemain = 0;

            OnEnemyChange();
        }

        /// <summary>
        /// Gives the copied hero one relic and a piece drop, or a random created hero when the
        /// copied one is not found. It then drops half the boss gold scaled by buffs and clears the
        /// wave.
        /// </summary>
        public void OnMirrorHeroDie()
        {
            // Reads the hero id that SpawnMirrorHero wrote into the mirror's CharacterInfo after
            // Init.
            int heroID = mEnemies[0].CharacterInfo.id;
            HeroLogic hero = HeroesManager.instance.GetCreatedHero(heroID);
            if (hero == null) 
            {
                var heroes = new List<HeroLogic>(HeroesManager.instance.Heroes.Values);
                var rand = Random.Range(0, heroes.Count);
                hero = heroes[rand];
                heroID = (hero.CharacterStat as HeroStat).HeroID;
            }

            hero.GainRelic(1);

            SpawnReward(hero.CharacterInfo.HeroAvatarPath + "1_Piece.png",
                        1, mEnemies[0].transform.position, heroId: hero.CharacterInfo.id);

            float buffValue = 1.0f;
            if(CharacterLogic.OnBuffEnemyGoldEvent != null)
                CharacterLogic.OnBuffEnemyGoldEvent(ref buffValue);
            // Unlike SpawnEnemyReward, the factor is folded into the buff; e.g. buff 1, bonus 50
            // gives 2.5, which the cast keeps.
            if (SingletonMono<GameDataManager>.instance.IsDoubleGoldBuff())
                buffValue *= 2.0f + BoosterUpgradeTemplate.GetBoosterGoldBonus(SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel()) / 100f;
            // The halving comes after the buff: BossGold 100 with a buff of 2.5 drops 100 × 2.5 /
            // 2 = 125.
            SpawnReward("Assets/Resources_Asset/Common/Image/Item/coin_drop.png",
                        StagesManager.instance.BossGold * (BigInteger)buffValue / 2, mEnemies[0].transform.position);

            mEnemies.Clear();
        }

        public bool IsWaveFinished()
        {
            return (mEnemies.Count == 0) && (mEnemyRemain == 0);
        }

        /// <summary>
        /// Drops a killed enemy's gold in several piles, plus any equipment and diamonds; for a
        /// boss it also reports the death to StagesManager.
        /// </summary>
        public void SpawnEnemyReward(GameObject enemy, bool isBoss, float multiplier = 1.0f)
        {
            int remain;
            BigInteger coinValue;
            if (isBoss)
            {
                // Bosses drop 10 to 16 coin piles and normal enemies 1 to 3, since the upper bound
                // is exclusive.
                remain = Random.Range(10, 16 + 1);
                float buffValue = 1.0f;
                if (CharacterLogic.OnBuffBossGoldEvent != null)
                    CharacterLogic.OnBuffBossGoldEvent(ref buffValue);

                coinValue = StagesManager.instance.BossGold * (BigInteger)buffValue;

                // In normal mode, level 13 gives no equipment, level 25 always gives one, and
                // levels above 15 give one with a 5 in 100 chance. Equipment lands in the wide
                // area and uses its first character requirement as the hero id.
                if (StagesManager.instance.IsNormalMode()
                    && StagesManager.instance.GetCurrentLevel() == 13)
                {
                }
                else if (StagesManager.instance.IsNormalMode()
                    && StagesManager.instance.GetCurrentLevel() == 25)
                {
                    EquipmentData equip = InventoryManager.instance.GenerateEquipment(-1, 0);
                    SpawnReward(ConfigManager.instance.mConfigEquipmentTemplate.GetConfig(equip.TemplateId).ImagePath,
                                1, enemy.transform.position, isBoss, equip.CharacterRequirement[0]);
                    InventoryManager.instance.AddEquipment(equip);
                }
                else if (Random.Range(0, 100) < 5
                         && StagesManager.instance.IsNormalMode() && StagesManager.instance.GetCurrentLevel() > 15)
                {
                    EquipmentData equip = InventoryManager.instance.GenerateEquipment(-1, -1);
                    SpawnReward(ConfigManager.instance.mConfigEquipmentTemplate.GetConfig(equip.TemplateId).ImagePath,
                                1, enemy.transform.position, isBoss, equip.CharacterRequirement[0]);
                    InventoryManager.instance.AddEquipment(equip);
                }

                // Reached only on the boss branch, after any equipment has been added to the
                // inventory.
                StagesManager.instance.OnBossDead();
            }
            else
            {
                remain = Random.Range(1, 4);
                float buffValue = 1.0f;
                if (CharacterLogic.OnBuffEnemyGoldEvent != null)
                    CharacterLogic.OnBuffEnemyGoldEvent(ref buffValue);
                coinValue = StagesManager.instance.EnemyGold * (BigInteger)buffValue;
            }
            // The cast keeps the fraction (to six decimal places), so a multiplier below 1 scales
            // the coin value down.
            coinValue *= (BigInteger)multiplier;
            
            // Double gold applies to the whole value after the multiplier and before it is split
            // into piles.
            if(SingletonMono<GameDataManager>.instance.IsDoubleGoldBuff())
                coinValue *= (BigInteger)(2.0f + BoosterUpgradeTemplate.GetBoosterGoldBonus(SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel()) / 100f);

            SoundManager.instance.PlaySFX(isBoss ? "Assets/Resources_Asset/Common/Sound/SFX/Boss_Death.mp3" : "Assets/Resources_Asset/Common/Sound/SFX/MonsterDeath.mp3");
            // Splits the value across the remaining piles; e.g. 10 over 3 gives 3.333333, 3.333333,
            // 3.333334. When the value is below the pile count each pile gets at least 1 and the
            // loop stops once it runs out.
            while (remain > 0 && coinValue > 0)
            {
                var pileValue = coinValue / remain;
                remain--;
                if (pileValue < 1)
                    pileValue = 1;
                coinValue -= pileValue;
                SpawnReward("Assets/Resources_Asset/Common/Image/Item/coin_drop.png", pileValue,
                            enemy.transform.position, isBoss);
            }

            // Buff listeners set a per-thousand chance; with no listener or a rate of 0 nothing
            // drops, otherwise 1 to 5 diamonds drop.
            int diamondDropRate = 0;
            if (CharacterLogic.OnBuffDiamondDropRateEvent != null)
                CharacterLogic.OnBuffDiamondDropRateEvent(ref diamondDropRate);
            if (diamondDropRate > 0 && Random.Range(0, 1000) < diamondDropRate) 
                SpawnReward("Assets/Resources_Asset/Common/Image/Item/diamon.png",
                            Random.Range(1, 6), enemy.transform.position, isBoss);
        }

        /// <summary>
        /// Lays X_NUM * Y_NUM coins on a grid inside mGoldArea with up to one unit of jitter.
        /// X_NUM or Y_NUM of zero divides by zero.
        /// </summary>
        public void SpawnGoldRain(BigInteger totalGold, int X_NUM, int Y_NUM)
        {
            // With X_NUM 3 and Y_NUM 2 there are 6 coins; coin i takes column i % 3 and row i / 3,
            // so coin 4 lands near half the width and two thirds of the height.
            int coinCount = X_NUM * Y_NUM;
            var goldValue = totalGold;
            goldValue /= coinCount;
            float width = StagesManager.instance.mGoldArea[1].x - StagesManager.instance.mGoldArea[0].x;
            float height = StagesManager.instance.mGoldArea[1].y - StagesManager.instance.mGoldArea[0].y;
            Vector3 fromPos = Vector3.zero;
            for (int i = 0; i < coinCount; ++i)
            {
                fromPos.x = StagesManager.instance.mGoldArea[0].x + width / (X_NUM + 1) * (i % X_NUM + 1) + Random.Range(-1f, 1f);
                fromPos.y = StagesManager.instance.mGoldArea[0].y + height / (Y_NUM + 1) * (i / X_NUM + 1) + Random.Range(-1f, 1f);
                fromPos.z = fromPos.y;
                // Each coin carries its share plus 1 and falls from 10 units above its landing
                // spot, whose z copies its y.
                CoinLogic.CreateCoin("Assets/Resources_Asset/Common/Image/Item/coin_drop.png", (goldValue + 1), fromPos + new Vector3(0f, 10f), fromPos);
            }
        }

        /// <summary>
        /// The replacement spawns before the dead enemy's spot is returned, so it cannot reuse that
        /// spot.
        /// </summary>
        public void OnEnemyDead(EnemyLogic enemy, bool isBoss)
        {
            mEnemies.Remove(enemy);

            // Only normal enemies are replaced, and only while spawns are still pending.
            if (!isBoss && mEnemyRemain > 0)
            {
                SpawnEnemy(StagesManager.instance.EnemyHp, StagesManager.instance.EnemyDamage, StagesManager.instance.EnemySpeed);
                lock (mRemainPosList)
                {
                    mRemainPosList.Add(enemy.transform.position);
                }
            }

            if (isBoss)
            {
                mGoldBossRandom = Random.Range(0, 100);
            }
    
            OnEnemyChange();

            if(EventOnEnemyDead != null)
                EventOnEnemyDead();
        }

        /// <summary>
        /// Sends the reward from currentPos to a random point in a box ±5 units around it (±7 when
        /// largeArea), clipped to mGoldArea. For example, at x 2 with the area starting at x 0 and
        /// largeArea false, x lands between 0 and 7.
        /// </summary>
        public void SpawnReward(string reward_name, BigInteger value, Vector3 currentPos, bool largeArea = false, int heroId = -1)
        {
            Vector3[] createArea = new Vector3[2];
            float offset = largeArea ? 7 : 5;
            createArea[0] = currentPos - new Vector3(offset, offset);
            createArea[1] = currentPos + new Vector3(offset, offset);

            createArea[0].x = Mathf.Max(createArea[0].x, StagesManager.instance.mGoldArea[0].x);
            createArea[0].y = Mathf.Max(createArea[0].y, StagesManager.instance.mGoldArea[0].y);
            createArea[1].x = Mathf.Min(createArea[1].x, StagesManager.instance.mGoldArea[1].x);
            createArea[1].y = Mathf.Min(createArea[1].y, StagesManager.instance.mGoldArea[1].y);


            CoinLogic.CreateCoin(reward_name, value, currentPos,
                                 new Vector3(Random.Range(createArea[0].x, createArea[1].x),
                                 Random.Range(createArea[0].y, createArea[1].y)), heroId);
        }

        /// <summary>
        /// Like the overload above, but the box is ±4 units around forcePos while the coin still
        /// starts at currentPos.
        /// </summary>
        public void SpawnReward(string reward_name, BigInteger value, Vector3 currentPos, Vector3 forcePos)
        {
            Vector3[] createArea = new Vector3[2];
            float offset = 4;
            createArea[0] = forcePos - new Vector3(offset, offset);
            createArea[1] = forcePos + new Vector3(offset, offset);

            createArea[0].x = Mathf.Max(createArea[0].x, StagesManager.instance.mGoldArea[0].x);
            createArea[0].y = Mathf.Max(createArea[0].y, StagesManager.instance.mGoldArea[0].y);
            createArea[1].x = Mathf.Min(createArea[1].x, StagesManager.instance.mGoldArea[1].x);
            createArea[1].y = Mathf.Min(createArea[1].y, StagesManager.instance.mGoldArea[1].y);

            CoinLogic.CreateCoin(reward_name, value, currentPos,
                                 new Vector3(Random.Range(createArea[0].x, createArea[1].x),
                                 Random.Range(createArea[0].y, createArea[1].y)));
        }

        /// <summary>
        /// Stops any boss intro that is running and destroys every live enemy.
        /// </summary>
        public void ForceEndWave()
        {
            CutSceneManager.instance.ForceStopCoroutine(mBossAppearEffect);
            foreach (var enemy in mEnemies)
                GameObject.Destroy(enemy.gameObject);
            mEnemies.Clear();
        }

        /// <summary>
        /// Pays out pending enemies as gold at once and deals max-HP damage to each attackable
        /// enemy; returns true if either happened.
        /// </summary>
        public bool InstantKill()
        {
            bool anyKilled = false;
            if (mEnemyRemain > 0)
            {
                // For example, 3 pending enemies with EnemyGold 20 drop one reward worth 60 at map
                // position 5.
                SpawnReward("Assets/Resources_Asset/Common/Image/Item/coin_drop.png", StagesManager.instance.EnemyGold * mEnemyRemain, StagesManager.instance.GetMapPos(5));
                mEnemyRemain = 0;
                anyKilled = true;
            }

            lock (mEnemies)
            {
                // Loops over a copy, so changes to mEnemies while damage is applied do not disturb
                // the loop.
                var enemies = mEnemies.ToArray();
                for (int i = 0; i < enemies.Length; ++i)
                {
                    if (enemies[i] != null && enemies[i].CanBeAttacked())
                    {
                        TimeEffect.SpawnLighting(enemies[i].transform.position);
                        enemies[i].ApplyDamage(new Damage(enemies[i].GetMaxHP(), Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE, true, false));
                        anyKilled = true;
                    }
                }
            }

            return anyKilled;
        }

        /// <summary>
        /// Picks a random attackable enemy; returns null when none are live or none can be
        /// attacked.
        /// </summary>
        public CharacterLogic GetTarget()
        {
            if (mEnemies.Count == 0)
                return null;

            List<EnemyLogic> targetPool = new List<EnemyLogic>();
            foreach (var enemy in mEnemies)
                if (enemy.CanBeAttacked())
                    targetPool.Add(enemy);
            
            if (targetPool.Count > 0)
                return targetPool[Random.Range(0, targetPool.Count)];
            return null;
        }

        /// <summary>
        /// hp and time are ratios, stored for GetBossCurrentHPRatio and GetBossCurrentTimeRatio.
        /// </summary>
        public void UpdateBossInfo(BigInteger maxHP, float hp, float time)
        {
            mBossMaxHP = maxHP;
            mCurrentBossHPRatio = hp;
            mCurrentBossTimeRatio = time;
            OnUpdateBossStatus();
        }

        /// <summary>
        /// Counts live enemies plus those still pending.
        /// </summary>
        public int GetRemainEnemy()
        {
            return mEnemies.Count + mEnemyRemain;
        }

        public float GetBossCurrentHPRatio()
        {
            return mCurrentBossHPRatio;
        }

        public BigInteger GetBossMaxHP()
        {
            return mBossMaxHP;
        }

        public float GetBossCurrentTimeRatio()
        {
            return mCurrentBossTimeRatio;
        }
    }
}
