using System.Collections.Generic;
using MFilesAPI;

namespace RensaZo.Util
{
    class RelationsDataEentry
    {
        public ObjType type;
        public int count;
        public List<ObjectVersion> ovap = new List<ObjectVersion>();

        public RelationsDataEentry(ObjType type)
        {
            this.type = type;
        }

    }
}
