/*
 * Describes a curved field chip as a quarter circle. Its centre sits on one corner of the chip's
 * square footprint, chosen by a rotation index, and its radius is one chip. A chip-sized bounding
 * box is kept alongside it for coarse tests.
 */
using Microsoft.Xna.Framework;

namespace TagGame
{
    class FieldCircle
    {
        Vector3 position;

        BoundingBox boundingBox;

        BlockType entryType;

        /// <summary>
        /// Circle centre, at the bottom height of the chip.
        /// </summary>
        public Vector3 Central;//中心

        public float Radius;//半径

        int design;
        //プロパティ
        public Vector3 Position
        {
            set { position = value; }
            get { return position; }
        }

        public BoundingBox BoundingBox
        {
            set { boundingBox = value; }
            get { return boundingBox; }
        }


        public BlockType EntryType
        {
            set { entryType = value; }
            get { return entryType; }
        }

        public int Design
        {
            set { design = value; }
            get { return design; }
        }

        //コンストラクタ
        public FieldCircle(Vector3 positionParam, BlockType entryTypeParam, int designParam,int angle)
        {
            // In C# a negative angle gives a negative remainder, so none of the four branches
            // matches and Central keeps its default zero vector.
            position = positionParam;
            entryType = entryTypeParam;
            design = designParam;
            
            //中心位置の設定
            if (angle % 4 == 0)
            {
                // Index 0 picks the -X, +Z corner: with position (0,0,0) and a ChipSize of 10 this
                // gives (-5, -ChipHeight, 5). Indices 1 to 3 step through the other corners.
                Central = new Vector3(position.X - GameRule.ChipSize / 2f, position.Y-GameRule.ChipHeight, position.Z + GameRule.ChipSize/2f);

            }
            if (angle % 4 == 1)
            {
                Central = new Vector3(position.X - GameRule.ChipSize / 2f, position.Y - GameRule.ChipHeight, position.Z - GameRule.ChipSize / 2f);

            }
            if (angle % 4 == 2)
            {
                Central = new Vector3(position.X + GameRule.ChipSize / 2f, position.Y - GameRule.ChipHeight, position.Z - GameRule.ChipSize / 2f);

            }
            if (angle % 4 == 3)
            {
                Central = new Vector3(position.X + GameRule.ChipSize / 2f, position.Y - GameRule.ChipHeight, position.Z + GameRule.ChipSize / 2f);

            }
            //半径の設定
            Radius = GameRule.ChipSize;
            //バウンディングボックスのセッティング
            boundingBox.Min = new Vector3(position.X - GameRule.ChipSize / 2f, position.Y - GameRule.ChipHeight, position.Z - GameRule.ChipSize / 2f);
            // Same extent as a grid-chip FieldBlock: ChipSize square and 2 × ChipHeight tall.
            boundingBox.Max = new Vector3(position.X + GameRule.ChipSize / 2f, position.Y + GameRule.ChipHeight, position.Z + GameRule.ChipSize / 2f);

        }
    }


}
