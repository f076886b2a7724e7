/*
 * Creates one effect for each Effect value before none, passing the value's name, then releases
 * every one and empties the list, so no effect is held afterwards.
 */
using System.Collections.Generic;
using Fenvarex;

namespace TagGame
{
    static class BishamonLoader
    {
        public enum Effect
        {
            iwa,
            mahou_1,
            sinnka,
            none
        }

        private static List<BMEffect> bEffects;

        public static void Restore(BMManager bManager)
        {
            bEffects = new List<BMEffect>();

            // none only marks the end of the loop and is never created, so new effect names go
            // before it.
            for (Effect i = Effect.iwa; i < Effect.none; i++)
            {
                BMEffect bEffect = bManager.CreateEffect(i.ToString());
                bEffects.Add(bEffect);
            }

            for (int i = 0; i < bEffects.Count; i++)
            {
                if (bEffects[i] != null)
                {
                    bManager.ReleaseEffect(bEffects[i]);
                    bEffects[i] = null;
                }
            }
            bEffects.Clear();
        }
    }
}
