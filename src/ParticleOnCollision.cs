/*
 * Spawns one particle effect per touching root object on the chosen layers, moves it with the
 * contact while the touch lasts and deletes it on exit. Entries record whether a trigger started
 * them, so a trigger-backed effect outlives a collision exit. The component enables itself while
 * any effect exists and turns off when none remain or its trigger collider is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleOnCollision : MonoBehaviour
{
	public LayerMask Layers;

	struct ParticleRecord
	{
		public ParticleHandle ParticleHandle;
		public bool IsTrigger;
	}

	/// <summary>
	/// Keyed by the other object, so a repeated enter from the same object spawns nothing new.
	/// </summary>
	Dictionary<GameObject, ParticleRecord> ParticleSystems;

	public ParticleTag[] ParticleTags;
	bool ParticleTagInit = false;
	ParticleTag? _ParticleTag;
	public int Size;

	void ParticleStart(GameObject other, bool isTrigger)
	{
		ParticleManager particleFactory = ParticleManager.Instance;
		if (!ParticleSystems.ContainsKey(other))
		{
			Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
			if (rigidbody != null)
			{
				// Starts at the point on this body's bounds nearest the other object's pivot;
				// without a Rigidbody here no effect starts.
				Vector3 position = rigidbody.ClosestPointOnBounds(other.transform.position);
				// Resolved once and cached even when nothing resolves, so a missing prefab is
				// warned about only once.
				if (!ParticleTagInit)
				{
					ParticleTagInit = true;
					_ParticleTag = particleFactory.ResolveParticle(ParticleTags);
				}
				if (_ParticleTag.HasValue)
				{
					ParticleHandle particleSystem = particleFactory.InstantiateParticle(
						_ParticleTag.Value,
						Size,
						position,
						Quaternion.identity
					);
					ParticleSystems[other] = new ParticleRecord()
					{
						IsTrigger = isTrigger,
						ParticleHandle = particleSystem
					};
					enabled = true;
				}
			}
		}
		else
		{
			ParticleRecord record = ParticleSystems[other];
			// A collision entry later joined by a trigger enter is upgraded, so only the trigger
			// exit can end it.
			if (!record.IsTrigger && isTrigger)
			{
				record.IsTrigger = true;
				ParticleSystems[other] = record;
			}
		}
	}

	void ParticleShift(GameObject other)
	{
		if (ParticleSystems.ContainsKey(other.gameObject))
		{
			ParticleRecord record = ParticleSystems[other.gameObject];
			Rigidbody rigidbody = other.GetComponent<Rigidbody>();
			if (rigidbody != null)
			{
				// Later positions come from the other object's bounds nearest this object, and
				// only when the other has a Rigidbody.
				Vector3 position = rigidbody.ClosestPointOnBounds(gameObject.transform.position);
				record.ParticleHandle.GameObject.transform.position = position;
			}
		}
	}

	void ParticleEnd(GameObject other, bool isTrigger)
	{
		ParticleManager particleFactory = ParticleManager.Instance;
		if (ParticleSystems.ContainsKey(other))
		{
			ParticleRecord record = ParticleSystems[other];
			if (record.IsTrigger && !isTrigger)
			{
				return;
			}
			particleFactory.DeleteParticle(record.ParticleHandle);
			ParticleSystems.Remove(other);
			if (ParticleSystems.Count == 0)
			{
				// Disabling runs OnDisable, which clears the now empty map; Update stops until a
				// new enter re-enables the component.
				enabled = false;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		GameObject otherGO = other.gameObject;
		// Tests bit layer of the mask, e.g. layer 8 needs bit 256; children are skipped, so only
		// root objects start effects.
		if ((Layers.value & (1 << otherGO.layer)) == 0 || otherGO.transform.parent != null)
		{
			return;
		}
		ParticleStart(otherGO, true);
	}

	void OnTriggerExit(Collider other)
	{
		GameObject otherGO = other.gameObject;
		ParticleEnd(otherGO, true);
	}

	void OnCollisionEnter(Collision collision)
	{
		GameObject otherGO = collision.collider.gameObject;
		if ((Layers.value & (1 << otherGO.layer)) == 0 || otherGO.transform.parent != null)
		{
			return;
		}
		ParticleStart(otherGO, false);
	}

	void OnCollisionExit(Collision collision)
	{
		GameObject otherGO = collision.collider.gameObject;
		ParticleEnd(otherGO, false);
	}

	void Awake () {
		if (ParticleSystems == null) {
			ParticleSystems = new Dictionary<GameObject, ParticleRecord>();
		}
	}

	void OnDisable()
	{
		ParticleManager particleFactory = ParticleManager.Instance;
		foreach (KeyValuePair<GameObject, ParticleRecord> pair in ParticleSystems) 
		{
			particleFactory.DeleteParticle(pair.Value.ParticleHandle);
		}
		ParticleSystems.Clear();
	}

	Collider Collider;

	void UpdateParticles()
	{
		if (ParticleSystems.Count == 0)
		{
			return;
		}
		// Caches the first trigger collider found; while none exists the disabled-collider check
		// is skipped.
		if (Collider == null)
		{
			Collider[] colliders = gameObject.GetComponents<Collider>();
			foreach (Collider collider in colliders)
			{
				if (collider.isTrigger)
				{
					Collider = collider;
					break;
				}
			}
		}
		if (Collider != null && !Collider.enabled)
		{
			// the particles should disappear on disable soon - so let the update be called as little as possible
			enabled = false;
			return;
		}
		foreach (KeyValuePair<GameObject, ParticleRecord> pair in ParticleSystems)
		{
			ParticleShift(pair.Key);
		}
	}

	void Update()
	{
		UpdateParticles();
	}
}
