/*
 * Holds only public fields: a target GameObject, an offset, three scale floats.
 */
using UnityEngine;

public class HUDElement : MonoBehaviour
{
    public GameObject GameElement;
    public Vector3 GameElementOffset;

    public float ElementScale = 50.0f;
    public float MinScale;
    public float MaxScale = 5f;
}
