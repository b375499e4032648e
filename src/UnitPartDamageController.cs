using System;
using UnityEngine;

// -------------------------------------------------------------------
// Behavior what has HitPoints, Armour in game.
// Part가 Behavior Test에 의해 배제된 경우, 원본 Behavior를 찾기 위해 사용한다.
//	- 예: CustomPart - TankHull - SimpleDamageController
//  - CustomPart에서 IDamageController 컴포넌트를 검색함을 주의할 것. 아래 코드에서 () 사용됨
// -------------------------------------------------------------------

public class UnitPartDamageController : MonoBehaviour, IDamageController, IFlammable, IDamageable
{
    // ---------------------------------------------------------------
    public GameObject Parent;       // parent game object

    private IDamageController _ParentDamageController;  // parent IDamageController

    
    public IDamageable ParentDamageable { get { return this._ParentDamageController; } }
    /// <summary>
    /// Looked up on every access rather than cached.
    /// </summary>
    public IFlammable ParentFlammable { get { return Parent.GetComponent<IFlammable>(); } }

    // by parent
    public Boolean IsDamaged { get { return this._ParentDamageController.IsDamaged; } }
    public float HitPoints { get { return this._ParentDamageController.HitPoints; } }
    public float Armour { get { return this._ParentDamageController.Armour; } }
    public float HitPointsLeft { get { return this._ParentDamageController.HitPointsLeft; } }
    public float ArmourLeft { get { return this._ParentDamageController.ArmourLeft; } }
    public float? LastDamageAmount { get { return this._ParentDamageController.LastDamageAmount; } }
    public Boolean IsBurning { get { return this.ParentFlammable.IsBurning; } }
    

    // --------------------------------------------------------
    public void AddDamage(float amount, ArmourPiercingIdent piercing)
    {
        // All damage is forwarded, so the parent's armour and hit points are shared by every part.
        this.ParentDamageable.AddDamage(amount, piercing);
    }


    // IFlammable
    public void Ignite(GameObject source, float amount, ArmourPiercingIdent piercing)
    {
        this.ParentFlammable.Ignite(source, amount, piercing);
    }

    public void Awake()
    {
        // Resolved once in Awake; Parent must already carry an IDamageController or every
        // delegated member fails.
        this._ParentDamageController = Parent.GetComponent<IDamageController>();
    }
}
