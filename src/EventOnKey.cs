using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Invokes KeyEvent in the frame Key goes down. Subclasses narrow when a press counts by overriding
/// IsKeyPressed.
/// </summary>
public class EventOnKey : MonoBehaviour
{
    public KeyCode Key;
    public UnityEvent KeyEvent;

    protected virtual bool IsKeyPressed()
    {
        return Input.GetKeyDown(Key);
    }

    protected virtual void Update()
    {
        if (IsKeyPressed())
        {
            KeyEvent.Invoke();
        }
    }
}
