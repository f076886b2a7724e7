/*
 * Keeps a model's placement and its bone transforms for the renderer to read. Initialize records
 * the asset name and the placement. LoadContent then loads that asset and copies its absolute bone
 * transforms once into an array that nothing here fills again. Position, Rotate and the private
 * scale stay separate and are combined only when World is read, so moving the model never touches
 * the bone array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Models
{
    /// <summary>
    /// 静的モデルのコンポーネント。自分では描画せず、所有者が ModelData, BonesData, World を
    /// Renderer.ObjectData に写して RenderManarger が描く。モデルはコンポーネントが読み込まれる
    /// とき (Game.Components.Add からの LoadContent) に共有の Game.Content から読む。
    /// </summary>
    class ModelGameComponent : DrawableGameComponent
    {
        string asset;
        /// <summary>
        /// Only Initialize changes the scale. It starts at one so that a World read before
        /// Initialize neither shrinks nor flattens the model.
        /// </summary>
        Vector3 scale = Vector3.One;
        /// <summary>
        /// Null until LoadContent, so BonesData is null before the model is loaded.
        /// </summary>
        Matrix[] bones;

        #region Accessor
        public Vector3 Position { get; set; }
        public Matrix Rotate { get; set; }
        /// <summary>拡大 * 回転 * 平行移動。読むたびに今の値から作る。</summary>
        public Matrix World { get { return Matrix.CreateScale(scale) * Rotate * Matrix.CreateTranslation(Position); } }
        /// <summary>読み込んだモデル。読み込み前は null (ModelDraw は描かない)。</summary>
        public Model ModelData { get; private set; }
        /// <summary>ボーンの絶対変換 (mesh.ParentBone.Index で引く)。</summary>
        public virtual Matrix[] BonesData { get { return bones; } }
        public float Alpha { get; set; }
        /// <summary>テクスチャに並んだ画像の数 (昼と夜なら 2)。</summary>
        public float MaxImageNumber { get; private set; }
        /// <summary>使う画像の番号。</summary>
        public float ImageNumber { get; set; }
        #endregion

        public ModelGameComponent(Game game)
            : base(game)
        {
            // Starting at identity makes World a plain scale then translation when no rotation is
            // ever given.
            Rotate = Matrix.Identity;
            Alpha = 1.0f;
        }

        /// <summary>
        /// コンポーネントを追加する前に呼ぶ。何度呼んでも最後の呼び出しが有効。
        /// </summary>
        public void Initialize(string asset, Vector3 position, Matrix rotate, Vector3 scale, float maxImageNumber)
        {
            this.asset = asset;
            Position = position;
            Rotate = rotate;
            this.scale = scale;
            MaxImageNumber = maxImageNumber;
        }

        public void Initialize(string asset, Vector3 position, Vector3 scale, float maxImageNumber)
        {
            // The same as the five-argument form with no rotation.
            Initialize(asset, position, Matrix.Identity, scale, maxImageNumber);
        }

        protected override void LoadContent()
        {
            // Initialize must have run before this, because asset is the name that is loaded.
            ModelData = Game.Content.Load<Model>(asset);
            bones = new Matrix[ModelData.Bones.Count];
            // Gives one matrix per bone, each one that bone's transform combined with all its
            // parents'. The array therefore has to be exactly Bones.Count long.
            ModelData.CopyAbsoluteBoneTransformsTo(bones);
            base.LoadContent();
        }

        /// <summary>
        /// 何もしない: このモデルは所有者が Renderer に渡して描く (カメラもシェーダも Renderer 側にある)。
        /// </summary>
        public void UserDraw(GameTime gameTime)
        {
        }
    }
}
