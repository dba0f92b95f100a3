/*
 * Copies the Spine skeleton data and skin from a SkeletonAnimation held in the target's data onto
 * the first SkeletonAnimation under the target. It then plays an animation on track 0. The value
 * named skin, from SkinName or SkinNameKey, is used as the animation name, and looping comes from
 * LoopAnimation or LoopAnimationKey.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

namespace RalraLia.UILogic
{
    public class UICommandSkeletonAnimation : UICommand
    {
		public string AnimationDataKey;
		public string SkinName;
		public string SkinNameKey;
		public bool LoopAnimation;
		public string LoopAnimationKey;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var data = target.GetData();
			var skeleton = target.GetComponentInChildren<SkeletonAnimation>();
			if (skeleton == null)
			{
				return;
			}

			var animationSkeleton = UICommand.GetDataByKeys(data, AnimationDataKey.Split('.')) as SkeletonAnimation;
			if (animationSkeleton == null)
			{
				return;
			}

			var skin = SkinName;
			if (SkinNameKey.Length > 0)
			{
				skin = UICommand.GetDataByKeys(data, SkinNameKey.Split('.')).ToString();
			}

			// Returns early when the same data asset, animation name and skin are already in
			// place, so repeated runs do not restart the animation.
			if (skeleton.SkeletonDataAsset == animationSkeleton.SkeletonDataAsset
				&& skeleton.AnimationName == skin
				&& skeleton.Skeleton.Skin != null
				&& animationSkeleton.Skeleton.Skin != null
				&& skeleton.Skeleton.Skin.name == animationSkeleton.Skeleton.Skin.name)
			{
				return;
			}

			bool loop = LoopAnimation;
			if (LoopAnimationKey.Length > 0)
			{
				// The data value goes through ToString and bool.Parse, so the strings "True" and
				// "false" both work.
				loop = bool.Parse(UICommand.GetDataByKeys(data, LoopAnimationKey.Split('.')).ToString());
			}

			skeleton.skeletonDataAsset = animationSkeleton.SkeletonDataAsset;
			skeleton.initialSkinName = animationSkeleton.initialSkinName;
			// Initialize(true) rebuilds the skeleton from the new data asset before the skin and
			// animation are applied.
			skeleton.Initialize(true);
			if(animationSkeleton.Skeleton.Skin != null)
            {
				skeleton.Skeleton.SetSkin(animationSkeleton.Skeleton.Skin.name);
			}
			skeleton.state.SetAnimation(0, skin, loop);
		}
	}
}
