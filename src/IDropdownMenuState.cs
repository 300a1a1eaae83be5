/*
 * Declares the dropdown state contract: callers place and fill it, then read back the last
 * selected index.
 */
using Microsoft.Xna.Framework;
using ProjectSandGame.Controls;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;

namespace ProjectSandGame {
    public interface IDropdownMenuState : IGameState {
        void SetValues(Vector2 position, Vector2 size, string[] values, float textSize, int selectedIndex);
        int LastSelectedIndex { get; set; }
    }
}
