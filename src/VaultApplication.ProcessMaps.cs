/*
 * Exposes vault extension methods that client-side UI code calls by name, each taking its
 * arguments as one string in env.Input. The first three split that string on '|' into object type,
 * ID and version to build an ObjVer, then either expand placeholder text on that object version or
 * download one of its files as a data URI. The last one returns a JSON object mapping every object
 * type ID to its GUID. Each catches all exceptions, logs them, and returns an empty string or the
 * JSON built so far instead of failing the call.
 */
using System;
using MFilesAPI;
using MFiles.VAF;
using MFiles.VAF.Common;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFiles.VAF.Configuration.Logging;
using Aspose.Pdf;

using System.Runtime.Serialization.Json;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace RensaZo
{
	public partial class VaultApplication 
	: MFiles.VAF.Extensions.ConfigurableVaultApplicationBase<Configuration.RensaZoConfigurationV2>
	{
        
        [VaultExtensionMethod("RensaZo.UI.ExpandPlaceholderText", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string RensaZo_ExpandPlaceholderText(EventHandlerEnvironment env)
        {
            // Stays "" when parsing, loading or expansion throws, so the caller receives an empty
            // string.
            string text = "";

            try 
            {

                // Input is "Type|ID|Version|placeholder", e.g. "0|15|3|abc" gives type 0, ID 15,
                // version 3. Only the text up to the next '|' becomes the placeholder. A missing
                // or non-numeric field throws into the catch.
                string[] list = env.Input.Split('|');
                int Type = int.Parse(list[0]);
                int ID = int.Parse(list[1]);
                int Version = int.Parse(list[2]);
                string placeholder = list[3];

                ObjVer objVer = new ObjVerClass()
                {
                    Type = Type,
                    ID = ID,
                    Version = Version
                };

                ObjVerEx objVerEx = new ObjVerEx(env.Vault, objVer);


                text = objVerEx.ExpandPlaceholderText(placeholder, true, false);

            }
            catch(Exception ex)
            {
                this.Logger.Warn( ex, $"Error while expanding a placeholder" );
            }

            return text;
        }

        [VaultExtensionMethod("RensaZo.UI.GetProcessMapFile", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string GetProcessMapFile(EventHandlerEnvironment env )
        {
            string dataURI; 

            try
            {

                // Input is "Type|ID|Version|ColumnID|UserInterfaceID"; any fields after the fifth
                // are ignored.
                string[] list = env.Input.Split('|');
                int Type = int.Parse(list[0]);
                int ID = int.Parse(list[1]);
                int Version = int.Parse(list[2]);
                int ColumnID = int.Parse(list[3]);
                int UserInterfaceID = int.Parse(list[4]);

                ObjVer objVer = new ObjVerClass()
                {
                    Type = Type,
                    ID = ID,
                    Version = Version
                };

                dataURI = env.Vault.ObjectFileOperations.DownloadFileAsDataURI( objVer, ColumnID, UserInterfaceID);

            }
            catch( Exception ex)
            {
                Logger.Error(ex);
                // An empty string is the failure signal to the caller.
                dataURI = "";
            }

            return dataURI;
        }

        [VaultExtensionMethod("RensaZo.UI.GetProcessMapSVG", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string GetProcessMapSVG(EventHandlerEnvironment env )
        {
            string SVG; 

            try
            {

                string[] list = env.Input.Split('|');
                int Type = int.Parse(list[0]);
                int ID = int.Parse(list[1]);
                int Version = int.Parse(list[2]);
                int ColumnID = int.Parse(list[3]);
                int UserInterfaceID = int.Parse(list[4]);

                ObjVer objVer = new ObjVerClass()
                {
                    Type = Type,
                    ID = ID,
                    Version = Version
                };

                // Performs the same download as GetProcessMapFile with the same input format.
                SVG = env.Vault.ObjectFileOperations.DownloadFileAsDataURI( objVer, ColumnID, UserInterfaceID);
                
            }
            catch( Exception ex)
            {
                Logger.Error(ex);
                SVG = "";
            }

            return SVG;
        }
        
		[VaultExtensionMethod("RensaZo.UI.GetObjectTypeGUIDs", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string GetObjectTypeGUIDOfMultiple(EventHandlerEnvironment env )
        {
			// Assigned through dynamic so each key can be set by string index.
			dynamic dObj = new JObject();

			try 
			{
				//Get a list of object types
				ObjTypes objTypes = PermanentVault.ObjectTypeOperations.GetObjectTypes();

				//Parse the input as JSON
				dynamic inputArray = JsonConvert.DeserializeObject<dynamic>(env.Input);


				//for each object type, create a parameter in the Dynamic
				for (int i = 1, len = objTypes.Count; i <= len; i++) 
				{
					// ObjTypes is a 1-based COM collection, hence the loop runs from 1 to Count
					// inclusive.
					ObjType ot = objTypes[i];

					// The key is the type ID as text, e.g. type 0 adds "0": its GUID.
					dObj[ot.ID.ToString()] = ot.GUID;
				}
			}
			catch( Exception ex)
			{
				Logger.Error(ex);
			}

			// Serialized even after an exception, yielding "{}" or the entries added before the
			// failure.
			return JsonConvert.SerializeObject(dObj);
        }
        
    }
}
