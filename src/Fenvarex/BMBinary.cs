/*
 * Wraps a RefBmsln resource by handing it unchanged to the BMResource base constructor.
 */
using Fenvarex.Xna.Importer;

namespace Fenvarex
{
    /// <summary>
    /// Bmslnを扱うためのもの
    /// </summary>
    public class BMBinary : BMResource<RefBmsln>
    {
        public BMBinary(RefBmsln res):base(res)
        {
        }
    }
}
