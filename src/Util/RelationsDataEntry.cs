/*
 * Pairs an object type with a count and a list of object versions; the constructor sets only the
 * type.
 */
using System.Collections.Generic;
using MFilesAPI;

namespace RensaZo.Util
{
    class RelationsDataEntry
    {
        public ObjType type;
        public int count;
        public List<ObjectVersion> objectVersions = new List<ObjectVersion>();

        public RelationsDataEntry(ObjType type)
        {
            this.type = type;
        }

    }
}
