/*
 * A graph node for search: it holds a position, an ID, and the IDs of nodes it links to, which
 * checkMoveToChip queries.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TagGame
{
    class SearchChip
    {
        private Vector3 position;
        private List<int> routePairs;
        private int id;
        
        public SearchChip(Vector3 positionParam,int idParam)
        {
            position = positionParam;
            id = idParam;
            routePairs = new List<int>();
        }

        public List<int> RoutePairs
        {
            get { return routePairs; }
            set { routePairs = value; }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Returns true when s.ID appears at least once in RoutePairs, so duplicate entries don't
        /// change the answer.
        /// </summary>
        public bool checkMoveToChip(SearchChip s)
        {
            if (this.RoutePairs.FindAll((n) => { return n == s.ID; }).Count > 0)
            {
                return true;
            }

            return false;
        }
    }
}
