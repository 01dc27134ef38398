// Stand-in for the Spine runtime and its Unity plug-in (Spine, Spine.Unity): prints the animation and skin
// that are set, as the renderer would show them.
using UnityEngine;

namespace Spine
{
	// Prints only what is seen: the animations of a shown object.
	public class AnimationState
	{
		internal Component owner;

		public void SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Print(": " + animationName);
		}

		public void AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			Print(" then: " + animationName);
		}

		private void Print(string text)
		{
			if (owner.gameObject.activeInHierarchy)
			{
				Player.Print("anim " + owner.gameObject.name + text);
			}
		}
	}

	public class Skeleton
	{
		internal Component owner;

		public void SetSkin(string skinName)
		{
			Player.Print("skin " + owner.gameObject.name + ": " + skinName);
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
		private AnimationState state;
		private Skeleton skeleton;

		public AnimationState AnimationState => state ??= new AnimationState { owner = this };
		public Skeleton Skeleton => skeleton ??= new Skeleton { owner = this };

		public void Initialize(bool overwrite)
		{
		}
	}
}
