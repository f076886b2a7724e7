/*
 * Wraps a reference-type object in a BMRefObject subclass that exposes it read-only; BMModel fixes
 * the wrapped type to the importer's BmModel.
 */
namespace Fenvarex
{
    public class BMResource<TResource> : BMRefObject
        where TResource : class
    {
        private TResource resource;
        public TResource Resource
        {
            get { return resource; }
        }

        public BMResource(TResource resource)
        {
            this.resource = resource;
        }
    }

    public class BMModel : BMResource<Xna.Importer.BmModel>
    {
        public BMModel(Xna.Importer.BmModel res)
            : base(res)
        {
        }
    }
}
