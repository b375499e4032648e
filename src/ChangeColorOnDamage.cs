/*
 * Flashes every child renderer of a unit to one damage material for a short time after each hit.
 * Start copies each renderer's shared material array into a dictionary, skipping renderers whose
 * GameObject is in the exclude list. Renderers with no saved copy are left alone by every later
 * swap. A hit starts a coroutine that paints every material slot with DamageMaterial, waits
 * BlinkTime seconds and writes the saved arrays back. Death also writes the saved arrays back, and
 * once the unit is dead no new paint is applied.
 */
using UnityEngine;

using System.Collections.Generic;

// -------------------------------------------------------------------
// Blink child renderers with a damage material when damaged
// -------------------------------------------------------------------

public class ChangeColorOnDamage : MonoBehaviour, IDamageListener, IDeathListener
{
	// ---------------------------------------------------------------
    public float BlinkTime = 0.1f;                  // blink time
	/// <summary>
	/// Filled in Start, not Awake. A renderer has an entry here only if it was not excluded, and
	/// that entry is what lets it blink.
	/// </summary>
	private System.Collections.Generic.Dictionary<Renderer,Material[]> OriginalMaterial;		// renderer material
	public Material DamageMaterial;				    // damage material
	public GameObject[] ExcludeObjects;             // exclude object
	private HashSet<GameObject> ExcludeObjectsSet;  // exclude set

// interface components
[ComponentReference] private IDeathController DeathController;
    [ComponentReferenceList(InChildren=true)] private Renderer[] Renderers;

	// ---------------------------------------------------------------

	void IDamageListener.OnDamage(float amount, ArmourPiercingIdent piercing)
	{
		// Dead units and the two flame piercing kinds produce no blink. Every other hit starts its
		// own coroutine.
		if(DeathController.IsDead ||
			piercing.ArmourPiercingKind == ArmourPiercingKind.BunkerFireFlame ||
			piercing.ArmourPiercingKind == ArmourPiercingKind.FireTankFireFlame
		)
		{
			return;
		}

		// blink
		StartCoroutine(this.DoBlink());
	}


	void DoChangeMaterial(Material material)
	{
		// for children renderer
		for(int i = 0; i < Renderers.Length; ++ i)
		{
			Renderer renderer = Renderers[i];
            Material[] origMat;
            if (OriginalMaterial.TryGetValue(renderer, out origMat))
            {
                // A null material means restore: the saved array goes back exactly as it was
                // captured.
                if (material == null)
                {
                    renderer.sharedMaterials = origMat;
                }
                else
                {
                    // The new array has the same length as the saved one, so a renderer with three
                    // material slots gets three copies of the damage material.
                    Material[] mats = new Material[origMat.Length];
                    for (int j = 0; j < mats.Length; ++j)
                        mats[j] = material;
                    renderer.sharedMaterials = mats;
                }
            }
		}
	}
	
	/// <summary>
	/// Only the paint path checks for death. RestoreMaterial goes straight to DoChangeMaterial, so
	/// OnDeath can still put the originals back.
	/// </summary>
	void ChangeMaterial(Material material)
	{
		// If dead, can't change
		if(DeathController.IsDead)
			return ;

		// change material
		this.DoChangeMaterial(material);
	}
	
	void RestoreMaterial()
	{
		// change material
		this.DoChangeMaterial(null);
	}

	void BackupMaterial()
	{
        // for children renderer
        for (int i = 0; i < Renderers.Length; ++i)
        {
            Renderer renderer = Renderers[i];

            // exclude sub renderer
            if (this.ExcludeObjectsSet.Contains(renderer.gameObject))
                continue;

            this.OriginalMaterial[renderer] = renderer.sharedMaterials;
        }
	}

	
	// do blink
	private System.Collections.IEnumerator DoBlink()
	{
		ChangeMaterial(DamageMaterial);
		yield return new WaitForSeconds(BlinkTime);
		RestoreMaterial();
	}

	// ===============================================================

	void IDeathListener.OnDeath()
	{
		RestoreMaterial();
	}

	// ===============================================================

	void Start()
	{
		// backup
		BackupMaterial();
	}

	
	void Awake()
	{
		ComponentReference.Init(this);
		
		this.OriginalMaterial = new Dictionary<Renderer, Material[]>();
		this.ExcludeObjectsSet = new HashSet<GameObject>(this.ExcludeObjects);
	}
}
