/*
 * Gives XNA code a BasicEffect-shaped object whose properties just store values. Its technique
 * holds one pass whose Apply has an empty body.
 */
namespace Microsoft.Xna.Framework.Graphics
{
    public class BasicEffect
    {
        private GraphicsDevice graphicsDevice;
        public Technique CurrentTechnique = new Technique();

        public BasicEffect(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        public Texture2D Texture { get; set; }
        public bool VertexColorEnabled { get; set; }
        public Matrix Projection { get; set; }
        public Matrix View { get; set; }
        public Matrix World { get; set; }
        public bool TextureEnabled { get; set; }

        public class Pass
        {
            public void Apply()
            {
            }
        }

        public class Technique
        {
            /// <summary>
            /// Holding a single pass means a loop over Passes runs its body once per draw.
            /// </summary>
            public Pass[] Passes = new Pass[] { new Pass() };
        }
    }
}
