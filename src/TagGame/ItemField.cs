/*
 * Field items that own Bishamon effect components. The base class keeps a start position and a
 * radius, and disposes, draws, enables or disables the effects in its effecter list. Sonar creates
 * three effects, adds them both to that list and to the game's components, and on each Update
 * scales the second effect toward 1.1 times its radius.
 */
using System.Collections.Generic;
using Fenvarex;
using Microsoft.Xna.Framework;
namespace TagGame
{
    internal class ItemField
    {
        protected float radius;
        protected Vector3 firstPos;
        /// <summary>
        /// This list is null until a subclass such as Sonar creates it; Dispose, Draw and
        /// PausingModel all iterate it.
        /// </summary>
        protected List<BishamonComponent> effecter;
        
        public float Radius
        {
            get
            {
                return radius;
            }
        }
        public Vector3 FirstPos
        {
            get
            {
                return firstPos;
            }
        }
        public ItemField(Game game, BMManager bManager, Vector3 firstPos)
        {
            this.firstPos = firstPos;
        }

        /// <summary>
        /// ゲームから呼ばれる初期化
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// ステージリセット
        /// </summary>
        public void Dispose()
        {
            // Each component is disposed and its slot nulled before the list is cleared, which
            // leaves an empty list that Draw can still iterate.
            for (int i = 0; i < effecter.Count; i++)
            {
                effecter[i].Dispose();
                effecter[i] = null;
            }
            effecter.Clear();
        }

        /// <summary>
        /// アイテムの処理が走る
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {

        }

        /// <summary>
        /// モデルなどが描画される
        /// </summary>
        public void Draw()
        {
            foreach (var bish in effecter)
            {
                bish.UserDraw();
            }
        }

        /// <summary>
        /// Passing false disables every effect component, and passing true enables them again.
        /// </summary>
        public void PausingModel(bool run)
        {
            for (int i = 0; i < effecter.Count; i++)
            {
                effecter[i].Enabled = run;
            }
        }
    }

    /// <summary>
    /// ソナー
    /// </summary>
    internal class Sonar : ItemField
    {
        private float nowRadius;
        /// <summary>
        /// With radius 800, the ball effect grows toward 800 * 1.1 = 880.
        /// </summary>
        private float resize = 1.1f;
        /// <summary>
        /// ソナーのコンストラクタ
        /// </summary>
        /// <param name="game"></param>
        /// <param name="bManager"></param>
        /// <param name="firstPos"></param>
        public Sonar(Game game, BMManager bManager, Vector3 firstPos)
            : base(game, bManager, firstPos)
        {
            radius = 800;
            nowRadius = 0;

            effecter = new List<BishamonComponent>();
            var makeComp = new BishamonComponent(bManager, game);
            // Effect 0 sits radius/7, about 114, below firstPos and is scaled by radius/5, which
            // is 160.
            makeComp.Initialize("mahou_1",
                            firstPos + new Vector3(0, -radius / 7, 0), Matrix.Identity,
                            new Vector3(radius / 5));
            makeComp.Run = true;
            var ballEffecter = new BishamonComponent(bManager, game);
            ballEffecter.Initialize("sonarball2",
                            firstPos + new Vector3(0, 1, 0), Matrix.Identity, Vector3.One);
            ballEffecter.Loop = true;
            ballEffecter.Run = true;

            var roofEffecter = new BishamonComponent(bManager, game);
            roofEffecter.Initialize("sonar4",
                            firstPos, Matrix.Identity, new Vector3(50));
            roofEffecter.Run = true;
            // The order of these Add calls fixes the indices, and Update scales effecter[1], the
            // looping ball.
            effecter.Add(makeComp);
            effecter.Add(ballEffecter);
            effecter.Add(roofEffecter);
            game.Components.Add(makeComp);
            game.Components.Add(ballEffecter);
            game.Components.Add(roofEffecter);
        }

        public override void Update(GameTime gameTime)
        {
            if (nowRadius < radius * resize)
            {
                // Each call closes 5% of the remaining gap to the target: 0, then 44, then 85.8,
                // approaching 880.
                nowRadius += (radius * resize - nowRadius) * 0.05f;
            }
            else
            {
                nowRadius = radius * resize;
            }
            effecter[1].Scale = new Vector3(nowRadius);
            base.Update(gameTime);
        }
    }
}
