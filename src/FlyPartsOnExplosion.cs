/*
 * When the last hit took more than 30% of combined hit points and armour, each listed part flies
 * off with chance Probability. For example, 40 damage on 80 HP plus 20 armour gives 0.4.
 */
using UnityEngine;

public class FlyPartsOnExplosion
	: MonoBehaviour
	, IExplosionListener
{
	public FlyingPartController[] FlyingParts;
	
	[ComponentReference]
	private IDamageController DamageController;
	
	public float Probability = 0.5f;
	
	void IExplosionListener.OnExplosion (Vector3 position)
	{
		float damage = 0;
		// With no recorded damage the share stays 0 and no parts fly.
		if (DamageController.LastDamageAmount != null) {
			damage = (float)DamageController.LastDamageAmount;
		}
		float percentage = damage / ((float)DamageController.HitPoints + (float)DamageController.Armour);
		if (percentage > 0.3f) {
			for (int i = 0; i < FlyingParts.Length; i++) {
				if (Random.Range (0f, 1f) < Probability) {
					FlyingPartController part = FlyingParts [i];
					part.FlyPart ();
				}
			}
		}
	}
	
	void Awake()
	{
		ComponentReference.Init (this);
	}
}
