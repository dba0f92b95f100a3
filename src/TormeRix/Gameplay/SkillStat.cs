using System.Collections.Generic;
using RalraLia;
using UnityEngine;

namespace TormeRix.Gameplay
{
	/// <summary>
	/// Config record of an active or passive skill. ClassName names the Skill subclass in
	/// TormeRix.Gameplay (empty for the plain Skill); AnimationName, SkillEvent and TrailEvent are
	/// names in the owner's skeleton.
	/// </summary>
	[System.Serializable]
	public class SkillStat
	{
		public string Name;
		public string Description;
		public string AvatarPath;
		public string ClassName;
		public string AnimationName;
		public string SkillEvent;
		public string TrailEvent;
		public EffectInfo TrailFXInfo;
		public BigInteger Damage = new BigInteger();
		public float Cooldown;
		public int SkillLevel;
		public BigInteger Price = new BigInteger();
		public string PriceFormular;
		public BigInteger BaseDamage = new BigInteger();
		public string DamageFormular;
		public List<SkillEffectStat> SkillEffects;
		public int LevelUnlock;

		public Dictionary<string, object> GetUIData()
		{
			Dictionary<string, object> _uiData = new Dictionary<string, object>();
			_uiData["Name"] = Name;
			_uiData["Description"] = Description;
			_uiData["SkillAvatar"] = ResourceManager.Load<Sprite>(AvatarPath);
			_uiData["Damage"] = Damage;
			_uiData["DamageDisplay"] = Damage.ToDisplayString();
			_uiData["Cooldown"] = Cooldown;
			return _uiData;
		}
	}
}
