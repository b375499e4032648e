// Stand-in for DebugExtension (debug and gizmo drawing helpers): there is no scene view to draw in, so every
// call draws nothing. Only the overloads the game calls.
using UnityEngine;

public static class DebugExtension
{
    public static void DebugPoint(Vector3 position, Color color, float scale = 1.0f, float duration = 0, bool depthTest = true) { }

    public static void DrawPoint(Vector3 position, float scale = 1.0f) { }
    public static void DrawPoint(Vector3 position, Color color, float scale = 1.0f) { }

    public static void DrawBounds(Bounds bounds, Transform space, Color color) { }
    public static void DrawBox(Vector3 center, Vector3 size, Transform space, Color color, float duration = 0, bool depthTest = true) { }

    public static void DrawArrow(Vector3 position, Vector3 direction) { }
    public static void DrawArrow(Vector3 position, Vector3 direction, Color color) { }

    public static void DrawCircle(Vector3 position, float radius = 1.0f) { }
    public static void DrawCircle(Vector3 position, Vector3 up, float radius = 1.0f) { }

    public static void DrawCylinder(Vector3 start, Vector3 end, float radius = 1.0f) { }
    public static void DrawCone(Vector3 position, Vector3 direction, float angle = 45) { }
    public static void DrawCapsule(Vector3 start, Vector3 end, float radius = 1) { }
}
