using UnityEngine;

namespace Lantevan.Base
{
    /// <summary>
    /// A button drawn from two textures in OnGUI: the normal one, or the pressed one while a press
    /// that began on it is held. OnGUI is true in the frame a press that began on it is released on it.
    /// </summary>
    public class GUIButton
    {
        private bool _isPressed;

        public bool OnGUI(Texture2D normal, Texture2D pressed, float x, float y)
        {
            Rect area = new Rect(x, y, normal.width, normal.height);
            Vector2 finger = new Vector2(Input.mousePosition.x / GUI.matrix.m00, (Screen.height - Input.mousePosition.y) / GUI.matrix.m11);
            bool isOver = area.Contains(finger);
            bool isClicked = false;

            if (Input.GetMouseButtonDown(0) && isOver)
            {
                _isPressed = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                isClicked = _isPressed && isOver;
                _isPressed = false;
            }

            GUISupport.DrawTexture(_isPressed ? pressed : normal, x, y, 1f);
            return isClicked;
        }
    }
}
