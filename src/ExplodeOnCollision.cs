/*
 * Explodes this object's IExplosive on any collision. With DeadOnly set, which is the default, it
 * explodes only once the death controller exists and reports IsDead.
 */
using UnityEngine;

//Тестовый класс для взрыва при столкновении
public class ExplodeOnCollision : MonoBehaviour 
{
    [ComponentReference]
    IDeathController DeathController;

    [ComponentReference]
    IExplosive Explosive;

    void OnCollisionEnter()
    {
        IDeathController deathController = DeathController;
        if (!DeadOnly || (deathController != null && deathController.IsDead))
        {
            Explosive.Explode();
        }
    }

    public bool DeadOnly = true;
    
    void Awake()
    {
        ComponentReference.Init(this);
    }
}
