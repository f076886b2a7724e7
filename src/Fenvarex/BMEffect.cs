/*
 * Wraps one bm3 effect built from a loaded binary, gives it a reference count, and forwards
 * per-frame update, vertex building, drawing and transform settings to it. BMRefObject holds the
 * count and BMEffect derives from it. Create must succeed before any other effect method is
 * called, because every one of them dereferences the effect that Create builds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using bm3;
using ml;

namespace Fenvarex
{
    //-------------------------------------------------
    // manager
    //-------------------------------------------------

    /// <summary>
    /// Reference counter object
    /// </summary>
    public class BMRefObject
    {
        // reference counter
        protected int refCounter;

        // constructor
        public BMRefObject()
        {
            // A new object starts at 1, so its creator already holds one reference and must
            // Release it once.
            refCounter = 1;
        }

        //-------------------------------------------------
        // reference editor
        //-------------------------------------------------

        // increment
        public virtual int  Retain()
        {
            // Returns the count after incrementing, e.g. a count of 1 becomes 2 and 2 is returned.
            return refCounter += 1;
        }
        // decrement
        public virtual void Release()
        {
            // Only decrements; nothing is freed here when the count reaches zero, so owners decide
            // on disposal by reading RetainCount.
            refCounter -= 1;
        }
        public virtual int  RetainCount()
        {
            return refCounter;
        }
    }

    //-------------------------------------------------
    // client data
    //-------------------------------------------------

    /// <summary>
    /// Effect instance
    /// </summary>
    public class BMEffect
        : BMRefObject
    {
        //-------------------------------------------------
        // method
        //-------------------------------------------------

        // constructor/destructor
        public BMEffect()
        {
            effect = null;
            generatingScale = 1.0f;
        }
        // Create Effect
        public bool Create(BMBinary binary, string name)
        {
            refResource = new BMIntrusivePointer<BMBinary>(binary);
            // The effect is built from the binary's resource image; if that fails, effect stays
            // null and Create returns false.
            effect      = SystemImpl.instance().CreateEffect(binary.Resource.Image());
            this.name = name;

            return (effect != null);
        }
        // update effect
        public void Update(float frame)
        {
            // A fresh UpdateInfo is built on every call, carrying the scale set by
            // SetGeneratingScale and the frame value passed in.
            UpdateInfo  info = new UpdateInfo();
            info.SetGenerateChildScale(generatingScale);
            info.SetUpdateFrame(frame);
            effect.Update(info);
        }
        // Draw
        public void Draw(bm3.SequentialVertex vertexManager, bm3.DrawInfo info)
        {
            // Vertices must be generated between BeginMakeVertex and EndMakeVertex, and before
            // effect.Draw, which uses them.
            vertexManager.BeginMakeVertex();
            effect.MakeVertex(info);
            vertexManager.EndMakeVertex();
            effect.Draw(info);
        }
        // Reset
        public void Reset()
        {
            effect.Reset(new ResetInfo());
        }
        // retire
        public void Retire()
        {
            effect.RequestRetire();
        }

    //-------------------------------------------------
    // transform
    //-------------------------------------------------
        public void SetMatrix(ref matrix44 matrix)
        {
            effect.SetMatrix(matrix);
        }

        public void SetMatrix(ref Microsoft.Xna.Framework.Matrix matrix)
        {
            effect.SetMatrix(ref matrix);
        }

        public void SetColorScale(ref color_rgba scale)
        {
            effect.SetColorScale(scale);
        }

        public void SetColorScale(float r, float g, float b, float a)
        {
            effect.SetColorScale(new color_rgba(r, g, b, a));
        }

        public void SetOffsetPosition(vector3d offset)
        {
            effect.SetOffsetPosition(offset);
        }

        public void SetOffsetPosition(float x, float y, float z)
        {
            // The fourth component of the offset is set to 0.
            effect.SetOffsetPosition(new vector3d(x, y, z, 0.0f));
        }

        public void SetGeneratingScale(float scale)
        {
            // Only stored here; the effect sees it at the next Update.
            generatingScale = scale;
        }

        public bool IsExpired()
        {
            return effect.IsExpired();
        }

        //-------------------------------------------------
        // field accesser
        //-------------------------------------------------
        public string   GetName() { return name; }

        //-------------------------------------------------
        // lost resource handling
        //-------------------------------------------------
        public void ReleaseResource()
        {
            // Disposes the pointer held since Create and clears it, so this must be called at most
            // once after a successful Create.
            refResource.Dispose();
            refResource = null;
        }
        public void RestoreResource(GraphicsDevice device)
        {
        }

        //-------------------------------------------------
        // data elements
        //-------------------------------------------------

        // resource pointer
        private BMIntrusivePointer<BMBinary>    refResource = null;

        // effect class
        private bm3.Effect      effect;

        // generating scale
        private float           generatingScale;

        // name
        private string          name;
    }
}
