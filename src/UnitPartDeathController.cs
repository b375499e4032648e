/*
 * Stands in for a unit's death controller on another GameObject, such as a part, and forwards
 * every query and command to the components found on Parent. Awake looks up the four parent
 * interfaces once, so Parent must be set before Awake, and later changes to it are not picked up.
 * GameObject returns Parent rather than this object, so code that targets the part gets the parent
 * unit.
 */
using System;
using UnityEngine;

// -------------------------------------------------------------------
// Behavior what Die when.
// Part가 Behavior Test에 의해 배제된 경우, 원본 Behavior를 찾기 위해 사용한다.
//	- 예: CustomPart - TankHull - UnitDeathController
//  (UnitPartDamageController, UnitPartDeathController, ... 접두어 혼동 주의할 것)
// -------------------------------------------------------------------

public class UnitPartDeathController : MonoBehaviour, IDeathController, IImmobilizable, IRepairable, IGameTarget
{
    // -----------------------------------------------------------
    public GameObject Parent;


    // splited parent component
    private IDeathController ParentDeathController;
    private IImmobilizable ParentImmobilizable;
    private IRepairable ParentRepairable;
    private IGameTarget ParentGameTarget;


    // IDeathController
    public Boolean CanRepair { get { return this.ParentRepairable.CanRepair; } }
    
    public GameObject GameObject
    {
        get { return this.Parent; }
    }

    public Boolean IsDead { get { return this.ParentDeathController.IsDead; } }

    // IImmobilizable
    public Boolean IsImmobilized { get { return this.ParentImmobilizable.IsImmobilized; } }
    public Boolean IsUnitImmobilizable { get { return this.ParentImmobilizable.IsUnitImmobilizable; } }

    // IRepairable
    public Boolean IsRepaired { get { return this.ParentRepairable.IsRepaired; } }
    public Boolean IsRepairing { get { return this.ParentRepairable.IsRepairing; } }
    
    public Rigidbody Rigidbody { get { return this.ParentGameTarget.Rigidbody; } }
    
    /// <summary>
    /// Die goes straight to the parent. If the parent's UnitDeathController lists this part among
    /// its children, that controller's IsDead guard stops the call from looping back.
    /// </summary>
    public void Die()
    {
        this.ParentDeathController.Die();
    }

    public void Immobilize()
    {
        this.ParentImmobilizable.Immobilize();
    }

    public void Repair()
    {
        this.ParentRepairable.Repair();
    }

    public void Repairing()
    {
        this.ParentRepairable.Repairing();
    }

    void Awake()
    {
        // For each interface, only the first matching component on Parent is used.
        ParentDeathController = Parent.GetComponent<IDeathController>();
        ParentRepairable = Parent.GetComponent<IRepairable>();
        ParentImmobilizable = Parent.GetComponent<IImmobilizable>();
        ParentGameTarget = Parent.GetComponent<IGameTarget>();
    }
}
