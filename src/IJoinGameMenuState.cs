using System.ServiceModel;
using ProjectSandGame.Connections;
using ProjectSandGame.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using ConnectionHost = ProjectSandGame.Connections.Host;

namespace ProjectSandGame {
    /// <summary>
    /// Callers check IsJoining and then read ChosenHost from the listed Hosts.
    /// </summary>
    public interface IJoinGameMenuState : IGameState {
        /// <summary>
        /// Has the host selected a host to join into a game
        /// </summary>
        bool IsJoining { get; }
        /// <summary>
        /// Hosts holds the matches that can be joined from this menu.
        /// </summary>
        ConnectionHost[] Hosts { get; }
        /// <summary>
        /// What was selected for the host
        /// </summary>
        ConnectionHost ChosenHost { get; }

        /// <summary>
        /// Sets up where this state will be shown
        /// </summary>
        /// <param name="position">Visual location</param>
        void SetValues(Vector2 position);
    }
}
