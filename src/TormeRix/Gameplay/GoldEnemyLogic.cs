/*
 * Enemy that drops gold while it is hit rather than fighting: it clears mAttackTimer before every
 * base update and uses a kill-reward factor of 10. Each hit that leaves HP above zero adds the
 * stage's per-hit gold to a stack, and the stack is spawned as a coin drop once the tick throttle
 * allows.
 */
using RalraLia;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TormeRix.Manager;

namespace TormeRix.Gameplay
{
    public class GoldEnemyLogic : EnemyLogic
    {
        private BigInteger mGoldStack;

        private long mLastCoinTime;


        public override void Init(CharacterInfo info, CharacterStat stat)
        {
            base.Init(info, stat);

            mGoldFactor = 10;
            mGoldStack = 0;
        }

        protected override void CharacterUpdate(float dt)
        {
            mAttackTimer = 0;
            base.CharacterUpdate(dt);
        }

        public override void ApplyDamage(Damage _damage)
        {
            base.ApplyDamage(_damage);

            // A killing blow adds no hit gold; it only drops any stack still pending.
            if (mCurrentHP <= 0)
            {
                if (mGoldStack > 0)
                {
                    WavesManager.instance.SpawnReward("Assets/Resources_Asset/Common/Image/Item/coin_drop.png", mGoldStack, transform.position,
                        mCharacterInfo.Boss);
                    mGoldStack = 0;
                }

                return;
            }

            // Bosses use BossGold and other enemies use EnemyGold, added on each hit.
            mGoldStack += mCharacterInfo.Boss ? StagesManager.instance.BossGold : StagesManager.instance.EnemyGold;
            if (System.DateTime.Now.Ticks - mLastCoinTime > 1000)
            {
                mLastCoinTime = System.DateTime.Now.Ticks;
                WavesManager.instance.SpawnReward("Assets/Resources_Asset/Common/Image/Item/coin_drop.png", mGoldStack, transform.position,
                    mCharacterInfo.Boss);
                mGoldStack = 0;
            }
        }

    }
}
