/*
 * Declares the dialog state contract: position, text, title and button layout go in, and the
 * chosen option comes out.
 */
using Microsoft.Xna.Framework;
using ProjectSandGame.Controls;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;

namespace ProjectSandGame {
    public interface IDialogMenuState : IGameState {
        void SetValues(Vector2 position, string text, string title, DialogMenuTypes type);
        DialogOptions LastSelectedOption { get; set; }
    }

    public enum DialogMenuTypes {
        OK,
        YesNo,
    }

    public enum DialogOptions {
        /// <summary>
        /// This is the first member, so it is the enum's default value.
        /// </summary>
        none,
        OK,
        Yes,
        No,
    }
}
