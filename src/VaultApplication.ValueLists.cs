/*
 * Looks up the items of several value lists in one call from a client. The client sends a JSON
 * array of value list IDs. Each list is searched in the permanent vault, and its items become JSON
 * objects in an array keyed by the list ID. If anything fails, the error is logged and the lists
 * finished so far are still returned.
 */
using MFiles.VAF;
using MFiles.VAF.Configuration;
using MFiles.VAF.Extensions;
using MFilesAPI;
using Newtonsoft.Json;
using System;
using RensaZo.Configuration;
using MFCommon = MFiles.VAF.Common;

namespace RensaZo
{
    public partial class VaultApplication
        : ConfigurableVaultApplicationBase
        <RensaZoConfigurationV2 >
    {
        /// <summary>
        /// The caller needs no vault access rights to invoke this method.
        /// </summary>
        [MFCommon.VaultExtensionMethod( "RensaZo.UI.VLOP.ValueListItemsOfMultiple" , RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone )]
        public string ValueListItemsOfMultiple( MFCommon.EventHandlerEnvironment env )
        {
            var retobj = new Newtonsoft.Json.Linq.JObject();
            try
            {
                var vault = this.PermanentVault;
                // The input must be a JSON array of integer list IDs, such as [101,102], because
                // each element is cast to int.
                dynamic jarray = JsonConvert.DeserializeObject( env.Input );
                // With no conditions set, the search returns every item of each list.
                var conds = new SearchConditionsClass();
                for( int i = 0 ; i < jarray.Count ; i++ )
                {
                    var result = vault.ValueListItemOperations.SearchForValueListItemsEx( ( int ) jarray[ i ] , conds , false );
                    var valueArray = new Newtonsoft.Json.Linq.JArray();
                    // The item collection is 1-based, so j runs from 1 to Count inclusive.
                    for( int j = 1 ; j <= result.Count ; j++ )
                    {
                        var val = result[ j ];
                        dynamic value = new Newtonsoft.Json.Linq.JObject();
                        value.ID = val.ID;
                        value.ItemGUID = val.ItemGUID;
                        value.Name = val.Name;
                        value.Deleted = val.Deleted;
                        value.HasOwner = val.HasOwner;
                        value.HasParent = val.HasParent;
                        value.OwnerID = val.OwnerID;
                        value.ParentID = val.ParentID;
                        value.ValueListID = val.ValueListID;
                        if( val.Icon != null )
                        {
                            value.PngB64 = val.GetIconAsPNG( 48 , 48 );
                        }
                        valueArray.Add( value );
                    }
                    // The key is the ID as text, such as "101", so a repeated ID overwrites the
                    // earlier entry.
                    retobj[ ( "" + jarray[ i ] ) ] = valueArray;
                }
            }
            catch( Exception e )
            {
                // Invalid input gives "{}", and a mid-loop failure gives a partial object.
                Logger.Error( e );
            }

            return JsonConvert.SerializeObject( retobj );
        }
    }
}
