// Plain stand-in for the Spine Unity runtime (namespace Spine.Unity): SkeletonDataAsset, SkeletonAnimation,
// SkeletonGraphic, the [SpineAnimation]/[SpineEvent] attributes and the Skeleton colour extensions. Nothing is
// drawn. A SkeletonDataAsset names the placeholder skeleton JSON file ("Assets/..." path in skeletonJSON):
//   { "animations": { "attack": { "duration": 0.5, "events": { "hit": 0.3 } }, "idle": { "duration": 1 } } }
// An animation not listed there (or no file) lasts 1 s and has no events. The AnimationState of a live, active
// and enabled component advances each frame on UnityStandIn.Host.Tick by Time.deltaTime * timeScale.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SpineAnimation : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SpineEvent : Attribute
	{
	}

	[Serializable]
	public class SkeletonDataAsset
	{
		public string skeletonJSON = "";

		[NonSerialized]
		Dictionary<string, Animation> mAnimations;

		internal Animation FindAnimation(string name)
		{
			if (mAnimations == null) mAnimations = Read(skeletonJSON);
			Animation found;
			if (!mAnimations.TryGetValue(name, out found))
			{
				found = new Animation(name, 1f);
				mAnimations[name] = found;
			}
			return found;
		}

		static Dictionary<string, Animation> Read(string path)
		{
			Dictionary<string, Animation> result = new Dictionary<string, Animation>();
			if (string.IsNullOrEmpty(path)) return result;
			TextAsset file = UnityEditor.AssetDatabase.LoadAssetAtPath<TextAsset>(path);
			if (file == null) return result;
			JObject json = JObject.Parse(file.text);
			if (!(json["animations"] is JObject animations)) return result;
			foreach (JProperty a in animations.Properties())
			{
				JToken duration = a.Value["duration"];
				Animation animation = new Animation(a.Name, duration != null ? (float)duration : 1f);
				if (a.Value["events"] is JObject events)
				{
					foreach (JProperty e in events.Properties())
						animation.events.Add(new KeyValuePair<float, Event>((float)e.Value, new Event(new EventData(e.Name))));
					animation.events.Sort((x, y) => x.Key.CompareTo(y.Key));
				}
				result[a.Name] = animation;
			}
			return result;
		}
	}

	public static class SkeletonExtensions
	{
		public static Color GetColor(this Skeleton s)
		{
			return new Color(s.r, s.g, s.b, s.a);
		}

		public static void SetColor(this Skeleton skeleton, Color color)
		{
			skeleton.r = color.r;
			skeleton.g = color.g;
			skeleton.b = color.b;
			skeleton.a = color.a;
		}
	}

	// the components whose AnimationState advances each frame
	internal static class SpineTicker
	{
		static List<Behaviour> sLive = new List<Behaviour>();

		internal static void Register(Behaviour b)
		{
			UnityStandIn.Host.Tick -= Tick;
			UnityStandIn.Host.Tick += Tick;
			if (!sLive.Contains(b)) sLive.Add(b);
		}

		static void Tick()
		{
			sLive.RemoveAll(b => b == null);
			foreach (Behaviour b in sLive.ToArray())
			{
				if (b == null || !b.isActiveAndEnabled || b.gameObject.mTemplate) continue;
				try
				{
					if (b is SkeletonAnimation sa) sa.state.Update(Time.deltaTime * sa.timeScale);
					else if (b is SkeletonGraphic sg) sg.AnimationState.Update(Time.deltaTime * sg.timeScale);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "";
		public float timeScale = 1f;
		public bool loop;

		[SerializeField]
		string _animationName = "";

		Skeleton mSkeleton;
		AnimationState mState;

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

		public Skeleton Skeleton
		{
			get
			{
				if (mSkeleton == null) Initialize(false);
				return mSkeleton;
			}
		}

		public AnimationState state
		{
			get
			{
				if (mState == null || !ReferenceEquals(mState.owner, this)) Initialize(false);
				return mState;
			}
		}

		public AnimationState AnimationState { get { return state; } }

		// the name of the animation current on track 0
		public string AnimationName
		{
			get
			{
				TrackEntry entry = state.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
		}

		void Awake()
		{
			// the real component requires a mesh filter and a renderer on its object
			if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
			if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
			Initialize(false);
		}

		// a new skeleton (with the initial skin) and state from the data asset; the starting animation is set
		public void Initialize(bool overwrite)
		{
			if (!overwrite && mState != null && ReferenceEquals(mState.owner, this)) return;
			mSkeleton = new Skeleton();
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") mSkeleton.SetSkin(initialSkinName);
			SkeletonDataAsset data = skeletonDataAsset ?? new SkeletonDataAsset();
			mState = new AnimationState(this, data.FindAnimation);
			SpineTicker.Register(this);
			if (!string.IsNullOrEmpty(_animationName)) mState.SetAnimation(0, _animationName, loop);
		}
	}

	public class SkeletonGraphic : MaskableGraphic
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "";
		public float timeScale = 1f;
		public string startingAnimation = "";
		public bool startingLoop;

		Skeleton mSkeleton;
		AnimationState mState;

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

		public Skeleton Skeleton
		{
			get
			{
				if (mSkeleton == null) Initialize(false);
				return mSkeleton;
			}
		}

		public AnimationState AnimationState
		{
			get
			{
				if (mState == null || !ReferenceEquals(mState.owner, this)) Initialize(false);
				return mState;
			}
		}

		void Awake()
		{
			Initialize(false);
		}

		public void Initialize(bool overwrite)
		{
			if (!overwrite && mState != null && ReferenceEquals(mState.owner, this)) return;
			mSkeleton = new Skeleton();
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") mSkeleton.SetSkin(initialSkinName);
			SkeletonDataAsset data = skeletonDataAsset ?? new SkeletonDataAsset();
			mState = new AnimationState(this, data.FindAnimation);
			SpineTicker.Register(this);
			if (!string.IsNullOrEmpty(startingAnimation)) mState.SetAnimation(0, startingAnimation, startingLoop);
		}
	}
}
