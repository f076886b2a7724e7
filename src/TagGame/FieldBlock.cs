/*
 * Holds one stage block: its centre, an axis-aligned collision box, its block type, a design
 * index, two flags and a bounding radius. One constructor takes an explicit half-size; the other
 * builds a standard grid chip from GameRule sizes.
 */
using Microsoft.Xna.Framework;

namespace TagGame
{
    class FieldBlock
    {
        Vector3 position;

        BoundingBox boundingBox;

        BlockType entryType;

        bool antiBird;

        bool canOnFloor;

        float maxLength;

        int design;

        //プロパティ
        public Vector3 Position
        {
            set { position = value; }
            get { return position; }
        }

        public float MaxLength
        {
            set { maxLength = value; }
            get { return maxLength; }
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

        public bool AntiBird
        {
            set { antiBird = value; }
            get { return antiBird; }
        }

        public bool CanOnFloor
        {
            set { canOnFloor = value; }
            get { return canOnFloor; }
        }

        //コンストラクタ
        public FieldBlock(Vector3 positionParam, BlockType entryTypeParam, Vector3 sizeParam, int designParam)
        {
            position = positionParam;
            entryType = entryTypeParam;
            //バウンディングボックスのセッティング
            boundingBox.Min = position - sizeParam;
            // sizeParam is a half-extent: a size of (1,2,1) gives a box 2 by 4 by 2 centred on
            // position.
            boundingBox.Max = position + sizeParam;
            design = designParam;
            // Distance from the centre to a box corner, which suits quick range checks.
            maxLength = (sizeParam).Length();
        }

        public FieldBlock(Vector3 positionParam, BlockType entryTypeParam, int designParam)
        {
            position = positionParam;
            entryType = entryTypeParam;
            design = designParam;

            // A chip box is ChipSize wide in X and Z but 2 × ChipHeight tall, centred on position.
            boundingBox.Min = new Vector3(position.X - GameRule.ChipSize/2f, position.Y - GameRule.ChipHeight, position.Z - GameRule.ChipSize/2f);
            boundingBox.Max = new Vector3(position.X + GameRule.ChipSize/2f, position.Y + GameRule.ChipHeight, position.Z + GameRule.ChipSize/2f);

            // Full XZ diagonal of a chip, not a half-extent: a ChipSize of 10 gives about 14.14.
            maxLength = (new Vector2(GameRule.ChipSize,GameRule.ChipSize)).Length();

        }

    }

}
