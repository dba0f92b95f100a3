// Plain stand-in for Unity's ParticleSystem and Animator: nothing is drawn or animated. A ParticleSystem is
// playing (and alive) for one second of game time after Play; an Animator takes triggers and ignores them.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		const float Duration = 1f;
		float mPlayedAt = float.NegativeInfinity;

		public bool isPlaying { get { return Time.time < mPlayedAt + Duration; } }

		public void Play() { mPlayedAt = Time.time; }
		public bool IsAlive() { return isPlaying; }
	}

	public class Animator : Behaviour
	{
		public void SetTrigger(string name) { }
	}
}
