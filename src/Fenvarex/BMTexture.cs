/*
 * Wraps a loaded Texture2D in the generic BMResource holder and passes it straight to the base
 * constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;


namespace Fenvarex
{
    public class BMTexture : BMResource<Texture2D>
    {
        public BMTexture(Texture2D res)
            : base(res)
        {

        }
    }


}
