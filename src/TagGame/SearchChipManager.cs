/*
 * Keeps the list of search chips and links them into a graph. MakePairs adds links between chips
 * whose X/Z positions can be joined by a line that FieldCollision reports as clear. GetPairs then
 * returns the chips linked to a given chip, and GetProbabilityList creates one zeroed entry per
 * chip.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TagGame
{
    class SearchChipManager
    {
        private List<SearchChip> chips;

        public SearchChipManager()
        {
            chips = new List<SearchChip>();
        }

        public List<SearchChip> Chips
        {
            get { return chips; }
            set { chips = value; }
        }

        /// <summary>
        /// Returns a new list of the chips whose RoutePairs contain nowPosition.ID. Because
        /// MakePairs links in both directions, these are nowPosition's own neighbors.
        /// </summary>
        public List<SearchChip> GetPairs(SearchChip nowPosition)
        {
            var list = new List<SearchChip>();
            foreach (var chip in
                    chips.FindAll(
                        (SearchChip n) => {
                            return n.checkMoveToChip(nowPosition);
                        }
                    )
                )
            {
                list.Add(chip);
            }

            return list;
        }

        public void MakePairs()
        {
            foreach (var chip in this.chips)
            {
                // Both orders of every pair with different IDs are visited, so each clear link is
                // added twice to both chips' lists. A second call to MakePairs appends the links
                // again.
                foreach (var otherChip in this.chips.FindAll((SearchChip n) => { return chip.ID != n.ID; }))
                {
                    // Height is dropped: the line test uses X and Z only, with the walker hit
                    // type.
                    if (!FieldCollision.LineAndField(new Vector2(chip.Position.X, chip.Position.Z), new Vector2(otherChip.Position.X, otherChip.Position.Z),BlockHitType.walker))
                    {
                        chip.RoutePairs.Add(otherChip.ID);
                        otherChip.RoutePairs.Add(chip.ID);
                    }
                }
            }
        }

        /// <summary>
        /// One entry per chip, in chip order, each starting at probability 0.
        /// </summary>
        public List<SearchProbability> GetProbabilityList()
        {
            var list = new List<SearchProbability>();

            foreach (var chip in this.chips)
            {
                list.Add(new SearchProbability(chip.ID));
            }

            return list;
        }
    }
}
