// Stand-in for FingerGestures, the touch-gesture kit, and the SampleBase/SampleUI of its samples:
// the component raises OnFingerSwipe for a mostly horizontal drag of the finger (mouse button 0).
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public enum SwipeDirection { Left, Right, Up, Down }

    public delegate void SwipeEventHandler(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity);

    public static event SwipeEventHandler OnFingerSwipe;

    public float MinDistance = 50f;
    Vector2 startPos;
    float startTime;

    void Update()
    {
        Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        if (Input.GetMouseButtonDown(0))
        {
            startPos = pos;
            startTime = Time.time;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            float dx = pos.x - startPos.x, dy = pos.y - startPos.y;
            if (Mathf.Abs(dx) < MinDistance || Mathf.Abs(dx) < Mathf.Abs(dy) || OnFingerSwipe == null) return;
            float velocity = Mathf.Abs(dx) / Mathf.Max(Time.time - startTime, Time.unscaledDeltaTime);
            OnFingerSwipe(0, startPos, dx < 0 ? SwipeDirection.Left : SwipeDirection.Right, velocity);
        }
    }
}

public class SampleUI : MonoBehaviour
{
    public string HelpText = string.Empty;
    public string StatusText = string.Empty;
}

public class SampleBase : MonoBehaviour
{
    public SampleUI UI;

    protected virtual string GetHelpText() { return string.Empty; }

    /// <summary>Finds the sample UI on this object, else adds one, and gives it the help text.</summary>
    protected virtual void Start()
    {
        UI = GetComponent<SampleUI>() ?? gameObject.AddComponent<SampleUI>();
        UI.HelpText = GetHelpText();
    }
}
