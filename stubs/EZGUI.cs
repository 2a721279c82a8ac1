// Stand-in for EZGUI, the sprite UI kit: the controls the scripts use, keeping their state.
// Text and sprite frames are what the host shows; nothing is drawn.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    [SerializeField] string content = string.Empty;

    public string Text { get { return content; } set { content = value ?? string.Empty; } }
    public string text { get { return Text; } set { Text = value; } }
}

public class PackedSprite : MonoBehaviour
{
    /// <summary>The animation index playing, and whether it is paused on its frame.</summary>
    public int CurrentAnim = -1;
    public bool Paused;

    public void PlayAnim(int index) { CurrentAnim = index; Paused = false; }
    public void DoAnim(int index) { PlayAnim(index); }
    public void PauseAnim() { Paused = true; }
    public void UnpauseAnim() { Paused = false; }
}

public class UIButton : MonoBehaviour
{
    public int State;
    public void SetState(int state) { State = state; }
}

public class UIRadioBtn : MonoBehaviour
{
    public int State;
    public void SetState(int state) { State = state; }
}

/// <summary>A slider; a change made by the player sends Method to Script, as the inspector sets it.</summary>
public class UISlider : MonoBehaviour
{
    public float Value;
    public MonoBehaviour Script;
    public string Method;

    public void SlideTo(float value)
    {
        Value = Mathf.Max(0f, Mathf.Min(1f, value));
        if (Script != null) Script.SendMessage(Method);
    }
}

public class UIScrollList : MonoBehaviour
{
    public float ScrollPosition;
    public void ScrollListTo(float position) { ScrollPosition = position; }
}
