/*
 * Keeps the attached camera's viewport matched to a UI panel, so the camera draws only inside that
 * panel's area on screen. Each frame, Update measures the panel's screen rectangle with
 * GetScreenRect, converts it to normalized viewport coordinates and enables the camera only while
 * the panel is active. It also runs in edit mode.
 */
using UnityEngine;
 
[ExecuteInEditMode]
public class CameraRectFitter : MonoBehaviour
{
    public Canvas Canvas;
    public GameObject Panel;
    
    /// <summary>
    /// Uses the top-left and bottom-right world corners; canvases drawn by a camera or in world
    /// space project through that canvas camera, and overlay canvases project with none.
    /// </summary>
    public static Rect GetScreenRect(RectTransform rectTransform, Canvas canvas)
    {
        var corners = new Vector3[4];
        var screenPos = new Vector3[2];
        rectTransform.GetWorldCorners(corners);
        if (canvas.renderMode == RenderMode.ScreenSpaceCamera ||
            canvas.renderMode == RenderMode.WorldSpace)
        {
            screenPos[0] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[1]);
            screenPos[1] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[3]);
        }
        else
        {
            screenPos[0] = RectTransformUtility.WorldToScreenPoint(null, corners[1]);
            screenPos[1] = RectTransformUtility.WorldToScreenPoint(null, corners[3]);
        }
        // Flips to top-left origin, so the rect's y is its top edge counted down from the screen top.
        screenPos[0].y = Screen.height - screenPos[0].y;
        screenPos[1].y = Screen.height - screenPos[1].y;
        return new Rect(screenPos[0], screenPos[1] - screenPos[0]);
    }
    
	void Update()
    {
        Camera camera = gameObject.GetComponent<Camera>();
        if (camera == null || Canvas == null || Panel == null)
        {
            return;
        }
        var rectTransform = (RectTransform)Panel.transform;
        var screenRect = GetScreenRect(rectTransform, Canvas);
        // Converts back to a bottom-left origin in 0..1 units; e.g. on a 1000-pixel-high screen, a
        // rect with top 100 and height 200 has yMax 300, giving y = 0.7 and height 0.2.
        screenRect = new Rect(
            screenRect.x / Screen.width,
            (Screen.height - screenRect.yMax) / Screen.height,
            screenRect.width / Screen.width,
            screenRect.height / Screen.height
        );
        camera.rect = screenRect;
        // Turns the camera off while the panel is inactive in the hierarchy.
        camera.enabled = Panel.activeInHierarchy;
    }
}
