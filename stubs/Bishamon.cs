// STAND-IN for the BISHAMON particle-effect runtime (Matchlock; namespaces bm3, ml,
// Fenvarex.Xna.Importer), which is not available. It holds only the members that src/Fenvarex
// calls, so that the project builds and runs. It draws nothing. A RefBmsln holds its .bmb image as
// bytes, read from a file stream or from an .xnb naming RefBmslnReader below (body: Int32 length,
// then the image); the placeholder images under Content/BM/data/bmsln are empty. An image lists no
// textures, models or nested bmsln, and its effect has no length: it does nothing and is expired at
// once. No ContentTypeReader exists for BmModel, so content.Load of one throws (BMManager catches it).
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Fenvarex.Xna.Importer;
using ml;

namespace ml
{
    public class vector3d { public static readonly vector3d Unit = new vector3d(1, 1, 1, 0); public vector3d(float x, float y, float z, float w) { } }
    public class color_rgba { public static readonly color_rgba Black = new color_rgba(0, 0, 0, 1); public color_rgba(float r, float g, float b, float a) { } }
    public class matrix44
    {
        public static readonly matrix44 Unit = new matrix44(), InversedUnit = new matrix44();
        public void lookat_r(vector3d eye, vector3d at, vector3d up) { }
        public void perspectivefov_r(float fovyDeg, float aspect, float near, float far) { }
        public void orthographic(float left, float right, float bottom, float top, float near, float far) { }
        public void copy(matrix44 m) { }
        public void copy(ref Matrix m) { }
        public void inverse() { }
    }
}

namespace bm3
{
    public static class Environment { public static void CheckEnvironment() { } }
    public enum TextureCategory { BM_TEX_TEXTURE, BM_TEX_MODEL }
    public class HashInterface { }
    public class StandardHash : HashInterface { }
    public class RendererInfoPlatformDependency { public void SetDevice(GraphicsDevice device) { } }
    public class RendererInfo : RendererInfoPlatformDependency { }
    public class RenderStateInitializeInfo { public RenderStateInitializeInfo(GraphicsDevice device) { } }
    public class UpdateInfo { public void SetGenerateChildScale(float s) { } public void SetUpdateFrame(float f) { } }
    public class ResetInfo { }
    public class DrawInfo
    {
        public void SetRenderer(RendererInfo r) { }
        public void SetViewMatrix(matrix44 m) { }
        public void SetInverseViewMatrix(matrix44 m) { }
        public void SetProjectionMatrix(matrix44 m) { }
    }
    public class SequentialVertex
    {
        public void Initialize(GraphicsDevice device, int maxBytes, int bufferCount) { }
        public void Release() { }
        public void ResetCurrentPointer() { }
        public void BeginMakeVertex() { }
        public void EndMakeVertex() { }
    }
    public class Effect
    {
        public void Update(UpdateInfo i) { }
        public void MakeVertex(DrawInfo i) { }
        public void Draw(DrawInfo i) { }
        public void Reset(ResetInfo i) { }
        public void RequestRetire() { }
        public void SetMatrix(matrix44 m) { }
        public void SetMatrix(ref Matrix m) { }
        public void SetColorScale(color_rgba c) { }
        public void SetOffsetPosition(vector3d v) { }
        public bool IsExpired() { return true; }
    }
    public class SystemImpl
    {
        static readonly SystemImpl one = new SystemImpl();
        public static SystemImpl instance() { return one; }
        public void Initialize() { }
        public void Dispose() { }
        public void SetMaxGenerateScale(float s) { }
        /// <summary>
        /// The image is ignored in this stub: every effect made here is the same empty one whatever
        /// bytes are passed, unlike the runtime, which builds the effect from the image.
        /// </summary>
        public Effect CreateEffect(byte[] image) { return new Effect(); }
    }
    public class RenderStateManager
    {
        static readonly RenderStateManager one = new RenderStateManager();
        public static RenderStateManager instance() { return one; }
        public void Initialize(RenderStateInitializeInfo i) { }
        public void SetLightDirection(vector3d v) { }
        public void SetLightColor(color_rgba c) { }
        public void SetAmbientLightColor(color_rgba c) { }
    }
    public class VertexManager
    {
        static readonly VertexManager one = new VertexManager();
        public static VertexManager instance() { return one; }
        public void RegisterManager(SequentialVertex v) { }
    }
    public class ResourceManager
    {
        static readonly ResourceManager one = new ResourceManager();
        public static ResourceManager instance() { return one; }
        public void RegisterHash(HashInterface[] h) { }
        public void RegisterTexture(string name, Texture2D t) { }
        public void RegisterModel(string name, BmModel m) { }
        public void RegisterBmsln(string name, RefBmsln b) { }
        public void UnregisterTexture(string name) { }
        public void UnregisterModel(string name) { }
        public void UnregisterBmsln(string name) { }
    }
}

namespace bm3.fileformat
{
    // Queries on a .bmb image; the stand-in image lists no dependencies.
#pragma warning disable CS8981 // the runtime's own lower-case name
    public static class bmb
    {
        public static int TextureCount(byte[] image) { return 0; }
        public static int ModelTextureCount(byte[] image) { return 0; }
        public static int ModelCount(byte[] image) { return 0; }
        public static int BmslnCount(byte[] image) { return 0; }
        public static string TextureNameFromIndex(byte[] image, int i) { return null; }
        public static string ModelTextureNameFromIndex(byte[] image, int i) { return null; }
        public static string ModelNameFromIndex(byte[] image, int i) { return null; }
        public static string BmslnNameFromIndex(byte[] image, int i) { return null; }
    }
}

namespace bm3.model
{
    public class M3dgModelHandle { public void Initialize(byte[] data, GraphicsDevice device) { } }
}

namespace Fenvarex.Xna.Importer
{
    public class RefBmsln
    {
        private byte[] image;
        public RefBmsln(string path) { }
        public void Load(Stream stream) { MemoryStream copy = new MemoryStream(); stream.CopyTo(copy); image = copy.ToArray(); }
        public void Initialize(GraphicsDevice device) { }
        public byte[] Image() { return image; }
    }
    public class RefBmslnReader : ContentTypeReader<RefBmsln>
    {
        protected override RefBmsln Read(ContentReader input, RefBmsln existingInstance)
        {
            RefBmsln bmsln = new RefBmsln(input.AssetName);
            bmsln.Load(new MemoryStream(input.ReadBytes(input.ReadInt32())));
            return bmsln;
        }
    }
    public class BmModel : bm3.model.M3dgModelHandle
    {
        public BmModel(string path) { }
        public byte[] Data { get { return null; } }
        /// <summary>
        /// This stub reads nothing from the stream and keeps no data, so Data stays null.
        /// </summary>
        public void Load(Stream stream) { }
        public void Initialize(GraphicsDevice device) { }
    }
}
