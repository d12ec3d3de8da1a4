/*
 * Keeps every placed drawing or ruler keyed by its id and deletes them on request, refusing to
 * delete any object still marked InUse.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
    public class PaintCanvas3D : SingletonBehaviour<PaintCanvas3D>
    {
        public readonly Dictionary<string, IPaintObject3D> Objects 
            = new Dictionary<string, IPaintObject3D>();

        public void AddObject(IPaintObject3D obj)
        {
            // Dictionary.Add throws if an object with the same id is already registered.
            Objects.Add(obj.Id, obj);
        }

        public void DeleteObject(IPaintObject3D obj)
        {
            if(obj.InUse)
                return;

            Objects.Remove(obj.Id);

            obj.Delete();
        }

        public void DeleteObject(string id)
        {
            var drawing = Objects[id];
            DeleteObject(drawing);
        }

        public void Clear()
        {
            // Ids are collected first because removing entries while enumerating the dictionary
            // would invalidate the enumerator.
            var toRemove = new List<string>();

            foreach (var pair in Objects)
            {
                if(!pair.Value.InUse)
                    toRemove.Add(pair.Key);
            }

            foreach (var id in toRemove)
            {
                DeleteObject(id);
            }
        }
    }
}
