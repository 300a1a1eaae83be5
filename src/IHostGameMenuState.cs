/*
 * Declares the host menu contract: it is placed, then reports whether a match is hosted and the
 * chosen arena and game type.
 */
using Microsoft.Xna.Framework;
using ProjectSandGame.Controls;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;

namespace ProjectSandGame {
    public interface IHostGameMenuState : IGameState {
        bool IsHostingMatch { get; }
        string SelectedArena { get; }
        string SelectedGameType { get; }
        void SetValues(Vector2 position);
    }
}
