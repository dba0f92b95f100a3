using System.Reflection;
using RalraLia;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Manager;
using UnityEditor;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Combat through the real code: a tap makes the leader attack, a kill drops coins that become
	/// gold, a dead hero comes back, and the damage rules (crit, element, armor, buff hooks).
	/// </summary>
	public class CombatTests
	{
		/// <summary>Boots into the gameplay scene with the tutorials done, until a wave is out.</summary>
		static void BootToFight()
		{
			TestGame.StartPastTutorials();
			Assert.True(TestGame.RunUntil(() => WavesManager.instance.mEnemies.Count > 0, 20));
			Assert.NotNull(HeroesManager.instance.GetLeaderHero());
		}

		static BigInteger Hp(CharacterLogic character)
		{
			return (BigInteger)typeof(CharacterLogic).GetField("mCurrentHP", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(character);
		}

		/// <summary>An enemy of the given element and armor, outside the wave, with plenty of HP.</summary>
		static EnemyLogic SpawnDummy(eCharacterElement element, int armor)
		{
			CharacterInfo info = new CharacterInfo();
			info.Name = "DUMMY";
			info.Hp = 1000000;
			info.Damage = 1;
			info.AttackSpeed = 1000;
			info.CharacterElement = element;
			CharacterStat stat = new CharacterStat();
			stat.Armor = armor;

			EnemyLogic enemy = Object.Instantiate(AssetDatabase.LoadAssetAtPath<GameObject>("Assets/Resources_Asset/Enemy/RatSoldier.prefab")).GetComponent<EnemyLogic>();
			enemy.transform.position = new Vector3(3, -3, 0);
			enemy.Init(info, stat);
			Host.Run(0.2f);
			return enemy;
		}

		[Fact]
		public void ATapMakesTheLeaderAttackAndHurtsItsTarget()
		{
			BootToFight();
			HeroLogic leader = HeroesManager.instance.GetLeaderHero();
			// No timed attacks from the leader, so only the tap makes it hit.
			leader.CharacterStat.AttackSpeed = 1000;
			Host.Run(1.5f);
			Assert.True(leader.GetLeaderDPS() == 0);
			EnemyLogic[] enemies = WavesManager.instance.mEnemies.ToArray();

			Host.QueueTouch(new Vector2(360, 500));
			Host.Run(0.4f);

			Assert.NotNull(leader.AttackTarget);
			Assert.True(leader.GetLeaderDPS() > 0);
			// The hit may kill its target (a crit), after which the leader turns to the next one.
			Assert.Contains(enemies, enemy => enemy.CharacterStat.Died || Hp(enemy) < enemy.GetMaxHP());
		}

		[Fact]
		public void AKilledEnemyDropsCoinsThatAddGold()
		{
			BootToFight();
			EnemyLogic enemy = WavesManager.instance.mEnemies[0];
			BigInteger gold = GameDataManager.instance.GetCurrentGold();

			enemy.ApplyDamage(new Damage(enemy.GetMaxHP() * 10, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE));

			Assert.True(enemy.CharacterStat.Died);
			Assert.DoesNotContain(enemy, WavesManager.instance.mEnemies);
			Assert.NotEmpty(Object.FindObjectsOfType<CoinLogic>());
			Host.Run(3f);
			Assert.True(GameDataManager.instance.GetCurrentGold() > gold);
		}

		[Fact]
		public void AHeroDiesAndComesBackAfterItsDeadTime()
		{
			BootToFight();
			HeroLogic hero = HeroesManager.instance.GetLeaderHero();

			hero.ApplyDamage(new Damage(hero.GetMaxHP() * 10, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE));

			Assert.True(hero.IsDead());
			Assert.False(hero.CanBeAttacked());
			Host.Run(hero.GetDeadFullTime() - 1f);
			Assert.True(hero.IsDead());
			Host.Run(1.5f);
			Assert.False(hero.IsDead());
			Assert.Equal(hero.GetMaxHP(), Hp(hero));
			Host.Run(3.1f);
			Assert.True(hero.CanBeAttacked());
		}

		[Fact]
		public void TheDamageRules()
		{
			BootToFight();
			HeroLogic hero = HeroesManager.instance.GetLeaderHero();

			// Crit: the crit value is the normal value times the crit damage rate.
			float critRate = hero.GetCritDMGRate();
			Assert.True(critRate > 1);
			BigInteger normal = hero.GetNormalDamage(1000, false).GetValue();
			BigInteger crit = hero.GetNormalDamage(1000, true).GetValue();
			Assert.Equal(normal * critRate, crit);

			// Armor is a percentage off: 1000 against 20 armor takes 800.
			EnemyLogic armored = SpawnDummy(eCharacterElement.ECE_NONE, 20);
			BigInteger before = Hp(armored);
			armored.ApplyDamage(new Damage(1000, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE));
			Assert.Equal((BigInteger)800, before - Hp(armored));

			// Element: fire is strong against wind and weak against water, by ELEMENT_FACTOR percent.
			float factor = ConfigManager.instance.mConfigLevelNormalMode.GetConfig(-1).ELEMENT_FACTOR;
			Assert.True(factor > 0);
			Assert.Equal(1 + factor / 100, CharacterLogic.GetElementAttackPower(eCharacterElement.ECE_FIRE, eCharacterElement.ECE_WIND));
			Assert.Equal(1 - factor / 100, CharacterLogic.GetElementAttackPower(eCharacterElement.ECE_FIRE, eCharacterElement.ECE_WATER));
			EnemyLogic wind = SpawnDummy(eCharacterElement.ECE_WIND, 0);
			before = Hp(wind);
			wind.ApplyDamage(new Damage(1000, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_FIRE));
			Assert.Equal((BigInteger)1000 * (BigInteger)(1 + factor / 100), before - Hp(wind));

			// A ref hook can replace the damage on its way in.
			EnemyLogic hooked = SpawnDummy(eCharacterElement.ECE_NONE, 0);
			hooked.OnApplyDamageEvent += (ref Damage d) => { d = new Damage(7, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE); };
			before = Hp(hooked);
			hooked.ApplyDamage(new Damage(1000, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE));
			Assert.Equal((BigInteger)7, before - Hp(hooked));

			// A ref buff hook raises normal damage: +50% on the character's own hook.
			hooked.OnBuffAttackEvent += (ref Damage d) => { d.DamagePercent += 0.5f; };
			Assert.Equal((BigInteger)150, hooked.GetNormalDamage(100, false).GetValue());

			// A buff skill acts through the static hook: +50% speed for every hero, until it is off.
			float interval = hero.GetNormalAttackSpeed(1.5f);
			SkillStat stat = new SkillStat();
			stat.SkillEffects = new System.Collections.Generic.List<SkillEffectStat>();
			SkillEffectStat effect = new SkillEffectStat();
			effect.ClassName = "SpeedBuffAll";
			effect.Damage = 50;
			stat.SkillEffects.Add(effect);
			PassiveSkill skill = new PassiveSkill();
			skill.Init(stat, hero, false);
			skill.ActiveSkill();
			skill.ActiveSkill();
			Assert.True(hero.GetNormalAttackSpeed(1.5f) < interval);
			Assert.Equal(1.5f / (1.5f / interval + 0.5f), hero.GetNormalAttackSpeed(1.5f), 4);
			skill.DeActiveSkill();
			Assert.Equal(interval, hero.GetNormalAttackSpeed(1.5f));
		}

		[Fact]
		public void RefreshingTheInfoFillsHPToTheBuffedMax()
		{
			BootToFight();
			EnemyLogic enemy = SpawnDummy(eCharacterElement.ECE_NONE, 0);
			enemy.OnBuffHPEvent += (ref float p) => { p += 0.5f; };

			enemy.UpdateCurrentInfo();

			Assert.Equal((BigInteger)1500000, enemy.GetMaxHP());
			Assert.Equal(enemy.GetMaxHP(), Hp(enemy));
		}

		[Fact]
		public void AGraphicWithoutASkeletonPausesAndUnpauses()
		{
			BootToFight();
			CharacterGraphic graphic = SpawnDummy(eCharacterElement.ECE_NONE, 0).mCharacterGraphic;
			Object.DestroyImmediate(graphic.SkeletonAnimation);
			graphic.Init();

			graphic.Pause();
			graphic.Unpause();

			Assert.Null(graphic.SkeletonAnimation);
		}

		[Fact]
		public void AMeleeLeaderStartsAnAttackWithNothingLeftToHit()
		{
			BootToFight();
			HeroLogic leader = HeroesManager.instance.GetLeaderHero();
			Assert.False(leader.CharacterInfo.RangeAttack);
			foreach (EnemyLogic enemy in WavesManager.instance.mEnemies.ToArray())
			{
				enemy.ApplyDamage(new Damage(enemy.GetMaxHP() * 10, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE));
			}
			Assert.True(TestGame.RunUntil(() => leader.AttackTarget == null && leader.mCharacterGraphic.SkeletonAnimation.AnimationName == "idle", 5));

			leader.mCharacterGraphic.NormalAttack();

			Assert.StartsWith("attack", leader.mCharacterGraphic.SkeletonAnimation.AnimationName);
		}
	}
}
