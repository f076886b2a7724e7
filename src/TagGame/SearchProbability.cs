/*
 * Pairs a chip ID, fixed when constructed, with an integer probability that starts at 0 and can be
 * changed.
 */
using Microsoft.Xna.Framework;

namespace TagGame
{
    class SearchProbability
    {
        private int probability;
        private int id;

        public int Probability
        {
            get { return probability; }
            set { probability = value; }
        }

        public int ID
        {
            get { return id; }
        }

        public SearchProbability(int idP)
        {
            this.id = idP;
            this.Probability = 0;
        }
    }
}
