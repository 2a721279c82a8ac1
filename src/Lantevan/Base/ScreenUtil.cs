/*
 * Finds the orientation from the screen size and picks a reference resolution of 480x854 for
 * portrait or 854x480 for landscape. The rate properties give the scale from that reference to the
 * real screen. They re-check the orientation on every read, so a rotation is picked up.
 */
using UnityEngine;

namespace Lantevan.Base
{
    public static class ScreenUtil
    {
        public static bool isPortrait;
        public static int STANDARD_WIDTH;
        public static int STANDARD_HEIGHT;
        /// <summary>
        /// Runs the same logic as CheckOrientation so the public fields are valid before any rate
        /// is read.
        /// </summary>
        static ScreenUtil()
        {
            isPortrait = Screen.width < Screen.height;
            if (isPortrait)
            {
                STANDARD_WIDTH = 480;
                STANDARD_HEIGHT = 854;
            }
            else
            {
                STANDARD_WIDTH = 854;
                STANDARD_HEIGHT = 480;
            }
        }

        private static void CheckOrientation()
        {
            isPortrait = Screen.width < Screen.height;
            if (isPortrait)
            {
                STANDARD_WIDTH = 480;
                STANDARD_HEIGHT = 854;
            }
            else
            {
                STANDARD_WIDTH = 854;
                STANDARD_HEIGHT = 480;
            }
        }

        /// <summary>
        /// For a 1080x1920 portrait screen, rateX is 1080 / 480 = 2.25 and rateY is 1920 / 854 ≈
        /// 2.248.
        /// </summary>
        public static float rateX
        {
            get
            {
                CheckOrientation();
                return Screen.width * 1.0f / STANDARD_WIDTH;
            }
        }

        public static float rateY
        {
            get
            {
                CheckOrientation();
                return Screen.height * 1.0f / STANDARD_HEIGHT;
            }
        }

        public static Vector2 rate
        {
            get
            {
                CheckOrientation();
                return new Vector2(Screen.width * 1.0f / STANDARD_WIDTH, Screen.height * 1.0f / STANDARD_HEIGHT);
            }
        }
    }
}
