/*
 * Stores a truck's turn value, clamped to -1..1, which SetTurn updates unless the unit is dead or
 * immobilized; death or immobilization resets it to 0.
 */
using System.Linq;
using UnityEngine;

public class TruckTurnController : MonoBehaviour, ITurnController, IDeathListener, IImmobilizeListener
{
    [ComponentReference]
    IDeathController DeathController;
    
    [ComponentReference]
    IImmobilizable Immobilizable;

    float _Turn = 0;
    
    /// <summary>
    /// E.g. SetTurn(2.5) stores 1 and SetTurn(-3) stores -1.
    /// </summary>
    public float Turn { get { return _Turn; } private set { _Turn = Mathf.Max(-1, Mathf.Min(1, value)); } }

    public void SetTurn(float turn)
    {
        if(DeathController.IsDead || (Immobilizable != null && Immobilizable.IsImmobilized))
        {
            return;
        }
        Turn = turn;
    }

    void IDeathListener.OnDeath()
    {
        Turn = 0;
    }

    void IImmobilizeListener.OnImmobilized(bool value)
    {
        if (value)
        {
            Turn = 0;
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
