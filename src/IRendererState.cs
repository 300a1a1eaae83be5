/*
 * Declares the renderer state contract: it is set up with an arena name and whether this player
 * hosts, then exposes whether the game has started and its player units.
 */
using Microsoft.Xna.Framework;
using ProjectSandGame.Units;
using Microsoft.Xna.Framework.Graphics;
using ProjectSandLibrary;
using ProjectSandGame.Controls;
using System.ServiceModel;
using ProjectSandGame.Connections;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using ProjectSandLibrary.Controls;

namespace ProjectSandGame {
    public interface IRendererState : IGameState {
        void SetValues(string arenaName, bool isHost);
        bool GameHasStarted { get; }
        List<PlayerUnit> Units { get; }
    }
}
