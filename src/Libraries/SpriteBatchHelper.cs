/*
 * Resets the graphics device's blend, depth-stencil and first sampler state to AlphaBlend, Default
 * and LinearWrap, so drawing after a SpriteBatch pass uses those settings again.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Libraries
{
    public class SpriteBatchHelper
    {
        /// <summary>
        /// SpriteBatchを使用して描画をした際に、元の描画にかなり影響を残すのでスプライトバッチを読んだ直後にRestoreしてください
        /// </summary>
        public static void Restore(GraphicsDevice graphicsDevice)
        {
            graphicsDevice.BlendState = BlendState.AlphaBlend;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }
    }
}
