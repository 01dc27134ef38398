using UnityEngine;
using Spine.Unity;

public class Hen : BaseSceneManager<Hen>
{
	public Vector3 correction;
	public ParticleSystem dust;
	[SerializeField] private SkeletonAnimation skeletonAnimation;
	[SerializeField] private GameObject lamp;
	[SerializeField] private GameObject trail;

	public void SetSkin(string skinName)
	{
		skeletonAnimation.Skeleton.SetSkin(skinName);
	}

	public void Run()
	{
		skeletonAnimation.AnimationState.SetAnimation(0, "run", true);
	}

	public void Attack()
	{
		PlayShort("attack");
	}

	public void AttackSpecial()
	{
		PlayShort("attack_special");
	}

	public void TakeWorn()
	{
		PlayShort("take_worm");
	}

	public void Fail()
	{
		skeletonAnimation.AnimationState.SetAnimation(0, "fail", false);
	}

	public void FailFly()
	{
		skeletonAnimation.AnimationState.SetAnimation(0, "fail_fly", false);
	}

	private void PlayShort(string animationName)
	{
		skeletonAnimation.AnimationState.SetAnimation(0, animationName, false);
		skeletonAnimation.AnimationState.AddAnimation(0, "run", true, 0);
	}

	public void SetFogEnabled(bool isEnabled)
	{
		lamp.SetActive(isEnabled);
	}

	public void SetTrailActive(bool isActive)
	{
		trail.SetActive(isActive);
	}
}
