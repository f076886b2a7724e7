/*
 * Holds a translucent line-effect model whose position and rotation follow a State. UpdateModel
 * copies the state onto the model, and UpdataRenderData packs the model into the shared render
 * data under a per-object key. Initialize can be called again to reuse the object at a new
 * position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Models;

namespace TagGame
{
	class Locus
	{
		protected ModelGameComponent model;
		/// <summary>
		/// 移動　位置 現状態
		/// </summary>
		protected State state;
		/// <summary>
		/// 移動　位置 現状態
		/// </summary>
		public State State { get { return state; } set { state = value; } }

		public Locus(Game game, Vector3 firstPos)
		{
			model = new ModelGameComponent(game);
			model.Initialize(
				"Model\\Effect\\tendo_line_efectr",
				firstPos,
				Matrix.Identity,
				new Vector3(0.8f),
				1.0f);
			model.Alpha = 0.7f;
			game.Components.Add(model);
			// The model must be created before Initialize, which sets its Visible flag.
			Initialize(firstPos);
		}

		public void Initialize(Vector3 firstPos)
		{
			state.Initialize();
			state.Position = firstPos;
			state.Radius = 30.0f;
			model.Visible = true;
		}

		public void Dispose()
		{
			model.Dispose();
			// After this the object cannot be updated or rendered, because model is null.
			model = null;
		}

		public void Die()
		{
			state.live = false;
		}

		public void UpdateModel()
		{
			model.Position = state.Position;
			// state.Rotate is in degrees and is turned into a Y-axis rotation.
			model.Rotate = Matrix.CreateRotationY(MathHelper.ToRadians(state.Rotate));
		}

		/// <summary>
		/// 今のオブジェクトの描画データ型を構築し、
		/// 引数からもらった描画データ型に格納する
		/// </summary>
		/// <param name="count">あるオブジェクト毎に引かせる番号</param>
		/// <param name="renderData">格納場所</param>
		public void UpdataRenderData(int count, RenderData renderData)
		{
			ObjectData ld = new ObjectData();
			ld.ModelData = model.ModelData;
			ld.bones = model.BonesData;
			ld.World = model.World;
			ld.Alpha = model.Alpha;
			ld.MaxImageNumber = model.MaxImageNumber;
			ld.ImageNumber = model.ImageNumber;
			ld.Animation = false;
			ld.SonarFind = false;
			ld.ShadowEffectuse = true;
			// The key is built from count, for example count 3 gives "locus3", so each locus needs
			// its own count to get its own entry.
			renderData.SetObjectData("locus" + count.ToString(), ld);
		}
	}
}
