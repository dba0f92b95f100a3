namespace TormeRix.Gameplay
{
	/// <summary>
	/// A skill that plays its animation MaxHit times, hitting once per skill event; the owner
	/// keeps it current until HitCounter reaches MaxHit.
	/// </summary>
	public class CatSkill : Skill
	{
		public const int MaxHit = 3;

		protected int mHitCounter = 0;
		public int HitCounter { get { return mHitCounter; } }

		public override void CastSkill()
		{
			mHitCounter = 0;
			base.CastSkill();
		}

		public override void OnEventApplySkill()
		{
			mHitCounter++;
			base.OnEventApplySkill();
		}

		public void OnEndAnimation()
		{
			mOwner.mCharacterGraphic.PlaySkill(mStat);
		}
	}
}
