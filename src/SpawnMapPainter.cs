/*
 * Turns pointer events on a UI rectangle into edits on a SpawnMapEditor grid and shows each placed
 * entry as a child image. Left-button drags and clicks stamp CurrentBrush; right-button ones erase
 * the entry under the pointer. Each drawn entry gets a pixel child tagged with that entry, and
 * erasing destroys the children whose tag matches the entry the editor returns. Start relays the
 * editor's unit events through this component's own events, then rebuilds the pixels from the
 * editor's current units.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A basic spawn map painter
/// </summary>
public class SpawnMapPainter : MonoBehaviour
{
    public UnityEvent OnUnitDrawn;
    public UnityEvent OnUnitErased;
    public UnityEvent OnUnitChanged;

    public GameObject PixelPrefab;
    public GameObject EditorObject;
    public SpawnMapBrush CurrentBrush;

    public int DefaultMapWidth = 80;
    public int DefaultMapHeight = 80;

    public bool IsDrawing;
    public bool IsErasing;

    public void SetBrush(SpawnMapBrush brush)
    {
        CurrentBrush = brush;
    }

    public void UnsetBrush()
    {
        CurrentBrush = null;
    }

    private SpawnMapEditor Editor
    {
        get
        {
            return EditorObject.GetComponent<SpawnMapEditor>();
        }
    }
    
    private RectTransform RectTransform
    {
        get
        {
            return gameObject.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Scales the local pointer position by rect size to editor size, shifts it by half the brush
    /// so the brush is centred on the pointer, then clamps so the whole brush stays inside the
    /// grid. For example, rect width 400, editor width 80, local x 200 and brush width 4 give 40 -
    /// 2 = 38. The scaling treats the rect's local origin as its lower-left corner.
    /// </summary>
    bool GetMapCoordinates(BaseEventData eventData, out int x, out int y, SpawnMapBrush brush)
    {
        PointerEventData ped = eventData as PointerEventData;
        
        Vector2 localPointerPosition;
        RectTransform targetRt = RectTransform;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
            targetRt, ped.position, ped.pressEventCamera, out localPointerPosition))
        {
            x = -1;
            y = -1;
            // The screen point could not be mapped onto the rect's plane, so callers ignore the
            // event.
            return false;
        }

        int BW = 0;
        int BH = 0;
        if (brush != null)
        {
            BW = CurrentBrush.Width;
            BH = CurrentBrush.Height;
        }

        x = Mathf.RoundToInt((localPointerPosition.x / targetRt.rect.width * Editor.Width) - BW / 2.0f);
        y = Mathf.RoundToInt((localPointerPosition.y / targetRt.rect.height * Editor.Height) - BH / 2.0f);
        
        x = Mathf.Max(0, Mathf.Min(x, Editor.Width - BW));
        y = Mathf.Max(0, Mathf.Min(y, Editor.Height - BH));

        return true;
    }

    void InsertPixel(SpawnMapEditor.Entry entry)
    {
        var newObject = Instantiate(PixelPrefab);
        RectTransform tf = newObject.transform as RectTransform;
        tf.SetParent(gameObject.transform);

        // Anchors cover the entry's cells as fractions of the parent: X 10 with brush width 4 on
        // an 80-wide grid spans 0.125 to 0.175. Zero offsets then make the rect match the anchors
        // exactly.
        tf.anchorMin = new Vector2((entry.X) * (1.0f / Editor.Width), (entry.Z) * (1.0f / Editor.Height));
        tf.anchorMax = new Vector2((entry.X + entry.Brush.Width) * (1.0f / Editor.Width), (entry.Z + entry.Brush.Height) * (1.0f / Editor.Height));

        tf.sizeDelta = new Vector2(1.0f, 1.0f);
        tf.offsetMin = new Vector2(0, 0);
        tf.offsetMax = new Vector2(0, 0);

        // SetParent keeps world position by default, which can leave scale and depth off, so both
        // are reset.
        tf.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        var pos = tf.localPosition;
        pos.z = 0;
        tf.localPosition = pos;

        Image image = newObject.GetComponent<Image>();
        image.color = entry.Brush._Color;
        
        SpawnMapPainterPixel pixel = newObject.GetComponent<SpawnMapPainterPixel>();
        pixel.MapEntry = entry;
    }

    public void Drag(BaseEventData eventData)
    {
        PointerEventData ped = eventData as PointerEventData;

        int eventX;
        int eventY;
        // Only the left button offsets by brush size; other buttons pick the single cell under the
        // pointer.
        if (ped.button == PointerEventData.InputButton.Left)
        {
            if (!GetMapCoordinates(eventData, out eventX, out eventY, CurrentBrush))
                return;
        }
        else
        {
            if (!GetMapCoordinates(eventData, out eventX, out eventY, null))
                return;
        }

        // A button other than left or right leaves the drawing and erasing flags from the previous
        // event in place.
        if (ped.button == PointerEventData.InputButton.Left)
        {
            IsErasing = false;
            IsDrawing = true;
        }
        else if (ped.button == PointerEventData.InputButton.Right)
        {
            IsErasing = true;
            IsDrawing = true;
        }

        if (IsErasing)
        {
            var res = Editor.Erase(eventX, eventY);

            if (res != null)
            {
                // Erase an object

                foreach (Transform child in transform)
                {
                    GameObject childObject = child.gameObject;

                    SpawnMapPainterPixel pix = childObject.GetComponent<SpawnMapPainterPixel>();

                    // Matching is by entry reference, and every child is expected to carry a
                    // SpawnMapPainterPixel.
                    if (pix.MapEntry == res)
                    {
                        Destroy(childObject);
                    }
                }
            }
        }
        else
        {
            if (CurrentBrush == null)
                return;

            // A null result means nothing was placed, so no pixel is added.
            var res = Editor.Draw(CurrentBrush, eventX, eventY);

            if (res != null)
            {
                InsertPixel(res);
            }
        }
    }

    public void EndDrag(BaseEventData eventData)
    {
        IsErasing = false;
        IsDrawing = false;
    }

    public void Click(BaseEventData eventData)
    {
        // A click is handled as a one-step drag, so it stamps or erases once.
        Drag(eventData);
    }

    public void Clear()
    {
        // Resets the editor at its current size before removing all pixels.
        Editor.Clear(Editor.Width, Editor.Height);

        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void RefreshEditor()
    {
        foreach (Transform child in gameObject.transform)
        {
            Destroy(child.gameObject);
        }

        // Rebuilds every pixel from the editor's unit list.
        foreach (var entry in Editor.Units)
        {
            InsertPixel(entry);
        }
    }

    void StartEditor()
    {
        Editor.OnUnitChanged.AddListener(OnUnitChanged.Invoke);
        Editor.OnUnitDrawn.AddListener(OnUnitDrawn.Invoke);
        Editor.OnUnitErased.AddListener(OnUnitErased.Invoke);
    }
    
    void Start()
    {
        StartEditor();
        RefreshEditor();
    }
}
