/*
 * Runs a windowed demo of the UI controls and prints their value changes. The constructor fills
 * the list, hooks the text callback and puts all four controls on one canvas, then seeds the
 * last-seen values. Each update refreshes the shared mouse button state before the canvas updates
 * its items, then compares each polled value with its stored copy. Each draw clears to black and
 * draws the canvas inside one sprite batch. The tests subclass this game and use these same
 * controls.
 */
using System;
using System.Collections.Generic;
using Celeste.Mod.EvneLio.UI;
using Celeste.Mod.EvneLio.UIComponents;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.EvneLio.Example
{
    // Plays the host's part: one window, one Canvas holding one of each control, the per-frame
    // calls, and a line on standard output whenever a control's value changes.
    public class ExampleGame : Engine
    {
        public readonly Canvas Canvas = new Canvas();
        public readonly TextBox TextBox = new TextBox(new Rectangle(50, 50, 300, 40));
        public readonly ListBox ListBox = new ListBox(new Rectangle(50, 150, 200, 30));
        /// <summary>
        /// The tests expect the track's 200 px to span 0..10, so a drag to x = 600 reads (600 -
        /// 450) / 200 * 10 = 7.5.
        /// </summary>
        public readonly FloatSlider FloatSlider = new FloatSlider(new Rectangle(450, 60, 200, 20), new Vector2(10, 30), 0, 10, 5);
        public readonly PlaneSlider PlaneSlider = new PlaneSlider(new Rectangle(450, 200, 200, 200), new Vector2(16, 16), Vector2.Zero, new Vector2(10, 10), new Vector2(5, 5));

        /// <summary>
        /// Last printed values for the three controls that are polled; the text box reports through
        /// its callback instead.
        /// </summary>
        private int selectedIndex;
        private float floatValue;
        private Vector2 planeValue;

        public ExampleGame() : base(800, 600, "EvneLio UI example")
        {
            ListBox.Add("Red");
            ListBox.Add(new List<string> { "Green", "Blue" });
            TextBox.OnTextChanged += text => Console.WriteLine($"TextBox: \"{text}\"");
            Canvas.AddItem(TextBox);
            Canvas.AddItem(FloatSlider);
            Canvas.AddItem(PlaneSlider);
            Canvas.AddItem(ListBox);
            // Seeded from the controls so the first frame does not print the starting values as
            // changes.
            floatValue = FloatSlider.CurrentValue;
            planeValue = PlaneSlider.CurrentValue;
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Must run before Canvas.Update, or the controls would act on last frame's button
            // state.
            InGameUI.Update();
            Canvas.Update();

            if (ListBox.SelectedIndex != selectedIndex)
                Console.WriteLine($"ListBox: {selectedIndex = ListBox.SelectedIndex} {ListBox.Items[selectedIndex]}");
            if (FloatSlider.CurrentValue != floatValue)
                Console.WriteLine($"FloatSlider: {floatValue = FloatSlider.CurrentValue}");
            if (PlaneSlider.CurrentValue != planeValue)
                Console.WriteLine($"PlaneSlider: {planeValue = PlaneSlider.CurrentValue}");
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // Qualified with Monocle because inside this override a bare Draw names the method.
            // The batch is made in the engine's LoadContent, which MonoGame runs before the first
            // Draw.
            Monocle.Draw.SpriteBatch.Begin();
            Canvas.Draw(Monocle.Draw.SpriteBatch);
            Monocle.Draw.SpriteBatch.End();
            base.Draw(gameTime);
        }

        public static void Main()
        {
            new ExampleGame().Run();
        }
    }
}
