using MFiles.VAF.Configuration;

using Newtonsoft.Json.Linq;
using MFiles.VAF.Extensions;
using MFilesAPI;
using MFiles.VAF;
using Newtonsoft.Json;
using MFiles.VAF.Common;
using MFiles.VAF.AppTasks;

namespace RensaZo.Configuration
{


    internal partial class DefaultsProcessor
    {
        private partial class DefaultsMFMetaSections
        {
        }
    }
}
