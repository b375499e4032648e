/*
 * Kills the unit once it tips over. Each frame it measures the angle between its local up axis and
 * world up, and calls DeathController.Die past MaxAllowedAngle degrees. While the game speed
 * manager reports super speed the check runs from FixedUpdate, and otherwise from Update, so only
 * one of them drives it.
 */
using System;
using UnityEngine;


// -------------------------------------------------------------------
// Behavior what Die when tumbled over.
// -------------------------------------------------------------------

public class DieOnTumble : MonoBehaviour
{
	// ---------------------------------------------------------------
    public float MaxAllowedAngle = 45.0f; // Axis Y회전 Max

	// interface components
	[ComponentReference] private IDeathController DeathController;

    // ---------------------------------------------------------------
    private Boolean UseFixedUpdate  { get { return GameSpeedManager.Instance.SuperSpeed; } }


    private void UpdateTumble()
    {
        // up vector compare
        float angle = Vector3.Angle(gameObject.transform.up, Vector3.up);
        // Vector3.Angle gives 0 upright and 180 upside down, so with the default 45 a 50 degree
        // lean kills.
        if( angle > MaxAllowedAngle )
        {
            DeathController.Die();
            return;
        }
    }



    // ===============================================================
    // unity
    // ===============================================================

    void FixedUpdate()
    {
        if (UseFixedUpdate)
            UpdateTumble();
    }

    void Update()
    {
        if (! UseFixedUpdate)
            UpdateTumble();
    }

	void Awake()
	{
        ComponentReference.Init(this);
	}
}
