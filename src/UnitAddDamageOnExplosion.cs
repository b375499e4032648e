/*
 * Deals area damage when an explosion is reported, but only if the unit's last hit was large
 * compared with its remaining hit points plus armour. AddDamage gathers colliders in a sphere and
 * walks each damageable up to its topmost parent. Each root is damaged once, so a unit with many
 * colliders or damageable parts takes DamageAmount_ only one time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitAddDamageOnExplosion : MonoBehaviour, IExplosionListener
{
	[ComponentReference]
	private IDamageController DamageController;
	
	public float MinDamageRatio = 0.3f;

	public float DamageAmount_ = 30.0f;
	public float DamageRange = 6.0f;
	public ArmourPiercingIdent Piercing = ArmourPiercingIdent.STANDARD;

	public UnitAddDamageOnExplosion()
	{
	}
		
	private void AddDamage(Vector3 position)
	{
		// Tracks the root damageables already hit during this explosion.
		var doneDamageables = new HashSet<IDamageable>();
		
		var cols = Physics.OverlapSphere(position, DamageRange);
		foreach(var col in cols)
		{
			var go = col.gameObject;
			var birdies = go.GetComponents<IDamageable>();
			foreach(var birdie in birdies)
			{
				IDamageable db = birdie;
				// Climbs to the top parent so that every part of one unit counts as the same
				// damageable.
				while(db.ParentDamageable != null)
					db = db.ParentDamageable;
				
				if(doneDamageables.Contains(db))
					continue;
				doneDamageables.Add(db);
				
				db.AddDamage(DamageAmount_, Piercing);
			}
		}
	}
	
	void IExplosionListener.OnExplosion(Vector3 position)
	{
		if(DamageController.LastDamageAmount == null)
			return;
		
		// For example, a last hit of 30 against 70 hit points plus 30 armour gives 0.3, which is
		// not below the default 0.3, so damage goes ahead.
		float? hpPercentDone = DamageController.LastDamageAmount / (DamageController.HitPoints + DamageController.ArmourLeft);
		if(hpPercentDone != null && hpPercentDone.Value < MinDamageRatio)
			return;
		
		AddDamage(position);
	}
	
	private void Awake()
	{
		ComponentReference.Init(this);
	}
}
