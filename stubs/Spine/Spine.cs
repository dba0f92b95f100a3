// Plain stand-in for the Spine runtime (namespace Spine): AnimationState, TrackEntry, Animation, Event, EventData,
// Skeleton and Skin. Nothing is drawn: an animation is a name, a duration and named events at their times, read
// from the placeholder skeleton JSON of its SkeletonDataAsset (Spine.Unity). AnimationState plays them on game time
// (advanced by SkeletonAnimation/SkeletonGraphic from UnityStandIn.Host.Tick) and sends, as the Spine runtime does,
// Start when an entry becomes current (at once, inside SetAnimation), each Event when its time is passed, and
// Complete at the end of each loop (once for an entry that does not loop, which then stays current on its last
// frame). The TrackEntry the events carry is the one GetCurrent returns.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		internal float duration;
		internal List<KeyValuePair<float, Event>> events = new List<KeyValuePair<float, Event>>();

		public string Name { get; private set; }

		internal Animation(string name, float duration)
		{
			Name = name;
			this.duration = duration;
		}
	}

	public class EventData
	{
		public string Name { get; private set; }

		internal EventData(string name)
		{
			Name = name;
		}
	}

	public class Event
	{
		public EventData Data { get; private set; }

		internal Event(EventData data)
		{
			Data = data;
		}
	}

	public class TrackEntry
	{
		internal bool loop;
		internal float delay;
		internal float trackTime;
		internal bool applied;
		internal TrackEntry next;

		public Animation Animation { get; internal set; }
	}

	public class Skin
	{
		public readonly string name;

		public Skin(string name)
		{
			this.name = name;
		}
	}

	public class Skeleton
	{
		public float r = 1, g = 1, b = 1, a = 1;

		public Skin Skin { get; set; }

		public void SetSkin(string skinName)
		{
			Skin = new Skin(skinName);
		}
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		public event TrackEntryDelegate Start, Complete;
		public event TrackEntryEventDelegate Event;

		internal object owner;
		readonly Func<string, Animation> mFindAnimation;
		readonly List<TrackEntry> mTracks = new List<TrackEntry>();
		readonly List<KeyValuePair<TrackEntry, Event>> mQueue = new List<KeyValuePair<TrackEntry, Event>>();
		readonly List<int> mKinds = new List<int>();
		bool mDraining;

		const int KindStart = 0, KindEvent = 1, KindComplete = 2;

		internal AnimationState(object owner, Func<string, Animation> findAnimation)
		{
			this.owner = owner;
			mFindAnimation = findAnimation;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < mTracks.Count ? mTracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			SetCurrent(trackIndex, entry);
			Drain();
			return entry;
		}

		// queued after the last entry of the track; a delay of 0 or less counts from that entry's end
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				SetCurrent(trackIndex, entry);
				Drain();
				return entry;
			}
			while (last.next != null) last = last.next;
			last.next = entry;
			if (delay <= 0f)
			{
				float duration = last.Animation.duration;
				if (duration != 0f)
				{
					if (last.loop) delay += duration * (1 + (int)(last.trackTime / duration));
					else delay += Math.Max(duration, last.trackTime);
				}
				else
				{
					delay = last.trackTime;
				}
			}
			entry.delay = delay;
			return entry;
		}

		public void ClearTracks()
		{
			mTracks.Clear();
			Drain();
		}

		TrackEntry NewEntry(string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry();
			entry.Animation = mFindAnimation(animationName ?? "");
			entry.loop = loop;
			return entry;
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (mTracks.Count <= trackIndex) mTracks.Add(null);
			mTracks[trackIndex] = entry;
			Enqueue(KindStart, entry, null);
		}

		void Enqueue(int kind, TrackEntry entry, Event e)
		{
			mKinds.Add(kind);
			mQueue.Add(new KeyValuePair<TrackEntry, Event>(entry, e));
		}

		// one frame of game time (already scaled by the component's timeScale)
		internal void Update(float delta)
		{
			for (int i = 0; i < mTracks.Count; i++)
			{
				TrackEntry current = mTracks[i];
				if (current == null) continue;
				float from = current.trackTime;
				TrackEntry next = current.next;
				if (next != null && from - next.delay >= 0f)
				{
					// as in Spine, the next entry takes over in the frame after the current one reached its time
					current.next = null;
					next.trackTime = from - next.delay + delta;
					next.delay = 0f;
					SetCurrent(i, next);
					QueueEvents(next, 0f, next.trackTime);
					continue;
				}
				current.trackTime += delta;
				QueueEvents(current, from, current.trackTime);
			}
			Drain();
		}

		// the events and completions of an entry between two of its times
		void QueueEvents(TrackEntry entry, float from, float to)
		{
			bool first = !entry.applied;
			entry.applied = true;
			Animation animation = entry.Animation;
			float duration = animation.duration;
			if (!entry.loop || duration <= 0f)
			{
				float end = Math.Min(to, duration);
				foreach (KeyValuePair<float, Event> ev in animation.events)
					if ((first ? ev.Key >= from : ev.Key > from) && ev.Key <= end) Enqueue(KindEvent, entry, ev.Value);
				if (to >= duration && (first || from < duration || (entry.loop && duration <= 0f))) Enqueue(KindComplete, entry, null);
				return;
			}
			int cycle = (int)Math.Floor(from / duration);
			int lastCycle = (int)Math.Floor(to / duration);
			for (int k = cycle; k <= lastCycle; k++)
			{
				float start = k * duration;
				foreach (KeyValuePair<float, Event> ev in animation.events)
				{
					float t = start + ev.Key;
					if ((first && k == cycle ? t >= from : t > from) && t <= to) Enqueue(KindEvent, entry, ev.Value);
				}
				float endOfCycle = start + duration;
				if (endOfCycle > from && endOfCycle <= to) Enqueue(KindComplete, entry, null);
			}
		}

		void Drain()
		{
			if (mDraining) return;
			mDraining = true;
			try
			{
				while (mQueue.Count > 0)
				{
					KeyValuePair<TrackEntry, Event> item = mQueue[0];
					int kind = mKinds[0];
					mQueue.RemoveAt(0);
					mKinds.RemoveAt(0);
					if (kind == KindStart) Start?.Invoke(item.Key);
					else if (kind == KindEvent) Event?.Invoke(item.Key, item.Value);
					else Complete?.Invoke(item.Key);
				}
			}
			finally
			{
				mDraining = false;
			}
		}
	}
}
