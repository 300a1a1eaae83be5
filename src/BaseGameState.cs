/*
 * Base for the game's menu states. It fades controls with the state's animation and pops the state
 * once a closing fade reaches zero. States below the top one stay visible, but their controls are
 * disabled.
 */
using Microsoft.Xna.Framework;
using ProjectSandLibrary;
using System.Windows.Forms;

namespace ProjectSandGame
{
    public class BaseGameState : GameState
    {
        protected ProjectSandGame ourGame;

        public BaseGameState(Game game)
            : base(game)
        {
            ourGame = (ProjectSandGame)game;
        }

        public override void Update(GameTime gameTime)
        {
            base.ChangeControlOpacity(AnimationProperties.AnimationFraction);
            // The pop waits until the fraction reaches 0 while closing, so a state closed with
            // CloseState stays on the stack for its whole fade.
            if (AnimationProperties.AnimationFraction == 0 && isClosing)
            {
                gameManager.PopState();
                Cursor.Current = Cursors.Arrow;
            }

            base.Update(gameTime);
        }

        protected void CloseState()
        {
            isClosing = true;
            AnimationProperties.Reset(true);
        }

        protected override void StateChanged(TransitionType type)
        {
            base.StateChanged(type);

            if (gameManager.State != Value)
            {
                Visible = true;
                Enabled = true;
                DisableAllControls();
            }
            if (gameManager.State == Value)
            {
                Visible = true;
                Enabled = true;
                EnableAllControls();
                // When the state is on top again after the one above was popped, its animation is
                // reset and the fraction applied at once, so the controls don't keep their earlier
                // opacity.
                if (type == TransitionType.POPPED)
                {
                    AnimationProperties.Reset(false);
                    base.ChangeControlOpacity(AnimationProperties.AnimationFraction);
                }    
            }  
        }
    }
}
