/*
 * Contract scoring, as a float, how a bonus applies to a GameObject.
 */
using UnityEngine;

public interface IBonusApplicability
{
    float CheckBonus(GameObject g);
}
