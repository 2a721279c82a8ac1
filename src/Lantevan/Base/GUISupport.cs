using UnityEngine;

namespace Lantevan.Base
{
    /// <summary>
    /// Draws a texture at its own size times a scale, in OnGUI's coordinates (under GUI.matrix).
    /// </summary>
    public static class GUISupport
    {
        public static void DrawTexture(Texture2D texture, float x, float y, float scale)
        {
            GUI.DrawTexture(new Rect(x, y, texture.width * scale, texture.height * scale), texture);
        }
    }
}
