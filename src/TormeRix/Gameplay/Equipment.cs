using System.Collections.Generic;
using TormeRix.Item;
using TormeRix.Manager;

namespace TormeRix.Gameplay
{
	/// <summary>
	/// An equipped item: each of its effects is on as a buff of its hero, named like the buff
	/// classes (e.g. DamageBuff) with Percentage as the value, until Unequip.
	/// </summary>
	public class Equipment
	{
		private int mId;
		private PassiveSkill mSkill;

		public Equipment(int id, EquipmentData data, HeroStat owner)
		{
			mId = id;

			SkillStat stat = new SkillStat();
			stat.SkillEffects = new List<SkillEffectStat>();
			foreach (var e in data.Effects)
			{
				SkillEffectStat effect = new SkillEffectStat();
				effect.ClassName = e.Name;
				effect.Damage = e.Percentage;
				stat.SkillEffects.Add(effect);
			}

			mSkill = new PassiveSkill();
			mSkill.Init(stat, HeroesManager.instance.GetHero(owner.HeroID), false);
			mSkill.ActiveSkill();
		}

		public int GetId()
		{
			return mId;
		}

		public void Unequip()
		{
			mSkill.DeActiveSkill();
		}
	}
}
