/*
 * Fades the attached Light from LightIntensity to zero over LightDuration seconds, then disables
 * it.
 */
using UnityEngine;
using System.Collections;

public class ExplosionLight : MonoBehaviour 
{
    public float LightDuration = 0.2f;
    public float LightIntensity = 2;

    IEnumerator Start()
    {
        float div = 1 / LightDuration;
        float t = 0;
        while (t < 1)
        {
            // t gains deltaTime / LightDuration each frame, and MoveTowards stops it exactly at 1.
            t = Mathf.MoveTowards(t, 1, Time.deltaTime * div);
            GetComponent<Light>().intensity = Mathf.Lerp(LightIntensity, 0, t);
            yield return null;
        }
        GetComponent<Light>().enabled = false;
    }
}
