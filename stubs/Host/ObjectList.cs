// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

using System.Collections.Generic;

namespace DXP
{
    public class ObjectList : IEDM_ObjectList
    {
        private readonly IList<object> objects;

        public ObjectList(IList<object> objects)
        {
            this.objects = objects;
        }

        public int GetCount() { return objects.Count; }
        public object Get(int index) { return objects[index]; }
    }
}
