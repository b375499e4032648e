/*
 * Bobs the local y position around the height found at Start, one sine cycle every WaveDuration
 * seconds with amplitude WaveHeight.
 */
using UnityEngine;


public class SineMovement : MonoBehaviour {

    public float StartTime;
    public float StartHeight;
    public float WaveDuration = 2.0f;
    public float WaveHeight = 2.0f;

    float CurrentHeight {
        get {
            // With WaveDuration 2, half a second after start c is π/2 and the height peaks at
            // StartHeight + WaveHeight.
            var c = ((Time.time - StartTime) / WaveDuration) * Mathf.PI * 2;
            return StartHeight + Mathf.Sin(c) * WaveHeight;

        }
    }

    void UpdateHeight() {
        var t = transform.localPosition;
        t.y = CurrentHeight;
        transform.localPosition = t;
    }

    void Update() {
        UpdateHeight();
    }

    void Start() {
        StartTime = Time.time;
        StartHeight = transform.localPosition.y;
    }
}
