using Microsoft.Xna.Framework;
using Libraries;

namespace TagGame
{
    enum BlockType
    {
        /// <summary>
        /// The numbers in these comments are the implicit enum values; inserting a member shifts
        /// every later value.
        /// </summary>
        Floor,          //0:通常リソース 通常
        Block,          //1:通常リソース 通れなく通り抜けられない
        Waterway,       //2:通常リソース 落ちる
        AboveWaterway,  //3:通常リソース 通れなく下に流水を作る
        NoEntry,        //4:通常リソース 通れない
        AntiBird,      //5:特別リソース 鳥はここを飛行できない
        Air,            //6:何もない
    }
    enum BlockHitType
    {
        walker,         //0:通常リソース 通常
        jumper,         //1
        waterHazard,    //2
        Bird,         //3:特別リソース 鳥
        Landing, //4:特別リソース 着地判定             
    }
}
