/*
 * Maps a collision query type and a block type to whether that block takes part in the query.
 */
using Microsoft.Xna.Framework;

namespace TagGame
{
    class FieldBlockTypeJudge
    {
        /// <summary>
        /// Each hit type accepts a different set of blocks; the result is true when the block
        /// should be tested.
        /// </summary>
        static public bool TypeJudge(BlockType blockType,BlockHitType hitType)//取ってくるブロックの種類と取りに行く当たり判定の種類を受け取る
        {
            switch(hitType)//当たり判定
            {
                // Walkers collide with every block except AntiBird ones.
                case BlockHitType.walker://普通当たり判定
                    if(blockType!=BlockType.AntiBird)
                    {
                        return true;
                    }
                    return false;
                // Jumpers ignore both AboveWaterway and AntiBird blocks and collide with all
                // others.
                case BlockHitType.jumper://沼の一番上より上にしかセット出来ないタイプ
                    switch (blockType)//地面
                    {
                        case BlockType.AboveWaterway:
                        case BlockType.AntiBird:
                            return false;
                    }
                    return true;
                // The remaining cases each accept exactly one block type.
                case BlockHitType.waterHazard://沼
                    if(blockType==BlockType.Waterway)
                    {
                        return true;
                    }
                    return false;
                case BlockHitType.Landing:
                    if (blockType == BlockType.Air)
                    {
                        return true;
                    }
                    return false;
                case BlockHitType.Bird:
                    if (blockType == BlockType.AntiBird)
                    {
                        return true;
                    }
                    return false;
                // Any hit type not listed above matches every block.
                default:
                    return true;


            }

        }
    }
}
