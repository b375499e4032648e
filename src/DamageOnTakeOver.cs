/*
 * Deals DamageAmount once a takeover completes, only while hit points stay above MinHitPoints;
 * Awake fills the damage controller before any callback uses it.
 */
using UnityEngine;

public class DamageOnTakeOver : MonoBehaviour, ITakeOverListener
{
	[ComponentReference]
	private IDamageController DamageController;
	public float DamageAmount =100f;
	public float MinHitPoints = 100f;
	
	void  ITakeOverListener.OnTakeOver (GameObject other,ITeamAssignment team,TakeOverStatus status)
	{
		if (status == TakeOverStatus.Completed) {
			// The tiny margin makes the check strict: with 100 left and a floor of 100, no damage
			// is dealt.
			if (DamageController.HitPointsLeft >= MinHitPoints + .0001f) {
				DamageController.AddDamage (DamageAmount, ArmourPiercingIdent.STANDARD);	
			}
		}
	}

	void Awake()
	{
		ComponentReference.Init (this);
	}
}
