/*
 * Declares an internal class with no members beyond an empty constructor.
 */
using MFiles.VAF;
using MFilesAPI;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace RensaZo.Configuration
{
    class HierarchyProcessor
    {
        public HierarchyProcessor()
        {
            
        }
    }       
}
