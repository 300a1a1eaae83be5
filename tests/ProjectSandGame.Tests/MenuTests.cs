/*
 * Drives the running game through the connect panel, text boxes, dropdown, exit dialog, state push
 * and pop and click rules, and checks the results. The Driver feeds keyboard and mouse states
 * frame by frame. Controls are picked by their index in each state's controls array, and private
 * fields are read through reflection. The helpers always settle the state below before clicking,
 * so clicks land on controls in their final places.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectSandGame.Controls;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using Xunit;

namespace ProjectSandGame.Tests
{
    /// <summary>
    /// Issue 3: the top-bar menus (Connect panel, text boxes, dropdown, Exit dialog) and the state
    /// and input rules under them.
    /// </summary>
    public class MenuTests
    {
        #region helpers

        /// <summary>
        /// True from a click away until the fading state is popped.
        /// </summary>
        private static bool Closing(GameState s)
        {
            return (bool)typeof(GameState).GetField("isClosing", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s);
        }

        private static Control[] Main(Driver d) { return Driver.Controls(d.Game.MainMenuState.Value); }

        private static Control[] OpenConnect(Driver d)
        {
            d.Settle(d.Game.MainMenuState);
            // The first main-menu control opens the connect panel.
            d.Click(Main(d)[0]);
            d.Settle(d.Game.ConnectMenuState);
            return Driver.Controls(d.Game.ConnectMenuState.Value);
        }

        private static ListBox OpenDropdown(Driver d)
        {
            // The second main-menu control opens the dropdown, so the caller must already be on a
            // settled main menu.
            d.Click(Main(d)[1]);
            d.Settle(d.Game.DropdownMenuState);
            return (ListBox)Driver.Controls(d.Game.DropdownMenuState.Value)[0];
        }

        #endregion

        [Fact]
        public void ConnectPanelTakesTheNameAndTheTopBarShowsIt()
        {
            using (var d = new Driver())
            {
                Control[] c = OpenConnect(d);
                // Control 2 is the name box and control 4 the masked password box.
                d.Click(c[2]); d.Type("neo");
                d.Click(c[4]); d.Type("iiii");
                Assert.Equal("****", ((TextBox)c[4]).Text);
                // Left puts the cursor before the last letter, so "m" goes in at index 3: "iii" +
                // "m" + "i" gives "iiimi".
                d.Tap(Keys.Left); d.Type("m"); // the cursor steps over the masked text
                ((TextBox)c[4]).ShowHidden = false;
                Assert.Equal("iiimi", ((TextBox)c[4]).Text);
                d.Click(c[5]);
                // Remember starts ticked, so this click unticks it.
                Assert.False(((CheckBox)c[5]).isChecked);
                d.Click(c[6]);
                d.Settle(d.Game.MainMenuState);
                Assert.Equal("neo", ((Label)Main(d)[5]).Text);
                Assert.Equal("Menu", ((Label)Main(d)[6]).Text);
                // Connecting makes the second top-bar button fade in.
                Assert.True(d.Until(() => Main(d)[1].Opacity == 1));
                Assert.Equal("?", Settings.Username); // Remember was unticked

                // Nothing remembered: the box opens empty and clicking outside leaves "Connect".
                c = OpenConnect(d);
                Assert.Equal("", ((TextBox)c[2]).Text);
                // This point lies outside the panel, so the press there closes it without
                // connecting.
                d.Click(900, 500);
                d.Settle(d.Game.MainMenuState);
                Assert.Equal("Connect", ((Label)Main(d)[5]).Text);
                // With no name the second top-bar button fades out again.
                Assert.True(d.Until(() => Main(d)[1].Opacity == 0));
            }
        }

        [Fact]
        public void TextBoxPlacesCursorTypesShiftDeletesRepeatsSelectsAndStopsAt20()
        {
            using (var d = new Driver())
            {
                TextBox box = (TextBox)OpenConnect(d)[2];
                d.Click(box); d.Type("abc");
                // One pixel inside the left edge puts the cursor before the first character.
                d.Click(box.TempSpace.X + 1, box.TempSpace.Center.Y); // cursor before "a"
                d.Hold(Keys.LeftShift); d.Tap(Keys.K); d.Release(Keys.LeftShift);
                Assert.Equal("Kabc", box.Text);
                d.Tap(Keys.Back);
                Assert.Equal("abc", box.Text);

                d.Hold(Keys.I);
                // Each frame is 1/60 s, so 29 frames are about 0.48 s, still short of the repeat
                // delay.
                d.Frames(29); // held under 0.5 s: one letter
                Assert.Equal("iabc", box.Text);
                // Eleven more frames take the hold to 40 frames, about 0.67 s, past 0.5 s.
                d.Frames(11); // past 0.5 s: one every frame
                Assert.True(box.Text.Length > 6, box.Text);
                d.Frames(30);
                // After 70 frames the text stops at the 20-character limit.
                Assert.Equal(20, box.Text.Length);
                d.Release(Keys.I);

                // Drag from the first gap to the last, then a letter replaces the selection.
                d.MouseTo(box.TempSpace.X + 1, box.TempSpace.Center.Y); d.Frames(1);
                d.Press(); d.Frames(1);
                d.MouseTo(box.TempSpace.Right - 2, box.TempSpace.Center.Y); d.Frames(1);
                d.Lift();
                // The drag selected all 20 letters, so one letter replaces them.
                d.Type("x");
                Assert.Equal("x", box.Text);
                // Shift with OemPeriod types ":" and OemPeriod alone types ".".
                d.Hold(Keys.LeftShift); d.Tap(Keys.OemPeriod); d.Release(Keys.LeftShift);
                d.Tap(Keys.OemPeriod);
                Assert.Equal("x:.", box.Text);
            }
        }

        [Fact]
        public void DropdownTurnsTakesTheTopEntryOrCancelsAndSetsTheThirdButton()
        {
            using (var d = new Driver())
            {
                Control[] c = OpenConnect(d);
                d.Click(c[2]); d.Type("neo"); d.Click(c[6]);
                d.Settle(d.Game.MainMenuState);
                Control[] m = Main(d);

                ListBox list = OpenDropdown(d);
                Assert.Equal(3, list.SelectedIndex); // -1 wraps to "Audio"
                // One wheel notch down moves from index 3 to 0, wrapping past the end of the four
                // entries.
                d.Wheel(-120); d.Frames(1);
                Assert.Equal(0, list.SelectedIndex);
                d.Tap(Keys.Down); d.Tap(Keys.Up);
                Assert.Equal(0, list.SelectedIndex);
                d.Tap(Keys.Enter); // "Join Game"
                d.Settle(d.Game.MainMenuState);
                Assert.Equal("Join Game", ((Label)m[6]).Text);
                Assert.Equal("Options", ((Label)m[7]).Text);
                // Join Game fills the third button slot and shows "Options" in the fourth.
                Assert.True(d.Until(() => m[2].Opacity == 1 && m[7].Opacity == 1));

                OpenDropdown(d);
                d.Click(900, 500); // outside: cancelled
                d.Settle(d.Game.MainMenuState);
                // A cancelled dropdown leaves -1 and the top-bar label goes back to "Menu".
                Assert.Equal(-1, d.Game.DropdownMenuState.LastSelectedIndex);
                Assert.Equal("Menu", ((Label)m[6]).Text);

                list = OpenDropdown(d);
                d.Tap(Keys.Down); d.Tap(Keys.Down); // "Audio" -> "Join Game" -> "Host Game"
                // Clicking the list takes the highlighted entry.
                d.Click(list);
                d.Settle(d.Game.MainMenuState);
                Assert.Equal("Host Game", ((Label)m[6]).Text);
                Assert.True(d.Until(() => m[2].Opacity == 1));

                OpenDropdown(d);
                d.Tap(Keys.Up); d.Tap(Keys.Enter); // "Visual"
                d.Settle(d.Game.MainMenuState);
                // Visual is index 2, and choosing it hides both extra buttons.
                Assert.Equal(2, d.Game.DropdownMenuState.LastSelectedIndex);
                Assert.True(d.Until(() => m[2].Opacity == 0 && m[7].Opacity == 0));

                // An empty list turns and draws.
                d.Game.DropdownMenuState.SetValues(new Vector2(0.4f, 0.1f), new Vector2(0.2f, 0.15f), new string[0], 0.6f, 0);
                // Pushed by hand, because SetValues only prepares the state; the Down tap must
                // then pass without throwing on an empty list.
                d.Manager.PushState(d.Game.DropdownMenuState.Value);
                d.Settle(d.Game.DropdownMenuState);
                d.Tap(Keys.Down);
            }
        }

        [Fact]
        public void EscapeAsksToExitNoGoesBackAndTheDialogDragsOnlyInsideTheWindow()
        {
            using (var d = new Driver())
            {
                d.Settle(d.Game.MainMenuState);
                // Escape on the main menu opens the exit dialog.
                d.Tap(Keys.Escape);
                d.Settle(d.Game.DialogMenuState);
                Control[] c = Driver.Controls(d.Game.DialogMenuState.Value);
                Assert.Equal("Exit to Windows?", ((Label)c[2]).Text);

                Rectangle box = c[0].TempSpace;
                int offset = c[4].TempSpace.X - box.X;
                // The press starts just inside the dialog's lower-left corner, where the drag
                // begins.
                d.MouseTo(box.X + 10, box.Bottom - 10); d.Frames(1);
                d.Press();
                // Dragging 1000 pixels past the corner must leave the dialog clamped to the
                // window, within 2 pixels of the right and bottom edges.
                d.MouseTo(box.X + 1000, box.Bottom + 1000); d.Frames(2);
                Assert.InRange(c[0].TempSpace.Right, Settings.WindowWidth - 2, Settings.WindowWidth);
                Assert.InRange(c[0].TempSpace.Bottom, Settings.WindowHeight - 2, Settings.WindowHeight);
                // The No button moves with the dialog, keeping its offset within a pixel.
                Assert.InRange(c[4].TempSpace.X - c[0].TempSpace.X, offset - 1, offset + 1); // moved along
                d.Lift();

                d.Click(c[4]); // "No"
                d.Settle(d.Game.MainMenuState);
                Assert.Equal(DialogOptions.No, d.Game.DialogMenuState.LastSelectedOption);
                // Answering No hides the dialog.
                Assert.False(d.Game.DialogMenuState.Value.Visible);

                // A long message wraps at its spaces, a word longer than a line is cut, and the
                // message's own newline ends a line.
                string message = "A warning\n" + new string('x', 150) + " " + string.Join(" ", Enumerable.Repeat("connection", 12));
                d.Game.DialogMenuState.SetValues(new Vector2(0.25f, 0.25f), message, "Warning!", DialogMenuTypes.OK);
                // SetValues wraps at once, so the label is read without running a frame.
                string wrapped = ((Label)Driver.Controls(d.Game.DialogMenuState.Value)[2]).Text;
                Assert.StartsWith("A warning\n", wrapped);
                // Equal once newlines are removed, so wrapping only inserts line breaks and drops
                // no character.
                Assert.Equal(message.Replace("\n", ""), wrapped.Replace("\n", ""));
                // Each line, drawn at half scale, must fit within 0.26 of the window width.
                foreach (string line in wrapped.Split('\n'))
                    Assert.True(Control.Font.MeasureString(line).X * 0.5f <= 0.26f * Settings.WindowWidth, line);
            }
        }

        [Fact]
        public void PoppedStateStopsAndARepushedStateFadesInAgain()
        {
            using (var d = new Driver())
            {
                Control[] c = OpenConnect(d);
                GameState connect = d.Game.ConnectMenuState.Value;
                Assert.True(connect.DrawOrder > d.Game.MainMenuState.Value.DrawOrder);
                // Pushing the panel disables the main menu's controls below it.
                Assert.False(Main(d)[0].ControlEnabled); // the state below heard the push

                d.MouseTo(900, 500); d.Frames(1);
                d.Press(); // click away: fades out, then pops
                // The press starts the fade-out while the panel is still the top state; it is
                // popped only after the fade.
                Assert.True(Closing(connect) && d.Manager.State == connect);
                d.Lift();
                d.Settle(d.Game.MainMenuState);
                // A popped state is hidden, disabled and removed from the game's components.
                Assert.False(connect.Visible || connect.Enabled || d.Game.Components.Contains(connect));
                Assert.True(Main(d)[0].ControlEnabled);
                bool ticked = ((CheckBox)c[5]).isChecked;
                d.Click(c[5]);
                // Clicks on the popped panel's checkbox change nothing.
                Assert.Equal(ticked, ((CheckBox)c[5]).isChecked);

                d.Click(Main(d)[0]);
                // A re-pushed state starts again from fade 0 and not closing.
                Assert.True(d.Manager.State == connect && Driver.Fade(connect) == 0 && !Closing(connect));
                d.Settle(d.Game.ConnectMenuState);
            }
        }

        [Fact]
        public void ClickNeedsPressAndReleaseOnTheControlAndAPressOutsideClicksAway()
        {
            using (var d = new Driver())
            {
                Control[] c = OpenConnect(d);
                CheckBox box = (CheckBox)c[5];
                d.MouseTo(box); d.Frames(1);
                d.Press();
                Assert.True(box.IsMouseDown && !c[0].ClickedAway);
                // Releasing over another control must neither toggle the box nor press Connect.
                d.MouseTo(c[6]); d.Lift(); // released over the Connect button
                d.Frames(2);
                // Still ticked, so the press alone did not toggle the box.
                Assert.True(box.isChecked);
                Assert.False(Closing(d.Game.ConnectMenuState.Value));

                d.MouseTo(900, 500); d.Frames(1);
                d.Press();
                // A press outside marks both the panel and its controls as clicked away.
                Assert.True(c[0].ClickedAway && box.ClickedAway);
                d.MouseTo(box); d.Lift(); // released over the box
                // Releasing over the box clears the panel's mark, but the box stays ticked since
                // the press began outside it.
                Assert.False(c[0].ClickedAway);
                Assert.True(box.isChecked);
                d.Settle(d.Game.MainMenuState);
            }
        }
    }
}
