/*
 * Sets up the bm3 runtime, loads effect binaries together with the textures, models and nested
 * binaries they name, caches them with reference counts, and keeps the camera and lighting state
 * used for drawing. Create, or the full constructor, must run first: it wires the device into the
 * renderer, sets the data path, and initializes the bm3 singletons, hash tables and vertex
 * manager. CreateEffect calls LoadBinary, which fills the name-keyed dictionaries and registers
 * each resource with the bm3 ResourceManager; ReleaseEffect undoes this through ReleaseBinary.
 * Each frame, Begin or Begin2D pushes matrices and lights, and DrawEffect then draws each effect
 * into the shared vertex manager.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using XnaContent = Microsoft.Xna.Framework.Content;

using bm3;
using ml;

using XnaMath = Microsoft.Xna.Framework.Matrix;

using Fenvarex.Xna.Importer;

namespace Fenvarex
{
    public class BMManager
    {
    #region constants

        // directory string
        private const string dir_bmsln     = @"/bmsln/";
        /// <summary>
        /// These folder names go between data_path and the resource name; e.g. data_path "Data"
        /// with a model gives "Data/model/" followed by the name.
        /// </summary>
        private const string dir_model     = @"/model/";
        private const string dir_texture   = @"/texture/";

    #endregion

    #region flags

        // Stream
        private bool                usingFileStream;
        /// <summary>
        /// Lets Initialize run only once, until Destroy clears the flag.
        /// </summary>
        private bool                hasInitialized;

    #endregion

    #region resources

        // hash
        private bm3.StandardHash[]  hashTable;

        // vertex
        private bm3.SequentialVertex    vertexManager = new bm3.SequentialVertex();
        /// <summary>
        /// Set by SetMaxGeneratingScale together with the value passed to bm3.SystemImpl.
        /// </summary>
        private float                   maxGeneratingScale;

        // device
        private Microsoft.Xna.Framework.Graphics.GraphicsDevice     device;
        private Microsoft.Xna.Framework.Content.ContentManager      content;

        // drawing utility
        private bm3.DrawInfo            drawInfo = new bm3.DrawInfo();
        /// <summary>
        /// Receives the device in Create and is attached to drawInfo, which DrawEffect passes to
        /// every effect.
        /// </summary>
        private bm3.RendererInfo        renderer = new bm3.RendererInfo();

    #endregion

    #region resource contatiner

        // instance container
        private Dictionary<string, BMBinary>    binaries = new Dictionary<string, BMBinary>();
        /// <summary>
        /// Each dictionary maps a resource name to its wrapper; ReleaseBinary reads the wrapper's
        /// retain count to decide when to drop the entry.
        /// </summary>
        private Dictionary<string, BMTexture>   textures = new Dictionary<string, BMTexture>();
        private Dictionary<string, BMModel>     models   = new Dictionary<string, BMModel>();

    #endregion

    #region data elements

        // data directory
        private string      data_path = string.Empty;

        // rendering infos
        private matrix44    view     = new matrix44();
        /// <summary>
        /// Kept in step with view by both SetView overloads and handed to drawInfo in Begin.
        /// </summary>
        private matrix44    viewInverse = new matrix44();
        private matrix44    proj_pers    = new matrix44();
        /// <summary>
        /// Rebuilt on each Begin2D call as an orthographic projection sized to the given width and
        /// height.
        /// </summary>
        private matrix44    proj_orth = new matrix44();

        // global light
        private vector3d    light_direction = vector3d.Unit;
        /// <summary>
        /// These two values and ambient_color are pushed to RenderStateManager by Begin and
        /// Begin2D.
        /// </summary>
        private color_rgba  light_color     = color_rgba.Black;

        // ambient color
        private color_rgba  ambient_color   = new color_rgba(0.2f, 0.2f, 0.2f, 1.0f);

    #endregion

    #region manager events

        //-------------------------------------------------
        // events
        //-------------------------------------------------

        public delegate void LogEventHandler(object sender, string message);

        // log event handlers
        LogEventHandler DebugLogHandler     = null;
        LogEventHandler WarningLogHandler   = null;
        LogEventHandler ErrorLogHandler     = null;

        //-------------------------------------------------
        // accessor
        //-------------------------------------------------

        public event LogEventHandler DebugLogEvent
        {
            // Each event adds to or removes from a private delegate field, which the matching log
            // method tests.
            add     { DebugLogHandler += value; }
            remove  { DebugLogHandler -= value; }
        }
        public event LogEventHandler WarningLogEvent
        {
            add     { WarningLogHandler += value; }
            remove  { WarningLogHandler -= value; }
        }
        public event LogEventHandler ErrorLogEvent
        {
            add     { ErrorLogHandler += value; }
            remove  { ErrorLogHandler -= value; }
        }

        //-------------------------------------------------
        // default event handler
        //-------------------------------------------------

        public virtual void DebugLog(object sender, string message)
        {
            // If there is any subscriber, the message goes only to the handlers; otherwise it is
            // written to the console.
            if(DebugLogHandler != null) { DebugLogHandler(sender, message); return; }
            Console.WriteLine(message);
        }

        public virtual void WarningLog(object sender, string message)
        {
            // The prefix is used only for console output; subscribed handlers receive the bare
            // message.
            string s = "WARNING : " + message;
            if(WarningLogHandler != null) { WarningLogHandler(sender, message); return; }
            Console.WriteLine(s);
        }
        public virtual void ErrorLog(object sender, string message)
        {
            string s = "ERROR : " + message;
            if(ErrorLogHandler != null) { ErrorLogHandler(sender, message); return; }
            Console.WriteLine(s);
        }

    #endregion

    #region constructors, initializer, termination

        //-------------------------------------------------
        // constructors, initializer, termination
        //-------------------------------------------------

        public BMManager()
        {
        }
        public BMManager(GraphicsDevice device, ContentManager content,    // device
                            string databasePath, uint maxVertexBufferSize,  // initial parameters
                            bool isUseFileStream)                           // true if use file stream, else use xnb
        {
            // Same as the default constructor followed by a call to Create.
            Create(device, content, databasePath,   maxVertexBufferSize, isUseFileStream);
        }

        //-------------------------------------------------
        // create / destroy
        //-------------------------------------------------

        public virtual void Create(GraphicsDevice device,   ContentManager content,     // device
                                    string databasePath,    uint maxVertexBufferSize,   // initial parameters
                                    bool isUseFileStream)
        {
            // set data source
            this.usingFileStream = isUseFileStream;

            // set device to renderer info
            ((bm3.RendererInfoPlatformDependency)renderer).SetDevice(device);

            // register render info
            drawInfo.SetRenderer(renderer);

            // set device
            this.device  = device;
            // The content manager is used by the loaders when file streams are off.
            this.content = content;

            // set data path
            SetDataPath(databasePath);

            // initialize
            Initialize(maxVertexBufferSize);
        }

        //-------------------------------------------------
        // initialize / shutdown
        //-------------------------------------------------

        // Initializing BM
        public virtual void Initialize(uint maxVertexBufferSize)
        {
            // Repeated calls are ignored until Destroy, so a later call with a different vertex
            // buffer size has no effect.
            if(hasInitialized) {return;}

            // chek environment
            bm3.Environment.CheckEnvironment();
            {
                // Create SystemImpl
                bm3.SystemImpl           system  = bm3.SystemImpl.instance();
                bm3.RenderStateManager   render  = bm3.RenderStateManager.instance();
                bm3.RenderStateInitializeInfo    rsii    = new RenderStateInitializeInfo(device); // RenderState
                bm3.ResourceManager      res     = bm3.ResourceManager.instance();

                // Initialize SystemImpl
                system.Initialize();

                // Initialize RenderStateManager
                render.Initialize(rsii);

                // Initialize Hash container
                hashTable = new StandardHash[]
                {   new bm3.StandardHash(), // for BmslnHandle
                    new bm3.StandardHash(), // for ModelHandle
                    new bm3.StandardHash()  // for TextureHandle
                };
                // The hashes are registered in array order: binary, model and texture handles.
                res.RegisterHash(new HashInterface[3]{hashTable[0], hashTable[1], hashTable[2]});

                // Initialize SequentialVertex
                vertexManager.Initialize(device, (int)maxVertexBufferSize,
                                        1); // 1 is default value

                // register vertex manager
                bm3.VertexManager.instance().RegisterManager(vertexManager);
            }


            // set default camera position, direction
            {
                // Default camera: the eye is 20 units up and 20 back along -z, looking at the
                // origin with y up; SetView also computes the inverse.
                vector3d eye  = new vector3d(0.0f,  20.0f, -20.0f, 0.0f);
                vector3d at   = new vector3d(0.0f,  0.0f,  0.0f, 0.0f);
                vector3d up   = new vector3d(0.0f,  1.0f,  0.0f, 0.0f);
                view.lookat_r(eye, at, up);
                SetView(view);

                // Default perspective uses aspect 1.33333333 (4:3), near 0.1 and far 1000; the
                // orthographic matrix spans 0..800 by 0..600 with depth -100..100 until Begin2D
                // rebuilds it.
                proj_pers.perspectivefov_r(40.0f,  1.33333333f, 0.1f, 1000.0f);
                proj_orth.orthographic(0.0f,    800.0f,     0.0f,   600.0f, -100.0f, 100.0f);
                SetProjection(proj_pers);
            }

            // initialize finished
            hasInitialized = true;
        }

        // Shutting down BM
        public virtual void Destroy()
        {
            // The containers are emptied and the drawer and vertex manager replaced by new ones, so
            // a later Create initializes this manager again.
            if(hasInitialized)
            {
                // Release Resoures
                binaries.Clear();
                textures.Clear();
                models.Clear();
                hashTable = null;

                // Dispose SmartDrawer
                drawInfo = new bm3.DrawInfo();
                vertexManager.Release();
                vertexManager = new bm3.SequentialVertex();

                // Dispose SystemImpl
                bm3.SystemImpl.instance().Dispose();

                hasInitialized = false;
            }
        }

    #endregion

    #region resource manager

        //-------------------------------------------------
        // resource manager
        //-------------------------------------------------

        //-----------------------------------
        // (binary) no-effect, for test
        //-----------------------------------

        // Load binary file
        public virtual BMBinary LoadBinary(string bin_name)
        {
            // A cached binary is only retained and returned; its textures, models and nested
            // binaries were loaded and registered on its first load.
            if(binaries.ContainsKey(bin_name))
            {
                binaries[bin_name].Retain();
                return binaries[bin_name];
            }

            // import data
            BMBinary    binary = LoadBmbFile(bin_name);
            // LoadBmbFile logs and returns null on failure, and in that case nothing has been
            // added to binaries.
            if(binary == null)
            {
                return null;
            }
            {
                // Each texture the binary names is loaded from the texture folder. LoadTexture
                // returns null both for a name already cached (after retaining it) and on failure,
                // and in either case registration is skipped.
                int t_count = bm3.fileformat.bmb.TextureCount(binary.Resource.Image());
                for(int i=0; i < t_count; ++i)
                {
                    string  s = bm3.fileformat.bmb.TextureNameFromIndex(binary.Resource.Image(), i);
                    BMTexture    t = LoadTexture(s, bm3.TextureCategory.BM_TEX_TEXTURE);
                    if(t != null)
                    {
                        bm3.ResourceManager.instance().RegisterTexture(s, t.Resource);
                    }
                }   
            }
            {
                // Model textures take the same path but are read from the model folder, and they
                // share the textures dictionary, so each name has one entry whichever category
                // loaded it.
                int t_count = bm3.fileformat.bmb.ModelTextureCount(binary.Resource.Image());
                for(int i=0; i < t_count; ++i)
                {
                    string  s = bm3.fileformat.bmb.ModelTextureNameFromIndex(binary.Resource.Image(), i);
                    BMTexture    t = LoadTexture(s, bm3.TextureCategory.BM_TEX_MODEL);
                    if(t != null)
                    {
                        bm3.ResourceManager.instance().RegisterTexture(s, t.Resource);
                    }
                }   
            }
            {
                // Models are cached in the models dictionary and registered with the
                // ResourceManager under their own names.
                int t_count = bm3.fileformat.bmb.ModelCount(binary.Resource.Image());
                for(int i=0; i < t_count; ++i)
                {
                    string  s = bm3.fileformat.bmb.ModelNameFromIndex(binary.Resource.Image(), i);
                    BMModel      t = LoadModel(s);
                    if(t != null)
                    {
                        bm3.ResourceManager.instance().RegisterModel(s, t.Resource);
                    }
                }   
            }
            {
                // Nested binaries recurse through LoadBinary, so one already loaded is retained
                // instead of reloaded, and each one's dependencies are loaded depth first.
                int t_count = bm3.fileformat.bmb.BmslnCount(binary.Resource.Image());
                for(int i=0; i < t_count; ++i)
                {
                    string  s = bm3.fileformat.bmb.BmslnNameFromIndex(binary.Resource.Image(), i);
                    BMBinary    t = LoadBinary(s);
                    if(t != null)
                    {
                        bm3.ResourceManager.instance().RegisterBmsln(s, t.Resource);
                    }
                }   
            }

            // The caller owns the reference returned here and gives it back through ReleaseBinary.
            return binary;
        }

        // Release binary
        public virtual void ReleaseBinary(string name)
        {
            // Names that are not cached are ignored.
            BMBinary    ret = binaries.ContainsKey(name) ? binaries[name] : null;

            if(ret == null)
            {
                return;
            }

            // Release old binary
            if(ret.RetainCount() > 1) {  ret.Release();  return;  }

            // Release texture
            {
                // Dependencies are released only for the last reference: a binary loaded twice has
                // its count lowered by the first ReleaseBinary, which then returns above.
                int t_count = bm3.fileformat.bmb.TextureCount(ret.Resource.Image());
                for(int i=0; i < t_count; ++i)
                {
                    string          s = bm3.fileformat.bmb.TextureNameFromIndex(ret.Resource.Image(), i);
                    BMTexture      t = textures.ContainsKey(s) ? textures[s] : null;
                    if(t != null)
                    {
                        // A texture with count 1 is held only by this binary, so it is
                        // unregistered and removed from the cache before its final Release;
                        // otherwise Release only lowers the count.
                        if(t.RetainCount() == 1)
                        {
                            bm3.ResourceManager.instance().UnregisterTexture(s);
                            textures.Remove(s);
                        }
                        t.Release();
                    }
                }
            }
            {
                // Model textures are released the same way; because they share the textures
                // dictionary, a name listed under both categories is decremented once per listing.
                int t_count = bm3.fileformat.bmb.ModelTextureCount(ret.Resource.Image());
                for(int i=0; i < t_count; ++i)
                {
                    string  s = bm3.fileformat.bmb.ModelTextureNameFromIndex(ret.Resource.Image(), i);
                    BMTexture    t = textures.ContainsKey(s) ? textures[s] : null;
                    if(t != null)
                    {
                        if(t.RetainCount() == 1)
                        {
                            bm3.ResourceManager.instance().UnregisterTexture(s);
                            textures.Remove(s);
                        }
                        t.Release();
                    }
                }
            }
            {
                // Models follow the same rule: on their last reference they are unregistered and
                // removed from the models dictionary.
                int t_count = bm3.fileformat.bmb.ModelCount(ret.Resource.Image());
                for(int i=0; i < t_count; ++i)
                {
                    string  s = bm3.fileformat.bmb.ModelNameFromIndex(ret.Resource.Image(), i);
                    BMModel    t = models.ContainsKey(s) ? models[s] : null;
                    if(t != null)
                    {
                        if(t.RetainCount() == 1)
                        {
                            bm3.ResourceManager.instance().UnregisterModel(s);
                            models.Remove(s);
                        }
                        t.Release();
                    }
                }
            }
            {
                int t_count = bm3.fileformat.bmb.BmslnCount(ret.Resource.Image());
                for(int i=0; i < t_count; ++i)
                {
                    string          s    = bm3.fileformat.bmb.BmslnNameFromIndex(ret.Resource.Image(), i);
                    BMBinary        bmb = binaries.ContainsKey(s) ? binaries[s] : null;
                    if(bmb != null)
                    {
                        // On its last reference the nested binary is unregistered here; the
                        // recursive ReleaseBinary then releases its own dependencies and removes
                        // it from binaries.
                        if(bmb.RetainCount() == 1)
                        {
                            bm3.ResourceManager.instance().UnregisterBmsln(s);
                        }
                        ReleaseBinary(s);
                    }
                }
            }

            // The binary's own reference is dropped and its entry removed only after all of its
            // dependencies have been released.
            ret.Release();
            binaries.Remove(name);
        }

        //-----------------------------------
        // (effect) for use game
        //-----------------------------------

        // ( context tweaking )
        public virtual BMEffect CreateEffect(string name)
        {
            // LoadBinary either loads the binary or retains a cached one, so each successful path
            // here adds one reference.
            BMBinary    binary = LoadBinary(name);
            if(binary == null)
            {
                return null;
            }

            // Create returns false when bm3 cannot build an effect from the binary's image.
            BMEffect    ret = new BMEffect();
            if(!ret.Create(binary, name))
            {
                // A failed Create gives the binary's retain back, as ReleaseEffect does.
                ret.Release();
                ReleaseBinary(name);
                return null;
            }

            // The effect keeps its name, which ReleaseEffect uses to find the binary to release.
            return ret;
        }

        // ( context tweaking )
        public virtual void ReleaseEffect(BMEffect effect)
        {
            // The name is read before the effect is released; ReleaseBinary then balances the
            // LoadBinary done in CreateEffect.
            string      name = effect.GetName();
            effect.Release();

            ReleaseBinary(name);
        }

    #endregion

        //-------------------------------------------------
        // draw effect
        //-------------------------------------------------

        public virtual void DrawEffect(BMEffect effect)
        {
            // Uses the shared vertex manager and the drawInfo matrices set by the last Begin or
            // Begin2D.
            effect.Draw(vertexManager, drawInfo);
        }

    #region mode control

        // begin roop
        public virtual void Begin()
        {
            // Pushes the current view, its inverse and the perspective projection, so SetView and
            // SetProjection take effect from the next Begin onward.
            drawInfo.SetViewMatrix(view);
            drawInfo.SetInverseViewMatrix(viewInverse);
            drawInfo.SetProjectionMatrix(proj_pers);

            // Lighting goes to the RenderStateManager singleton and is shared by all effects drawn
            // afterwards.
            RenderStateManager.instance().SetLightDirection(light_direction);
            RenderStateManager.instance().SetLightColor(light_color);
            RenderStateManager.instance().SetAmbientLightColor(ambient_color);

            // change current pointer.
            vertexManager.ResetCurrentPointer();
        }

        // begin roop
        public virtual void Begin2D(float width, float height)
        {
            // For a 1280 by 720 target this maps x to 0..1280 and y to 0..720 with depth
            // -100..100; with an identity view, effect positions are given directly in those
            // units.
            proj_orth.orthographic(0.0f,    width,     0.0f,   height, -100.0f, 100.0f);

            drawInfo.SetViewMatrix(matrix44.Unit);
            drawInfo.SetInverseViewMatrix(matrix44.InversedUnit);
            drawInfo.SetProjectionMatrix(proj_orth);

            RenderStateManager.instance().SetLightDirection(light_direction);
            RenderStateManager.instance().SetLightColor(light_color);
            RenderStateManager.instance().SetAmbientLightColor(ambient_color);

            // change current pointer.
            vertexManager.ResetCurrentPointer();
        }

        // end roop
        public virtual void End()
        {
        }

    #endregion

    #region property

        //-------------------------------------------------
        // property
        //-------------------------------------------------

        // view
        public virtual void SetView(matrix44 view)
        {
            // The inverse is recomputed on every call, so viewInverse always matches view.
            this.view.copy(view);
            viewInverse.copy(view);   viewInverse.inverse();
        }
        // view
        public virtual void SetView(ref XnaMath view)
        {
            this.view.copy(ref view);
            viewInverse.copy(ref view);   viewInverse.inverse();
        }

        // using file stream
        public bool IsUseFileStream
        {
            get { return usingFileStream; }
        }

        // projection
        public void SetProjection(matrix44 projection)
        {
            // Only the perspective projection is replaced; Begin2D builds its own orthographic
            // one.
            this.proj_pers.copy(projection);
        }
        // projection
        public void SetProjection(ref XnaMath projection)
        {
            this.proj_pers.copy(ref projection);
        }

        // max generating scale
        public void SetMaxGeneratingScale(float scale)
        {
            // The value is passed to bm3.SystemImpl, and a copy is kept in maxGeneratingScale.
            bm3.SystemImpl.instance().SetMaxGenerateScale(scale);
            this.maxGeneratingScale = scale;
        }

    #endregion

        //-------------------------------------------------
        // data path
        //-------------------------------------------------

        public virtual void SetDataPath(string path)
        {
            // Only later loads use the new path; resources already cached are not reloaded.
            data_path = path;
        }

        //-------------------------------------------------
        // device lost handling
        //-------------------------------------------------

        public virtual void DeviceLost()
        {
            // Releases the vertex manager; ResetDevice releases it again and reinitializes it on
            // the new device.
            vertexManager.Release();
        }
        public virtual void ResetDevice(GraphicsDevice device, uint maxVertexBufferSize)
        {
            vertexManager.Release();
            // The vertex manager is registered again after reinitialization, as Initialize does on
            // first setup.
            vertexManager.Initialize(device, (int)maxVertexBufferSize, 2);

            // register vertex manager
            bm3.VertexManager.instance().RegisterManager(vertexManager);
        }

    #region importer for game

        //-------------------------------------------------
        // import for game
        //-------------------------------------------------

        // load bmb file
        protected virtual BMBinary LoadBmbFile(string name)
        {
            // load binary data
            string      dir_bmsln_       = data_path + dir_bmsln;
            // Example: data_path "Data" and name "fire" give "Data/bmsln/fire"; the file stream
            // opens the full form of that path plus ".bmb", while the content manager loads the
            // path without an extension.
            string      bmsln_path       = Path.Combine(dir_bmsln_, name);
            RefBmsln    bmb              = null;
            try
            {
                if(usingFileStream)
                {
                    bmsln_path = Path.GetFullPath(bmsln_path);
                    // The stream is closed when the using block ends, after Load and Initialize
                    // have finished with it.
                    using(Stream stream = new FileStream(bmsln_path + ".bmb",
                                                        FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        bmb = new RefBmsln(bmsln_path);
                        bmb.Load(stream);
                        bmb.Initialize(device);
                    }
                }
                else
                {
                    bmb = content.Load<RefBmsln>(bmsln_path);
                    bmb.Initialize(device);
                }
            }
            catch (Exception e)
            {
                // not found or fail to load bmb
                this.ErrorLog(this, e.Message);
                this.ErrorLog(this, e.StackTrace);
                // Any exception, such as one for a missing file, is logged with its stack trace
                // and turned into a null result.
                return null;
            }
            if(bmb == null) {  return null;  }

            BMBinary ret = new BMBinary(bmb);
            // Dictionary.Add throws on a duplicate key; LoadBinary checks the cache before this
            // method is reached.
            binaries.Add(name, ret);
            return ret;
        }

        // load texture
        protected virtual BMTexture LoadTexture(string name, bm3.TextureCategory type)
        {
            if(textures.ContainsKey(name))
            {
                textures[name].Retain();
                // For a cached name the count is raised but null is returned, so callers register
                // only textures loaded for the first time.
                return null;
            }

            // The category picks the folder: a model texture "wood" with data_path "Data" is read
            // from "Data/model/wood.png" by file stream, or from "Data/model/wood" through the
            // content manager.
            string          dir_tex = data_path
                                        // for model?
                                        + ((type == bm3.TextureCategory.BM_TEX_MODEL) ? dir_model : dir_texture)
                                        + name;           
            Texture2D       tex = null;
            try
            {
                if(usingFileStream)
                {
                    using(Stream stream = new FileStream(dir_tex + ".png",
                                                        FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // Texture2D.FromStream decodes the image into a texture on the manager's
                        // device.
                        tex = Texture2D.FromStream(device, stream);
                    }
                }
                else
                {
                    tex = content.Load<Texture2D>(dir_tex);
                }
            }
            catch (Exception e)
            {
                // not found or fail to load texture
                this.ErrorLog(this, e.Message);
                this.ErrorLog(this, e.StackTrace);
                return null;
            }
            if(tex == null) {return null;}

            BMTexture ret = new BMTexture(tex);
            textures.Add(name, ret);
            return ret;
        }

        // load model
        protected virtual BMModel LoadModel(string name)
        {
            if(models.ContainsKey(name))
            {
                models[name].Retain();
                // As in LoadTexture, a cached model is retained and null is returned.
                return null;
            }

            string      dir_model_   = data_path + dir_model;
            string      model_path   = dir_model_ + name;
            BmModel     model         = null;
            try
            {
                if(usingFileStream)
                {
                    // File streams read the ".m3r" file at the model path.
                    using(Stream stream = new FileStream(model_path + ".m3r",
                            FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        model = new BmModel(model_path);
                        model.Load(stream);
                        model.Initialize(device);
                    }
                }
                else
                {
                    // Models from the content pipeline are initialized from their Data through the
                    // M3dgModelHandle cast, whereas stream-loaded models call Initialize with the
                    // device.
                    model = content.Load<BmModel>(model_path);
                    ((bm3.model.M3dgModelHandle)model).Initialize(model.Data, device);
                }
            }
            catch (Exception e)
            {
                // not found or fail to load model
                this.ErrorLog(this, e.Message);
                this.ErrorLog(this, e.StackTrace);
                return null;
            }
            if(model == null) {return null;}

            // The wrapper is cached under the name without extension, which is the same key
            // ReleaseBinary looks up.
            BMModel ret = new BMModel(model);
            models.Add(name, ret);
            return ret;
        }

    #endregion
    }
}
