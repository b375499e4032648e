/*
 * Blends several camera perspectives into one pose by weighting each one with its entry in Ratios.
 * The current element contributes its live position. Every other element is projected linearly
 * from the position and velocity recorded at the last switch. UpdatePerspective updates every
 * element, smooths its velocity, and then shifts weight toward the current element along an
 * S-shaped curve over TransitionDuration. AddElement must be called for every element before use,
 * because all the lists are kept index-parallel to Elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompoundCameraPerspective : ICameraPerspective
{
    public List<ICameraPerspective> Elements;
    public List<float> Ratios;
    public List<Vector3> Velocities;
    public float LastSwitchStartValue;
    public List<Vector3> LastSwitchPositions;
    public List<Vector3> LastSwitchVelocities;

    /// <summary>
    /// Starts at -1, so on the first UpdatePerspective the time delta is Time.time + 1, which makes
    /// the first velocity sample replace the zero start value.
    /// </summary>
    private float LastUpdate = -1;
    public int CurrentIndex;

    public float LastSwitchTime = -1;
    public float TransitionDuration = 1.5f;

    public CompoundCameraPerspective()
    {
        Elements = new List<ICameraPerspective>();
        Ratios = new List<float>();
        Velocities = new List<Vector3>();
        LastSwitchPositions = new List<Vector3>();
        LastSwitchVelocities = new List<Vector3>();
    }

    public ICameraPerspective CurrentElement { get { return Elements[CurrentIndex]; } }

    public void AddElement(ICameraPerspective element)
    {
        Elements.Add(element);
        // The first element added starts with the full weight of 1 and every later element starts
        // with 0, so the weights sum to 1 from the start.
        Ratios.Add(Ratios.Count == 0 ? 1 : 0);
        Velocities.Add(new Vector3());
        LastSwitchPositions.Add(new Vector3());
        LastSwitchVelocities.Add(new Vector3());
    }

    public Vector3 Position
    {
        get
        {
            Vector3 t = new Vector3();
            float sum = 0;
            for (int i = 0; i < Elements.Count; i++)
            {
                ICameraPerspective element = Elements[i];
                float ratio = Ratios[i];
                if (ratio > 0.0001f)
                {
                    if (i == CurrentIndex)
                    {
                        t += element.Position * ratio;
                    }
                    else
                    {
                        // Linear projection from the snapshot taken in SwitchElement: for example,
                        // a snapshot at (0,0,0) with velocity (1,0,0), read 0.5 s after the
                        // switch, gives (0.5,0,0).
                        Vector3 position = LastSwitchPositions[i] + LastSwitchVelocities[i] * (Time.time - LastSwitchTime);
                        t += position * ratio;
                    }
                    sum += ratio;
                }
            }
            // Divides by the summed weights to get a weighted average; if no element has a usable
            // weight, the zero vector is returned.
            if (sum > 0.0001f)
            {
                t /= sum;
            }
            return t;
        }
    }

    public Quaternion Rotation
    {
        get
        {
            Quaternion result = Quaternion.identity;
            float sum = 0;
            for (int i = 0; i < Elements.Count; i++)
            {
                ICameraPerspective element = Elements[i];
                float ratio = Ratios[i];
                if (ratio > 0.0001f)
                {
                    sum += ratio;
                    // A running Lerp with ratio/sum builds a weighted average step by step. The
                    // first weighted element gets t = 1 and replaces identity. For example,
                    // weights 0.25 and 0.75 give A, then a 0.75 lerp toward B. Rotations use each
                    // element's live value, not a projection.
                    result = Quaternion.Lerp(result, element.Rotation, ratio / sum);
                }
            }
            return result;
        }
    }

    public void Reset()
    {
        foreach(ICameraPerspective element in Elements)
        {
            element.Reset();
        }
    }

    public void EnterPerspective()
    {
        Elements[CurrentIndex].EnterPerspective();
    }

    public void ExitPerspective()
    {
        Elements[CurrentIndex].ExitPerspective();
    }

    public void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta)
    {
        float timeDelta = Time.time - LastUpdate;
        // This is the weight of the newest velocity sample: a 0.05 s frame gives 0.5, and any
        // frame of 0.1 s or more replaces the old value entirely.
        float velocityFactor = Mathf.Clamp01(timeDelta / 0.1f);
        for (int i = 0; i < Elements.Count; i++)
        {
            ICameraPerspective element = Elements[i];
            Vector3 last = element.Position;
            element.UpdatePerspective(positionDelta, rotationDelta, zoomDelta);
            Vector3 current = element.Position;
            // Skips the velocity update when almost no time has passed, which avoids dividing by a
            // near-zero delta.
            if (timeDelta > 0.001f)
            {
                Velocities[i] = Velocities[i] * (1 - velocityFactor) + (current - last) / timeDelta * velocityFactor;
            }
        }
        float ratio = Ratios[CurrentIndex];

        float timePassed = Mathf.Clamp01((Time.time - LastSwitchTime) / TransitionDuration);
        // A logistic curve centred halfway through the transition, divided by 0.9 and clamped so
        // that it reaches 1 before the end. It gives about 0.09 at the start, 0.56 at the midpoint
        // and 1 at the end.
        float newRatio = 1 / (1 + Mathf.Exp(-4.8f * (timePassed - 0.5f))) / 0.9f;
        newRatio = Mathf.Clamp01(newRatio);
        float current_ratio = Ratios[CurrentIndex];

        // Moves the target weight from the value the new element had at switch time up to 1, so
        // switching back mid-blend continues from the current weight.
        float wantedCurrentRatio = LastSwitchStartValue + (1 - LastSwitchStartValue) * newRatio;
        float ratioDelta = wantedCurrentRatio - current_ratio;

        float remainingRatio = 1 - ratio;
		remainingRatio = Mathf.Clamp01(remainingRatio);
        // Scales the other weights so the total stays the same. For example, a current weight of
        // 0.6 leaves 0.4; a delta of 0.1 gives a factor of 0.75 and shrinks the others to 0.3.
        float remainingRatioFactor = remainingRatio < 0.001f ? 0 : (remainingRatio - ratioDelta) / remainingRatio;
        remainingRatioFactor = Mathf.Clamp01(remainingRatioFactor);
        for (int i = 0; i < Ratios.Count; i++)
        {
            float current = Ratios[i];
            if (i == CurrentIndex)
            {
                Ratios[i] = Mathf.Min(1, current + ratioDelta);
            }
            else
            {
                Ratios[i] = current * remainingRatioFactor;
            }
        }

        LastUpdate = Time.time;
    }

    public void SwitchElement(ICameraPerspective element)
    {
        // The element must already have been added with AddElement, because the result is used
        // directly as an index.
        int newIndex = Elements.IndexOf(element);
        if (newIndex == CurrentIndex)
            return;

        Elements[CurrentIndex].ExitPerspective();
        CurrentIndex = newIndex;

        LastSwitchTime = Time.time;
        LastSwitchStartValue = Ratios[CurrentIndex];
        for (int i = 0; i < Elements.Count; i++)
        {
            // Snapshots every element's position and smoothed velocity; the Position getter
            // projects non-current elements from these values.
            LastSwitchPositions[i] = Elements[i].Position;
            LastSwitchVelocities[i] = Velocities[i];
        }

        Elements[CurrentIndex].EnterPerspective();
    }

    public void InstantSwitchElement(ICameraPerspective element)
    {
        int newIndex = Elements.IndexOf(element);
        if (newIndex == CurrentIndex)
            return;

        Elements[CurrentIndex].ExitPerspective();
        CurrentIndex = newIndex;

        LastSwitchTime = Time.time;
        LastSwitchStartValue = Ratios[CurrentIndex];
        for (int i = 0; i < Ratios.Count; i++)
        {
            // Jumps straight to full weight for the new element instead of blending toward it.
            Ratios[i] = i == CurrentIndex ? 1 : 0;
        }

        Elements[CurrentIndex].EnterPerspective();
    }
}
