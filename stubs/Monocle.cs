// Stand-in for the host: the game's Monocle engine is not here. Engine is the game loop the
// controls run inside (a MonoGame Game): it sets DeltaTime every frame and makes Draw.Pixel and
// Draw.SpriteBatch once its graphics device is ready. Only the members that the controls call.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Monocle
{
    public class Engine : Game
    {
        public static float DeltaTime { get; private set; }

        public Engine(int width, int height, string title)
        {
            new GraphicsDeviceManager(this) { PreferredBackBufferWidth = width, PreferredBackBufferHeight = height };
            Window.Title = title;
            IsMouseVisible = true;
        }

        protected override void LoadContent()
        {
            var pixel = new Texture2D(GraphicsDevice, 1, 1);
            pixel.SetData(new[] { Color.White });
            Monocle.Draw.Pixel = new MTexture { Texture = new VirtualTexture { Texture_Safe = pixel }, ClipRect = new Rectangle(0, 0, 1, 1) };
            Monocle.Draw.SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void Update(GameTime gameTime)
        {
            DeltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            base.Update(gameTime);
        }
    }

    public static class Draw
    {
        public static MTexture Pixel;
        public static SpriteBatch SpriteBatch; // what ActiveFont draws with
    }

    public class MTexture
    {
        public VirtualTexture Texture;
        public Rectangle ClipRect;
    }

    public class VirtualTexture
    {
        public Texture2D Texture_Safe;
    }
}
