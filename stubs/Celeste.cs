// Stand-in for the host: the game's font and logger are not here. The font art is missing, so
// ActiveFont is a blank placeholder: every character takes one fixed cell and is drawn as a plain
// block, so the text's place shows on screen. Logger writes one line to standard output.
using System;
using Microsoft.Xna.Framework;

namespace Celeste
{
    public static class ActiveFont
    {
        private const int CellWidth = 10, CellHeight = 20;

        public static Vector2 Measure(string text) => new Vector2(text.Length * CellWidth, CellHeight);

        public static void Draw(string text, Vector2 position, Color color)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ')
                    continue;
                var cell = new Rectangle((int)position.X + i * CellWidth + 1, (int)position.Y + 2, CellWidth - 2, CellHeight - 4);
                Monocle.Draw.SpriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, cell, color);
            }
        }
    }
}

namespace Celeste.Mod
{
    public enum LogLevel { Warn }

    public static class Logger
    {
        public static void Log(LogLevel level, string tag, string message) => Console.WriteLine($"({level}) [{tag}] {message}");
    }
}
