/*
 * Runs one character in a Unity battle: its stats, its automatic normal attack, outgoing damage,
 * incoming damage, and its HP display and death. Setup runs in this order: InitEvolutionLevel
 * builds skills and loads assets, then CharacterStart binds the graphic and marks the character
 * ready. Each frame, CharacterUpdate advances an attack timer, and NormalAttack starts the
 * animation and rolls a crit. OnDoneNormalAttackAni then builds a Damage through GetNormalDamage
 * and sends it to targets, either directly or through bullets; ApplyDamage resolves it on the
 * receiver. Buffs are ref-delegate chains: instance ones belong to one character, and static "All"
 * ones are shared by every character.
 */
using System;
using RalraLia;
using UnityEngine;
using TormeRix.Config;
using TormeRix.Manager;
using DG.Tweening;
using System.Collections.Generic;

namespace TormeRix.Gameplay
{
    public class CharacterLogic:MonoBehaviour
    {
        /// <summary>
        /// Read-only configuration: evolution level entries, boss and ranged flags, element, crit
        /// values and asset paths.
        /// </summary>
        protected CharacterInfo mCharacterInfo;
        public CharacterInfo CharacterInfo { get{return mCharacterInfo; } }

        /// <summary>
        /// Per-instance numbers (Hp, Damage, Armor, AttackSpeed, EvolutionLevel, Died);
        /// CharacterInit reads it, so it must be assigned first.
        /// </summary>
        protected CharacterStat mCharacterStat;
        public CharacterStat CharacterStat { get{return mCharacterStat; } }

        /// <summary>
        /// Components added to the graphic object as hit effects; OnDead clears this list.
        /// </summary>
        protected List<Component> mGraphicEffects = new List<Component>();

        [HideInInspector]
        public CharacterGraphic mCharacterGraphic;

        /// <summary>
        /// Seconds accumulated toward the next normal attack; reset to 0 after each attack.
        /// </summary>
        protected float mAttackTimer = 0;

        protected int mGraphicIndex = 0;
        public int GraphicIndex { get{return mGraphicIndex;} }

        /// <summary>
        /// Non-boss characters attack only while this is non-null; bosses ignore it and hit every
        /// hittable hero.
        /// </summary>
        protected CharacterLogic mTarget;
        public CharacterLogic AttackTarget { get{return mTarget;} }

        /// <summary>
        /// Bullets fired per target by a ranged attack; values of 0 or 1 both fire one bullet.
        /// </summary>
        protected int mMultiBullet =0;
        public int MultiBullet{set{mMultiBullet = value;}}

        /// <summary>
        /// May be null; every use in this class checks for that.
        /// </summary>
        protected HPBar mHPBar;

        /// <summary>
        /// Indexed [attacker element][defender element]: 1 is an advantage, -1 a disadvantage, 0
        /// neutral; row and column 0 are all neutral.
        /// </summary>
        protected readonly static float[][] ElementAttackPower = new float[][] 
        {
            new float[7] { 0, 0, 0, 0, 0, 0, 0 },
            new float[7] { 0, 0, -1, 0, 1, 0, 0 },
            new float[7] { 0, 1, 0, -1, 0, 0, 0 },
            new float[7] { 0, 0, 1 , 0, -1, 0, 0 },
            new float[7] { 0, -1, 0, 1, 0, 0, 0 },
            new float[7] { 0, 0, 0, 0, 0, 0, 1 },
            new float[7] { 0, 0, 0, 0, 0, 1, 0 },
        };

        public HPBar HPBar {get { return mHPBar; }}
        public Skill CurrentSkill {get{return mCurrentSkill;}}
        public BigInteger CurrentDamage {get{return mCurrentDamage;}}

        /// <summary>
        /// Damage and time of the leader hero's normal hits; only GetLeaderDPS prunes it.
        /// </summary>
        List<DameAndTime> LeaderTapDamageList = new List<DameAndTime>();

        /// <summary>
        /// Pairs one hit's damage with the Time.time at which it was dealt.
        /// </summary>
        private class DameAndTime
        {
            public float Time = 0;
            public BigInteger Damage;
            public DameAndTime(BigInteger d, float t)
            {
                Damage = d;
                Time = t;
            }
        }

        /// <summary>
        /// Drops entries older than one second, then sums the rest. Example: hits of 10 at t=4.2
        /// and 20 at t=5.0, read at t=5.5, remove the first (age 1.3) and return 20.
        /// </summary>
        public BigInteger GetLeaderDPS()
        {
            var currentTime = Time.time;
            LeaderTapDamageList.RemoveAll(x => currentTime - x.Time > 1);
            BigInteger damage = 0 ;
            for (int i = 0; i < LeaderTapDamageList.Count; i++)
            {
                damage += LeaderTapDamageList[i].Damage;
            }
            return damage;
        }

		/// <summary>
		/// Subscribers receive the value by ref, so in a multicast chain each one sees and can
		/// change the result of the ones before it.
		/// </summary>
		public delegate void RefAction<T>(ref T value);
		/// <summary>
		/// Raised at the start of ApplyDamage so subscribers can alter incoming damage before armor
		/// and element are applied.
		/// </summary>
		public RefAction<Damage> OnApplyDamageEvent { get; set; }

		public RefAction<Damage> OnBuffAttackEvent { get; set; }
		public RefAction<Damage> OnBuffSplashEvent { get; set; }
		/// <summary>
		/// The static "All" chains affect every character, but only those with a non-null
		/// HeroAvatarPath; the speed chain also needs a path longer than two characters.
		/// </summary>
		public static RefAction<Damage> OnBuffAllAttackEvent { get; set; }

		public RefAction<float> OnBuffCritRateEvent { get; set; }
		public static RefAction<float> OnBuffAllCritRateEvent { get; set; }

		public RefAction<float> OnBuffCritDamEvent { get; set; }
		public static RefAction<float> OnBuffAllCritDamEvent { get; set; }

		public RefAction<float> OnBuffSkillTimeEvent { get; set; }

		public RefAction<float> OnBuffSpeedEvent { get; set; }
		public static RefAction<float> OnBuffAllSpeedEvent { get; set; }

		public RefAction<float> OnBuffHPEvent { get; set; }

        /// <summary>
        /// These three static chains, like OnBuffSkillDamAttackEvent below, are not raised anywhere
        /// in this class.
        /// </summary>
        public static RefAction<float> OnBuffEnemyGoldEvent { get; set; }
        public static RefAction<float> OnBuffBossGoldEvent { get; set; }
        public static RefAction<int> OnBuffDiamondDropRateEvent { get; set; }

        public RefAction<float> OnBuffSkillDamAttackEvent { get; set; }

		/// <summary>
		/// Returns 1 plus the table entry scaled by ELEMENT_FACTOR as a percent. Example: with
		/// ELEMENT_FACTOR 20, an advantage gives 1.2, a disadvantage 0.8, neutral 1. The level
		/// config is fetched with id -1 on every call.
		/// </summary>
		public static float GetElementAttackPower( eCharacterElement from , eCharacterElement to )
        {
            var levelConfig = ConfigManager.instance.mConfigLevelNormalMode.GetConfig(-1);
            return 1 + ElementAttackPower[(int)from][(int)to] * levelConfig.ELEMENT_FACTOR/ 100;
        }

        /// <summary>
        /// Position captured in CharacterInit.
        /// </summary>
        [HideInInspector]
        public Vector3 mStandPos;

        /// <summary>
        /// Its height places floating damage text above the character in ApplyDamage.
        /// </summary>
        [HideInInspector]
        public UnityEngine.BoxCollider2D mBoxCollider;

        /// <summary>
        /// False while a normal attack animation or a skill plays; ApplyDamage then skips the hit
        /// animation and splash for enemies.
        /// </summary>
        protected bool mCanBeHit = true;

        protected Vector3 mInitScale;

        protected GameObject mBulletPrefab;

        protected GameObject mNormalAttackHitEffectOnTarget;
        protected GameObject mCritAttackHitEffectOnTarget;

        protected PassiveSkill[] mPassiveSkills;
        protected Skill mActiveSkill;
        protected Skill mCurrentSkill = null;

        protected int mCurrentArmor;
        protected BigInteger mCurrentHP;
        protected BigInteger mCurrentDamage;

        /// <summary>
        /// The crit rolled when an attack starts, kept so the animation and the applied damage
        /// agree.
        /// </summary>
        protected bool mIsCritAttack =false;

        /// <summary>
        /// Gates CharacterUpdate and CanBeAttacked; set by CharacterStart or DoneInitCharacter.
        /// </summary>
        protected bool mIsInited = false;

        public GameObject ShadowObj;

        /// <summary>
        /// During a tutorial, a cut scene, or a boss wave with the hero info popup stacked, the
        /// whole update is skipped, so attack timers and skill updates pause.
        /// </summary>
        void Update()
        {
            if(TutorialManager.instance.OnTutorial)
            {
                return;
            }

            if(CutSceneManager.instance.OnCutScene)
            {
                return;
            }

            if( StagesManager.instance.IsBossWave() && PopUpManager.instance.OnStackPopup("PopupHeroInfo"))
            {
                return;
            }

            CharacterUpdate(Time.deltaTime);
        }

        /// <summary>
        /// Sets z from y so that depth sorting follows height: a character at y=2 gets z=20, one at
        /// y=1 gets z=10.
        /// </summary>
        void LateUpdate()
        {
            if(CutSceneManager.instance.OnCutScene)
            {
                return;
            }

            var position = transform.position;
            position.z = position.y * 10;
            transform.position = position;
        }


        /// <summary>
        /// Runs setup, then startup; the base body uses the existing mCharacterInfo and
        /// mCharacterStat fields.
        /// </summary>
        public virtual void Init(CharacterInfo info, CharacterStat stat )
        {
            CharacterInit();
            CharacterStart();
        }

        /// <summary>
        /// Fills HP, then UpdateCurrentInfo sets damage and refills HP again, with the current
        /// buffs applied. It then builds skills and creates a shadow sprite child. The shadow's
        /// local scale is divided by the character's world x scale so its world size stays near
        /// 6x3; at lossyScale.x 2 the local scale is 3x1.5.
        /// </summary>
        public void CharacterInit()
        {
            mStandPos = transform.position;
            mInitScale = transform.localScale;
            mCurrentArmor = mCharacterStat.Armor;
            mCurrentHP = new BigInteger(GetMaxHp(mCharacterStat.Hp));
            UpdateCurrentInfo();
            InitEvolutionLevel();
            
            SpriteRenderer shadow = new GameObject().AddComponent<SpriteRenderer>();
            shadow.sprite = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Shadow.png");
            shadow.transform.SetParent(this.transform, false);
            shadow.transform.localPosition = new Vector3(0, 0, 1);
            shadow.transform.localScale = new Vector2(6, 3) / transform.lossyScale.x;

            ShadowObj = shadow.gameObject;
        }

        /// <summary>
        /// Does nothing without evolution entries. Passive skills always come from entry 0, and old
        /// ones are deactivated first, so calling this again does not stack them; only the first is
        /// initialized with the true flag. The active skill, bullet prefab and hit effects come
        /// from the entry at EvolutionLevel, with zero or negative levels using entry 0.
        /// </summary>
        protected void InitEvolutionLevel()
        {
            if(mCharacterInfo.EvolutionLevelInfos != null && mCharacterInfo.EvolutionLevelInfos.Count >0 )
            {
                if(mPassiveSkills != null) foreach (var p in mPassiveSkills) p.DeActiveSkill();
                mPassiveSkills = null;
                if(mCharacterInfo.EvolutionLevelInfos[0].PassiveSkills != null)
                {
                    mPassiveSkills = new PassiveSkill[ mCharacterInfo.EvolutionLevelInfos[0].PassiveSkills.Count];
                    for (int i = 0; i < mPassiveSkills.Length; i++){
                        mPassiveSkills[i] = new PassiveSkill();
                        mPassiveSkills[i].Init(mCharacterInfo.EvolutionLevelInfos[0].PassiveSkills[i], this, i == 0 );
                    }
                }

                // A level at or beyond the list's Count throws here.
                var activeSkillStat = mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].ActiveSkill;
                if(string.IsNullOrEmpty(activeSkillStat.ClassName))
                {
                    mActiveSkill = new Skill();
                }
                else
                {
                    // ClassName must name a Skill subclass inside the TormeRix.Gameplay
                    // namespace. Otherwise no type is found.
                    mActiveSkill = System.Activator.CreateInstance( System.Type.GetType( string.Format("TormeRix.Gameplay.{0}", activeSkillStat.ClassName) )) as Skill;
                }
                // An empty ClassName yields a base Skill, so mActiveSkill is non-null whenever
                // evolution entries exist.
                mActiveSkill.Init(activeSkillStat , this );


                mBulletPrefab = null;
                // Bullet paths get the hero asset prefix for HeroLogic or for ids of 1000 and
                // above; the hit-effect paths below get it only for HeroLogic.
                if(!string.IsNullOrEmpty( mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].BulletPrefabPath))
                {
                    var path = mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].BulletPrefabPath;
                    if(this is HeroLogic || mCharacterInfo.id >= 1000)
                    {
                        path = TapGlobalConfig.AssetHeroPath + mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].BulletPrefabPath;
                    }
                    mBulletPrefab = ResourceManager.Load<GameObject>( path );
                }

                mNormalAttackHitEffectOnTarget  = null;
                if(!string.IsNullOrEmpty( mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].NormalAttackHitEffectOnTarget))
                {
                    mNormalAttackHitEffectOnTarget = ResourceManager.Load<GameObject>( (this is HeroLogic ? TapGlobalConfig.AssetHeroPath : string.Empty) + mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].NormalAttackHitEffectOnTarget);
                }
                mCritAttackHitEffectOnTarget  = null;
                if(!string.IsNullOrEmpty( mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].CritAttackHitEffectOnTarget))
                {
                    mCritAttackHitEffectOnTarget = ResourceManager.Load<GameObject>( (this is HeroLogic ? TapGlobalConfig.AssetHeroPath : string.Empty) + mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].CritAttackHitEffectOnTarget);
                }


            }
        }

        /// <summary>
        /// Without an assigned graphic, the first child must exist and carry CharacterGraphic. The
        /// collider is read from that same object.
        /// </summary>
        protected virtual void CharacterStart()
        {
            if(mCharacterGraphic == null){
                mCharacterGraphic = transform.GetChild(0).GetComponent<CharacterGraphic>();
            }
            mCharacterGraphic.Init();

            mBoxCollider = mCharacterGraphic.GetComponent<BoxCollider2D>();

            mIsInited = true;
        }

        /// <summary>
        /// Bosses never attack on the timer, and no one does while a skill is running. The timer
        /// runs only with positive AttackSpeed and a target; AttackSpeed is seconds between
        /// attacks, shortened by buffs (2 with a 1.25 multiplier gives 1.6). The active skill
        /// updates every frame, bosses included.
        /// </summary>
        protected virtual void CharacterUpdate( float dt )
        {
            if(!mIsInited)return;
            if(!mCharacterInfo.Boss && mCurrentSkill == null){
                if( mCharacterStat.AttackSpeed > 0 && mTarget != null  ){
                    mAttackTimer += dt;
                    if(mAttackTimer >= GetNormalAttackSpeed( mCharacterStat.AttackSpeed ) ){
                        NormalAttack();
                        mAttackTimer = 0;                
                    }
                }
            }

            if(mActiveSkill != null){
                mActiveSkill.Update(dt);
            }
        }

        /// <summary>
        /// Starts the attack only; damage is dealt later in OnDoneNormalAttackAni. The character
        /// cannot react to hits until then.
        /// </summary>
        protected virtual void NormalAttack()
        {
            if(mCurrentSkill != null) return;
            mCanBeHit = false;
            mIsCritAttack = GenerateCrit();
            if(mCharacterInfo.AttackSFX != null && mCharacterInfo.AttackSFX != string.Empty) {
                SoundManager.instance.PlaySFX(mCharacterInfo.AttackSFX);
            }
            
            mCharacterGraphic.NormalAttack(mIsCritAttack);
        }

        #region Events

        /// <summary>
        /// Restores hit reactions, then picks targets: every hittable hero for a boss, otherwise
        /// mTarget. One Damage object is shared by all targets and bullets. Ranged characters spawn
        /// bullets at an offset from the current evolution entry; melee applies damage at once.
        /// </summary>
        public virtual void OnDoneNormalAttackAni()
        {
            mCanBeHit = true;
            List<CharacterLogic> targets = new List<CharacterLogic>();
            if(mCharacterInfo.Boss)
            {
                targets = HeroesManager.instance.GetCanBeHitHeroes();
            }
            else if(mTarget != null)
            {
                targets.Add(mTarget);
            }

            if( targets.Count == 0 ){
                return;
            }

            // Copied and cleared so the next attack starts without a crit.
            bool crit = mIsCritAttack;
            mIsCritAttack = false;
            Damage dam = GetNormalDamage(mCurrentDamage,crit);

            dam.mOnHitEffectPrefab = mNormalAttackHitEffectOnTarget;
            if(crit){
                dam.mOnHitEffectPrefab = mCritAttackHitEffectOnTarget;
            }     

            // Only the leader's hits feed GetLeaderDPS, recorded before the target's armor and
            // element.
            if(HeroesManager.instance.GetLeaderHero() == this)
            {
                LeaderTapDamageList.Add(new DameAndTime(dam.DamageValue, Time.time));
            }

            foreach (var t in targets)
            {
                if(mCharacterInfo.RangeAttack)
                {
                    Vector3 bulletSpawnPos = Vector3.zero;
                    if(mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel].BulletSpawnPosEx != null)
                    {
                        bulletSpawnPos = new Vector3(
                            mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel].BulletSpawnPosEx[0],
                            mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel].BulletSpawnPosEx[1],
                            mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel].BulletSpawnPosEx[2]
                        );
                    }
                    var bullet = GameObject.Instantiate<GameObject>( mBulletPrefab, transform.position + bulletSpawnPos, Quaternion.identity);
                    bullet.GetComponent<Bullet>().Init(dam, t);


                    // mMultiBullet is the total per target: at 3, the first bullet plus 2 more.
                    if( mMultiBullet > 1 )
                    {
                       for (int j = 0; j < mMultiBullet-1 ; j++)
                        {
                            bullet = GameObject.Instantiate(mBulletPrefab);
                            bullet.transform.position = transform.position + bulletSpawnPos;
                            bullet.GetComponent<Bullet>().Init(dam, t);
                        }
                    }    

                }else 
                {
                    t.ApplyDamage(dam);
                }
            }
        }

        #endregion

        #region Damage and Target Methods

        /// <summary>
        /// Uses current damage with no crit.
        /// </summary>
        public Damage GetNormalDamage()
        {
            return GetNormalDamage( mCurrentDamage,false);
        }

        /// <summary>
        /// Builds on a copy of baseDam, applies the attack buffs, the shared all-hero buff, then
        /// splash; crit sets the crit percent. Last, it multiplies by EvolutionLevel+1: base 100 at
        /// level 2 with no buffs gives 300.
        /// </summary>
        public Damage GetNormalDamage(BigInteger baseDam, bool crit)
        {
            Damage dam = new Damage( new BigInteger( baseDam ), Damage.eDamageType.EDT_Normal, this.CharacterInfo.CharacterElement, crit);
            if(OnBuffAttackEvent != null)
            {
                OnBuffAttackEvent(ref dam);
            }

            if( this.CharacterInfo.HeroAvatarPath != null && OnBuffAllAttackEvent != null )
            {
                OnBuffAllAttackEvent(ref dam);
            }

            if( OnBuffSplashEvent != null )
            {
                OnBuffSplashEvent(ref dam);
            }

            if( crit )
            {
                dam.CritDamPercent = GetCritDMGRate();
            }

            dam.DamageValue = dam.DamageValue * (mCharacterStat.EvolutionLevel + 1);

            return dam;
        }

        /// <summary>
        /// The multiplier starts at 1 and buffs raise it; the interval is baseSpeed divided by it,
        /// so larger buffs mean faster attacks.
        /// </summary>
        public float GetNormalAttackSpeed(float baseSpeed)
        {

            float mult = 1;
            if(OnBuffSpeedEvent!=null)
            {
                OnBuffSpeedEvent(ref mult);
            }

            if( mCharacterInfo.HeroAvatarPath != null && mCharacterInfo.HeroAvatarPath.Length > 2 && OnBuffAllSpeedEvent != null )
            {
                OnBuffAllSpeedEvent(ref mult);
            }

            return baseSpeed / mult ;
        }

        /// <summary>
        /// Base crit chance plus buffs, capped at 1.
        /// </summary>
        public float GetCritRate()
        {
            float chance = mCharacterInfo.CritChange;
            if( OnBuffCritRateEvent != null)
            {
                OnBuffCritRateEvent(ref chance);
            }

            if(mCharacterInfo.HeroAvatarPath != null && OnBuffAllCritRateEvent != null )
            {
                OnBuffAllCritRateEvent(ref chance);
            }

            return Mathf.Min(chance, 1) ;
        }

        /// <summary>
        /// The zero check matters because Random.Range for floats can return 0.0, which would pass
        /// &lt;= 0 and crit at zero chance.
        /// </summary>
        public bool GenerateCrit()
        {
            float chance = GetCritRate();
            if(chance!=0 && UnityEngine.Random.Range(0.0f, 1.0f) <= chance){
                return true;
            }
            return false; 
        }

        /// <summary>
        /// Unlike the crit rate, this value is not capped.
        /// </summary>
        public float GetCritDMGRate()
        {
            float rate = mCharacterInfo.CritDamage; 
            if( OnBuffCritDamEvent != null)
            {
                OnBuffCritDamEvent(ref rate);
            }
            if(mCharacterInfo.HeroAvatarPath != null && OnBuffAllCritDamEvent != null )
            {
                OnBuffAllCritDamEvent(ref rate);
            } 
            return rate;
        }

        /// <summary>
        /// Weights the crit bonus by crit rate and divides by the attack interval; both values pass
        /// through BigInteger conversions first.
        /// </summary>
        protected BigInteger GetDPS(BigInteger baseDMG)
        {
            BigInteger dpsNormal =  GetNormalDamage(baseDMG, false).GetValue();
            BigInteger dpsCrit = GetNormalDamage(baseDMG, true).GetValue();
            return ( dpsNormal + (dpsCrit - dpsNormal) * (BigInteger)( GetCritRate() )  )  / (BigInteger)GetNormalAttackSpeed(mCharacterStat.AttackSpeed);
        }

        /// <summary>
        /// Ignored once HP is 0 or below, and for bosses during BossAttackStage. Crit and skill
        /// hits show red numbers and heals green; skill hits also shake the camera. Armor, element
        /// and the BossAttackStage rule fix the final amount. HP is then reduced and capped at max,
        /// and effects, sound, text and the HP bar follow; death triggers at 0 or below.
        /// </summary>
        public virtual void ApplyDamage( Damage _damage )
        {
            if(mCurrentHP <= 0)return;
            if(mCharacterInfo.Boss && StagesManager.instance.BossAttackStage) return;

            if( OnApplyDamageEvent != null )
            {
                OnApplyDamageEvent(ref _damage);
            }

            BigInteger dmg=0;
            Color color = Color.white;

            if( _damage.IsCrit || _damage.IsSkillDamage )
            {
                color = Color.red;
            }

            if( _damage.IsSkillDamage )
            {
                Camera.main.GetComponent<CameraScale>().ShakeCamera( 0.3f, 1.0F );
            }

            switch(  _damage.DamageType  )
            {
            case Damage.eDamageType.EDT_Normal:
                // Armor is a percent reduction: 200 against armor 25 gives 150.
                dmg = ( _damage.GetValue() * (100- mCurrentArmor)/100 );
                
                if( mCharacterGraphic!=null )
                {
                    // A hurt-effect component is added on every normal hit with a graphic.
                    mGraphicEffects.Add( mCharacterGraphic.gameObject.AddComponent( System.Type.GetType("TormeRix.Gameplay.CharacterHurtEffect")));

                    // For enemies only: one shake component is reused, and the hit animation and
                    // splash happen only while not mid-attack.
                    if(this is EnemyLogic)
                    {
                        var shakeEffect = mCharacterGraphic.GetComponent<CharacterShakeEffect>();
                        if( shakeEffect == null )
                        {
                            shakeEffect = mCharacterGraphic.gameObject.AddComponent(System.Type.GetType("TormeRix.Gameplay.CharacterShakeEffect")) as CharacterShakeEffect;
                            mGraphicEffects.Add(shakeEffect);
                        }

                        shakeEffect.AddShakeEffect( _damage.IsCrit || _damage.IsSkillDamage );

                        if(mCanBeHit){
                            mCharacterGraphic.OnHit();

                            if( _damage.SplashDamage > 0 )
                            {
                                // Splash goes to every other enemy as plain normal damage, scaled
                                // by SplashDamage. The loop runs over a snapshot array, so changes
                                // to mEnemies during the loop don't affect it.
                                var enemies = WavesManager.instance.mEnemies.ToArray();
                                Damage splashDam = new Damage(_damage.GetValue() * (BigInteger)(_damage.SplashDamage), Damage.eDamageType.EDT_Normal, _damage.DamageElement, false);
                                for (int i = 0; i < enemies.Length ; i++)
                                {
                                    if(enemies[i] == null || enemies[i].gameObject == this.gameObject){
                                        continue;
                                    }
                                    enemies[i].ApplyDamage(splashDam);
                                }
                            }
                        }
                    }
                }

                break;

            // Heal subtracts the value like damage, so HP rises only when it is negative; that is
            // also when the text gets a leading plus.
            case Damage.eDamageType.EDT_Heal:
                dmg = _damage.GetValue();
                color = Color.green;

                EffectInfo fxInfo = new EffectInfo();
                fxInfo.PrefabPath = "Assets/Resources_Asset/Common/Prefabs/Effects/EffHealPatient.prefab";
                fxInfo.AddToObject = true;
                fxInfo.Position = new List<float>( new float[3] {0,0,-1});
                AddEffectPrefab(fxInfo);
                break;
            }

            // Element scaling applies only to positive amounts, so heals are unaffected.
            if( dmg > 0 )
            {
                dmg *= (BigInteger)GetElementAttackPower( _damage .DamageElement,  this.CharacterInfo.CharacterElement);
            }

            // During BossAttackStage any hero hit loses all its remaining HP.
            if( StagesManager.instance.BossAttackStage && this as HeroLogic )
            {
                dmg = mCurrentHP;
            }

            mCurrentHP -= dmg;
            // Caps the HP that a heal raises; max HP is recomputed with current buffs.
            if (mCurrentHP > GetMaxHp(mCharacterStat.Hp)  )
            {
                mCurrentHP = GetMaxHp(mCharacterStat.Hp);
            }

            // Each effect class is looked up in TormeRix.Gameplay.SkillEffect and must implement
            // ISkillEffect.
            if( _damage.Effects != null )
            {
                foreach (var item in _damage.Effects)
                {
                    var componType = System.Type.GetType( "TormeRix.Gameplay.SkillEffect." + item.ClassName );
                    var effect = gameObject.AddComponent(componType) as ISkillEffect;
                    effect.Init( this, item );
                }
            }

            // The hit effect is centred on the character, keeps the prefab's own y, and sits
            // slightly toward the camera.
            if(  _damage.mOnHitEffectPrefab != null  )
            {
                var hitEffect = Instantiate( _damage.mOnHitEffectPrefab );
                hitEffect.transform.position = this.transform.position + new Vector3( 0, hitEffect.transform.position.y, -0.1f);
            }

            if(mCharacterInfo.HeroAvatarPath != null){
                SoundManager.instance.PlaySFX( "Assets/Resources_Asset/Common/Sound/SFX/Hit_Heroes.mp3" );
            }else{
                SoundManager.instance.PlaySFX( "Assets/Resources_Asset/Common/Sound/SFX/Hit_Enemy.mp3" );
            }

            // Shows the absolute amount, 1.3 times larger for crit or skill hits, placed half the
            // collider's height above the character.
            if( dmg != 0 )
            {
                string str = ( dmg < 0 ? "+" : string.Empty ) + BigInteger.Abs(dmg).ToDisplayString();
                var txt = FloatingText.CreateFloatingText( transform.position + new Vector3(0, mBoxCollider.size.y *transform.lossyScale.y /2, -0.1f), "CarterOne", str , color );
                if( _damage.IsCrit || _damage.IsSkillDamage )
                {
                    var scale = txt.transform.localScale;
                    scale.x *= 1.3f;
                    scale.y *= 1.3f;
                    txt.transform.localScale = scale;
                }
            }

            UpdateHPBar();

            if( mHPBar != null){
                mHPBar.OnHit();
            }

            if(mCurrentHP <= 0 )
            {
                OnDead();
            }
            
        }

        /// <summary>
        /// Sets the bar to current HP divided by buffed max HP.
        /// </summary>
        protected virtual void UpdateHPBar()
        {
            if( mHPBar != null ){
                mHPBar.SetHPPercen( (mCurrentHP/ GetMaxHp(mCharacterStat.Hp) ).ToFloat() );
            }   
        }

        public virtual BigInteger GetMaxHP()
        {
            return GetMaxHp( mCharacterStat.Hp );
        }

        /// <summary>
        /// Multiplies base HP by the buffed factor (starting at 1) converted to BigInteger, then by
        /// EvolutionLevel+1 with negative levels clamped; base 1000 at level 2 with no buff gives
        /// 3000.
        /// </summary>
        protected virtual BigInteger GetMaxHp(BigInteger baseHP)
        {
            BigInteger hp = new BigInteger( baseHP );
            if(OnBuffHPEvent != null)
            {
                float p = 1;
                OnBuffHPEvent(ref p);
                hp *= (BigInteger)p; 
            }


            hp *= (mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0) + 1;

            return hp;
        }

        /// <summary>
        /// Setting Died makes CanBeAttacked return false.
        /// </summary>
        public virtual void OnDead( bool onInitStep = false )
        {
            mCharacterStat.Died = true;

            mGraphicEffects.Clear();

            if( mHPBar != null ){
                mHPBar.gameObject.SetActive(false);
            }

            mCharacterGraphic.OnDead();
        }

        public virtual bool CanBeAttacked()
        {
            return !mCharacterStat.Died && mIsInited ;
        }

        /// <summary>
        /// Resets damage from the stats and refills HP to the buffed max.
        /// </summary>
        public virtual void UpdateCurrentInfo()
        {
            mCurrentDamage = new BigInteger( mCharacterStat.Damage );

            mCurrentHP = GetMaxHp(mCharacterStat.Hp);
        }

        public void ResetCooldownSkill()
        {
            mActiveSkill.ResetCooldown();
        }

        /// <summary>
        /// Blocks hit reactions and scales the skill's cooldown by (1 - mult), clamped at 0: 10
        /// with mult 0.2 gives 8. Running tweens on the transform are killed. A skill without an
        /// animation is applied and ended at once; otherwise the graphic plays it.
        /// </summary>
        public void OnCastSkill(Skill _skill)
        {
            mCanBeHit = false;
            if( OnBuffSkillTimeEvent!=null)
            {
                float mult = 0;
                OnBuffSkillTimeEvent(ref mult);
                float timer = _skill.CooldownTimer * ( 1 - mult );
                if(timer<0)timer =0;
                _skill.CooldownTimer = timer;
            }
            
            mCurrentSkill = _skill;

            DOTween.Kill( transform,false);

            if( string.IsNullOrEmpty( _skill.Stat.AnimationName )){
                EventApplySkill();
                EndSkill();
            }
            else
            {
                mCharacterGraphic.PlaySkill(_skill.Stat);
            }
        }

        /// <summary>
        /// A CatSkill stays current until its HitCounter reaches MaxHit. Any other skill ends here,
        /// restoring hit reactions and clearing mCurrentSkill so normal attacks resume.
        /// </summary>
        public void EndSkill()
        {
            if(!(mCurrentSkill is CatSkill) || (mCurrentSkill as CatSkill).HitCounter == CatSkill.MaxHit)
            {
                mCanBeHit = true;
                mCurrentSkill.OnEndSkill();
                mCurrentSkill = null;
            }
            else
            {
                (mCurrentSkill as CatSkill).OnEndAnimation();
            }
            
            
        }

        /// <summary>
        /// Needs a current skill.
        /// </summary>
        public void EventApplySkill()
        {
            mCurrentSkill.OnEventApplySkill();
        }

        /// <summary>
        /// Marks the character ready without running CharacterStart.
        /// </summary>
        public void DoneInitCharacter()
        {
            mIsInited = true;
        }

        /// <summary>
        /// Paths not starting with "Assets" are taken as relative to the hero asset root. The
        /// effect is either attached as a child with local position and scale, or placed at a world
        /// offset. Non-empty Position and Scale lists need at least three entries.
        /// </summary>
        public void AddEffectPrefab(EffectInfo fxInfo)
        {
            if(fxInfo == null){
                return;
            }            
            string path = fxInfo.PrefabPath;
            if( !path.StartsWith("Assets") ){
                path = Config.TapGlobalConfig.AssetHeroPath + fxInfo.PrefabPath;
            }

            var prefab = ResourceManager.Load<GameObject>(path);
            if( prefab == null ){
                return;    
            }

            var effect = GameObject.Instantiate( prefab );
            if( effect == null ){
                return;    
            }
            
            if(fxInfo.AddToObject){
                effect.transform.SetParent( this.transform, false );   

                if(fxInfo.Position != null && fxInfo.Position.Count > 0 ){
                    effect.transform.localPosition = new Vector3(fxInfo.Position[0], fxInfo.Position[1], fxInfo.Position[2] );   
                }else{
                    effect.transform.localPosition = Vector3.zero;
                }

                if(fxInfo.Scale != null && fxInfo.Scale.Count > 0 ){
                    effect.transform.localScale = new Vector3(fxInfo.Scale[0], fxInfo.Scale[1], fxInfo.Scale[2] );   
                }
            }else{
                if(fxInfo.Position != null && fxInfo.Position.Count > 0 ){
                    effect.transform.position = this.transform.position +  new Vector3( fxInfo.Position[0], fxInfo.Position[1], fxInfo.Position[2] );   
                }
            }
        }
        #endregion
    }

}
