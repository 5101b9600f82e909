/*
 * Each test builds a fresh Session, drives it with a script, and makes its assertions only after
 * Play returns. Values written inside a script are therefore complete and visible when asserted.
 * ControlTests check each control's main behavior. RuleTests check edge rules: key repeat with
 * scrolling, edits that do nothing, cursor placement by click, closing the list, and slider
 * clamping.
 */
using System.Linq;
using Celeste.Mod.EvneLio.UI;
using Celeste.Mod.EvneLio.UIComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Celeste.Mod.EvneLio.Tests
{
    // Coordinates are the example's: TextBox (50, 50, 300, 40); ListBox button (50, 150, 200, 30)
    // with rows None, Red, Green, Blue below it; FloatSlider (450, 60, 200, 20) over 0..10;
    // PlaneSlider (450, 200, 200, 200) over 0..10 on both axes. (20, 580) is bare canvas.
    public class ControlTests
    {
        [Fact]
        public void ButtonState_IsPressedWhileHeld_MouseUpForOneFrame_ThenNone()
        {
            var session = new Session();
            session.Play(() =>
            {
                session.MoveTo(20, 580);
                session.Press();
                session.Release();
            });
            // Collapses repeated entries into runs, so None×n, Pressed×3, MouseUp, None×m becomes
            // the four expected values.
            var runs = session.States.Where((state, i) => i == 0 || session.States[i - 1] != state);
            Assert.Equal(new[] { ExtendedButtonState.None, ExtendedButtonState.Pressed, ExtendedButtonState.MouseUp, ExtendedButtonState.None }, runs);
            Assert.Single(session.States, ExtendedButtonState.MouseUp);
        }

        /// <summary>
        /// Counts calls to show the canvas forwards Update and Draw to its items.
        /// </summary>
        private class Probe : UIComponent
        {
            public int Updates, Draws;
            public override void Update() => Updates++;
            public override void Draw(SpriteBatch spriteBatch) => Draws++;
        }

        [Fact]
        public void Canvas_ShiftsItems_FillsItsBounds_AndPassesUpdateAndDrawOn()
        {
            var session = new Session();
            // Items are placed relative to this canvas: the probe at (10, 20) is expected at (610,
            // 470).
            var inner = new Canvas(new Rectangle(600, 450, 150, 100), Color.Red);
            var probe = new Probe { Position = new Vector2(10, 20) };
            var slider = new FloatSlider(new Rectangle(10, 60, 100, 10), new Vector2(4, 10), 0, 10, 0);
            inner.AddItem(probe);
            inner.AddItem(slider); // track drawn and dragged at (610, 510, 100, 10)
            session.Canvas.AddItem(inner);
            Color innerPixel = default, outerPixel = default, trackPixel = default;
            session.Play(() =>
            {
                // (700, 500) lies inside the inner bounds 600..750 × 450..550; (20, 580) lies
                // outside them.
                innerPixel = session.ReadPixel(700, 500);
                outerPixel = session.ReadPixel(20, 580);
                // The slider ends at 660 on the track 610..710, which is 50 / 100 of 0..10, so 5.
                session.MoveTo(620, 515);
                session.Press();
                session.MoveTo(660, 515);
                session.Release();
                trackPixel = session.ReadPixel(700, 515);
            });
            Assert.Equal(new Vector2(610, 470), probe.Position);
            Assert.Equal(Color.Red, innerPixel);
            Assert.Equal(Color.DarkBlue, outerPixel);
            Assert.Equal(5f, slider.CurrentValue);
            Assert.Equal(Color.SkyBlue, trackPixel);
            Assert.True(probe.Updates > 0 && probe.Draws > 0);
        }

        [Fact]
        public void TextBox_TakesTypedLetters_AndEditsWithBackLeftDelete()
        {
            var session = new Session();
            string changed = null;
            session.TextBox.OnTextChanged += text => changed = text;
            session.Play(() =>
            {
                session.Click(100, 70);
                // Trace: "hi you", then BackSpace gives "hi yo" with the cursor at 5. Left, Left
                // moves it to 3, and Delete removes the 'y', giving "hi o" with the cursor at 3.
                session.Type("h", "i", "space", "y", "o", "u", "BackSpace", "Left", "Left", "Delete");
            });
            Assert.True(session.TextBox.IsFocused);
            Assert.Equal("hi o", session.TextBox.Text);
            Assert.Equal("hi o", changed);
            Assert.Equal(3, session.TextBox.CursorPosition);
        }

        [Fact]
        public void ListBox_MarksHoveredAndPressedRows_AndReleaseChoosesRowAndCloses()
        {
            var session = new Session();
            HoverState hovered = default, pressed = default;
            session.Play(() =>
            {
                // With rows 30 px tall below the 150..180 button, row 2 (Green) spans 240..270 and
                // row 3 (Blue) spans 270..300.
                session.Click(100, 165);
                session.MoveTo(100, 285);
                hovered = session.ListBox.ItemState[3];
                session.MoveTo(100, 255);
                session.Press();
                pressed = session.ListBox.ItemState[2];
                session.Release();
                session.Click(100, 285); // the list is closed: no row 3 there now
            });
            Assert.Equal(HoverState.Hovering, hovered);
            Assert.Equal(HoverState.Selected, pressed);
            Assert.Equal(2, session.ListBox.SelectedIndex);
        }

        [Fact]
        public void FloatSlider_FollowsTheDrag_UntilRelease()
        {
            var session = new Session();
            Color knob = default;
            session.Play(() =>
            {
                // The value follows the drag to x = 600, which gives 7.5. The move to 620 after
                // release would give 8.5 if the slider were still dragging.
                session.MoveTo(500, 70);
                session.Press();
                session.MoveTo(600, 70);
                knob = session.ReadPixel(600, 57); // above the track, inside the knob
                session.Release();
                session.MoveTo(620, 70);
            });
            Assert.Equal(7.5f, session.FloatSlider.CurrentValue);
            Assert.Equal(Color.White, knob);
        }

        [Fact]
        public void PlaneSlider_FollowsTheDrag_WithYMirrored()
        {
            var session = new Session();
            session.Play(() =>
            {
                session.MoveTo(500, 250);
                session.Press();
                // X is (600 - 450) / 200 * 10 = 7.5. Y is 150 px down of 200, so 10 - 7.5 = 2.5.
                session.MoveTo(600, 350);
                session.Release();
            });
            Assert.Equal(new Vector2(7.5f, 2.5f), session.PlaneSlider.CurrentValue);
        }
    }

    public class RuleTests
    {
        [Fact]
        public void TextBox_HeldKeyRepeatsAfterHalfSecond_AndLongTextScrolls()
        {
            var session = new Session();
            session.Play(() =>
            {
                session.Click(100, 70);
                // 150 drawn frames is about 2.5 s at 60 fps.
                session.Key("a", heldFrames: 150);
            });
            var length = session.TextBox.Text.Length;
            Assert.True(length > 30, $"only {length} letters after 2.5 s held");
            // Letters are 10 px wide and the box is 300 px, so the offset keeps the cursor at 290.
            // For example, 40 letters give 400 - 290 = 110.
            Assert.Equal(length * 10 - 290, session.TextBox.ScrollOffset); // cursor 10 px from the right edge
        }

        [Fact]
        public void TextBox_BackAtStartAndDeleteAtEnd_DoNothing()
        {
            var session = new Session();
            int changes = 0;
            session.TextBox.OnTextChanged += _ => changes++;
            session.Play(() =>
            {
                session.Click(100, 70);
                // After "ab" the cursor is at 2, so Delete finds nothing. Left, Left moves it to
                // 0, so BackSpace finds nothing. Only the two letters fire the callback.
                session.Type("a", "b", "Delete", "Left", "Left", "BackSpace");
            });
            Assert.Equal("ab", session.TextBox.Text);
            Assert.Equal(0, session.TextBox.CursorPosition);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void TextBox_ReleaseInTextPlacesCursor_ReleaseOutsideUnfocuses()
        {
            var session = new Session();
            int cursor = -1;
            session.Play(() =>
            {
                session.Click(100, 70);
                session.Type("a", "b", "c", "d");
                // The prefixes measure 10, 20 and 30 px.
                session.Click(75, 70); // 25 px in: the first prefix at least that wide is "abc"
                cursor = session.TextBox.CursorPosition;
                // The release on bare canvas drops focus, so the "x" is not taken.
                session.Click(20, 580);
                session.Type("x");
            });
            Assert.Equal(3, cursor);
            Assert.False(session.TextBox.IsFocused);
            Assert.Equal("abcd", session.TextBox.Text);
        }

        [Fact]
        public void ListBox_ClosesOnPressOutside()
        {
            var session = new Session();
            session.Play(() =>
            {
                session.Click(100, 165);
                session.MoveTo(400, 500);
                // The press outside closes the list, so the later release over row 2's old place
                // leaves the index at 0 (None).
                session.Press();
                session.MoveTo(100, 255); // released over where row 2 was
                session.Release();
            });
            Assert.Equal(0, session.ListBox.SelectedIndex);
        }

        [Fact]
        public void Sliders_ClampOutsideTheirTrack_AndEqualBoundsWidenByTwo()
        {
            var session = new Session();
            var slider = new FloatSlider(new Rectangle(100, 450, 200, 20), new Vector2(10, 30), 3, 3, 3);
            session.Canvas.AddItem(slider);
            float right = 0;
            session.Play(() =>
            {
                session.MoveTo(150, 460);
                session.Press();
                // x = 790 is far past the track's right edge at 300, so the value clamps to the
                // top of the range.
                session.MoveTo(790, 460);
                right = slider.CurrentValue;
                session.Release();
                // The drag runs from inside the plane to (5, 5), above and left of it, so X clamps
                // to 0 and Y, mirrored, to 10.
                session.MoveTo(500, 300);
                session.Press();
                session.MoveTo(5, 5);
                session.Release();
            });
            Assert.Equal(5f, right);
            Assert.Equal(new Vector2(0, 10), session.PlaneSlider.CurrentValue); // top-left: Y reads max
        }
    }
}
