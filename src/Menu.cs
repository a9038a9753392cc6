/*
 * Draws a simple list menu in screen space: a body rectangle sized to the rows, a header bar
 * directly above it, a title, and one text line per row with the selected row in green. DrawRect
 * draws for one frame only, so CreateMenu must be called every frame the menu should stay visible.
 */
using System.Collections.Generic;

using CitizenFX.Core;
using static CitizenFX.Core.Native.API;

namespace MyResource
{
    class Menu
    {
        #region variables
        /// <summary>
        /// Center of the body rectangle, in normalized screen coordinates from 0 to 1.
        /// </summary>
        public static Vector2 MenuPosition = new Vector2(0.85f, 0.3f);
        /// <summary>
        /// RGBA channels in the 0 to 255 range, stored as floats and cast to int when drawn. An
        /// alpha of 150 makes the panel partly transparent.
        /// </summary>
        public static Vector4 MenuColor = new Vector4(10f, 10f, 10f, 150f);
        public static Vector4 HeaderColor = new Vector4(150f, 10f, 10f, 150f);
        #endregion
        public static void CreateMenu(string Header, List<string> objects, int selectedObject)
        {
            // Each row adds 0.02 of screen height, plus 0.04 of padding. For example, 4 rows give
            // a height of 0.12.
            float height = objects.Count * 0.02f + 0.04f;
            DrawRect(MenuPosition.X, MenuPosition.Y, 0.2f, height, (int)MenuColor.X, (int)MenuColor.Y, (int)MenuColor.Z, (int)MenuColor.W);
            // DrawRect positions by center, so this puts the 0.05-tall header flush on top of the
            // body. With Y 0.3 and height 0.12, the body spans 0.24 to 0.36 and the header spans
            // 0.19 to 0.24.
            DrawRect(MenuPosition.X, MenuPosition.Y - ((height / 2) + 0.025f), 0.2f, 0.05f, (int)HeaderColor.X, (int)HeaderColor.Y, (int)HeaderColor.Z, (int)HeaderColor.W);
            Vector2 headerPos = new Vector2(MenuPosition.X - 0.08f, MenuPosition.Y - ((height / 2) + 0.051f));
            // With Y 0.3 and height 0.12, the first row starts at 0.26. The rows then fall at
            // 0.282, 0.304 and 0.326.
            Vector2 objectPos = new Vector2(MenuPosition.X - 0.09f, MenuPosition.Y - ((height / 2) - 0.02f));
            UI.AddText(Header, 0.7f, headerPos);
            for (int i = 0; i < objects.Count; i++)
            {
                if (i == selectedObject)
                {
                    // ~g~ is the game's inline text color code for green.
                    UI.AddText("~g~" + objects[i], 0.4f, objectPos);
                }
                else
                {
                    UI.AddText(objects[i], 0.4f, objectPos);
                }
                objectPos.Y += 0.022f;
            }
        }
    }
}
