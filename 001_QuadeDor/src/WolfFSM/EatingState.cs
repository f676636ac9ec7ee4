using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps the creature rooted while it eats the target. Each Eat call is one bite.
/// </summary>
public class EatingState : CreatureStateBase {
	public float foodUnitsPerSecond = 1.0f; // should be used to create the effect of hunger decrease over time. for the 2059 remote presence demo, eating is instantaneous :)
	public float stuffedUnitsPerSecond = 0.2f; // how pleased it is with itself for eating. This should wear off, until the animal gets hungry again.
	public string eatingAnimationName = "Graze";
	
	public AudioClip eatSound;
	public float eatVolume = 0.7f;
	public bool isGrazer;
	
	CreatureFSM cfsm;
	
	/// <summary>
	/// Filled in Enter as food units, eater, stuffed units, and sent unchanged, so receivers get it
	/// in that order.
	/// </summary>
	private ArrayList args = new ArrayList();
	
	private Transform eatingTarget;
	
	public override string StateName()
	{
		return "Eating";
	}
	
	public void Eat ()
	{
		// Does nothing until SetEatingTarget has given a target.
		if (eatingTarget)
		{
			eatingTarget.BroadcastMessage("EatAndCreditPhysiology", args, SendMessageOptions.DontRequireReceiver);
			eatingTarget.transform.root.SendMessage("OnBitten", transform, SendMessageOptions.DontRequireReceiver);
			
			cfsm.Animate(eatingAnimationName, 1.0f);
			
			if (eatSound)
			{
				// WebPlayer crashes without the "if (!audio.isPlaying)" bit
				audio.clip = eatSound;
				if (!audio.isPlaying)
				{
					audio.volume = eatVolume;		
					audio.Play();
				}
			}
		}
	}
	
	public void SetEatingTarget(Transform t)
	{
		eatingTarget = t;
	}
	
	public Transform GetEatingTarget()
	{
		return eatingTarget;
	}
	
	public override void Enter(GameObject go)
	{
		base.Enter(go);
		
		// Rooted here and uprooted in Exit; the two must stay paired.
		boid.GrowRoots();
		
		args.Clear();
		args.Add(foodUnitsPerSecond);
		args.Add(gameObject);
		args.Add(stuffedUnitsPerSecond);

		cfsm = (CreatureFSM)GetComponent(typeof(CreatureFSM));
		// Grazers repeat the animation every frame. Others animate only on each Eat call.
		if (isGrazer)
		{
			cfsm.Animate(eatingAnimationName, 1.0f);
		}
	}
	
	public override void Exit(GameObject go)
	{
		base.Exit(go);
		boid.UpRoot();
	}
	
	public override void Execute(GameObject go)
	{
		base.Execute(go);
		if (isGrazer)
		{
			cfsm.Animate(eatingAnimationName, 1.0f);		
		}
	}
}
