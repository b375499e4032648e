/*
 * Recolours the listed elements once a takeover completes. The callback passes the new team to a
 * lookup over TeamMaterials, and the first matching entry's "_Color" is applied to every element's
 * renderer. Awake must run first so that the Animator field is filled.
 */
using UnityEngine;

public class TeamMaterialController : MonoBehaviour, ITakeOverListener {
    public TeamMaterial[] TeamMaterials;
    public GameObject[] Elements;
    [ComponentReference]
    Animator Animator;

    void DoChangeMaterial(GameTeam team) {

        foreach (var tm in TeamMaterials) {
            if (tm.Team == team) {
                foreach (var element in Elements) {
                    var renderer = element.GetComponent<Renderer>();
                    // A property block sets the colour for this renderer alone, without instancing
                    // the shared material.
                    var props = new MaterialPropertyBlock();

                    props.SetColor("_Color", tm.Material.GetColor("_Color"));
                    renderer.SetPropertyBlock(props);
                    Animator.Rebind();
                }
                break;
            }
        }

    }

    void ITakeOverListener.OnTakeOver(GameObject other, ITeamAssignment team, TakeOverStatus status) {
        if (status == TakeOverStatus.Completed) {
            DoChangeMaterial(team.Team);
        }
    }

    void Awake() {
        ComponentReference.Init(this);
    }


}
