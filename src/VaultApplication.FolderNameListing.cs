/*
 * Returns, as a JSON string, the folder entries one level below a given position in a vault view,
 * for a call from the client. The view ID, current level and extra filters come from the input
 * JSON; the view path and filters become search conditions, and visibility conditions are added
 * for ordinary users. The vault then lists the distinct folder values of the next level. Each
 * value becomes an entry with a display Name and an ID that the client can send back to expand
 * further. Any exception is logged, and whatever entries were built so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MFiles.VAF;
using MFiles.VAF.Common;
using MFilesAPI;
using MFiles.VAF.Configuration;
using MFiles.VAF.Extensions;
using Configuration = RensaZo.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Util;
using static RensaZo.Util.MFSearchOps;

namespace RensaZo
{
	/// <summary>
	/// This class configures how the vault application behaves and
	/// provides points where the code can be bootstrapped.
	/// </summary>
	public partial class VaultApplication : ConfigurableVaultApplicationBase<Configuration.RensaZoConfigurationV2>
    {
        /// <summary>
        /// Registered as a vault extension method under this name, with no vault access level
        /// required of the caller; env.Input carries the request JSON.
        /// </summary>
        [VaultExtensionMethod("RensaZo.UI.VOP.FolderNameListing", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string VOPFolderNameListing(EventHandlerEnvironment env)
        {
            // The dynamic JObject lets properties be added by assignment. Entries starts as an
            // empty array, so the reply always has an Entries list, even when the view is not
            // found or an error occurs.
            dynamic responseJson = new JObject();
            responseJson.Entries = new JArray();

            try
            {
                // Queries run on the application's permanent vault rather than the caller's
                // session, so visibility for ordinary users is added to the search conditions
                // explicitly below.
                Vault vault = this.PermanentVault;

                // The login account and user account are read only to decide whether the
                // visibility conditions are needed.
                LoginAccount login = vault.UserOperations.GetLoginAccountOfUser(env.CurrentUserID);
                UserAccount ua = vault.UserOperations.GetUserAccount(env.CurrentUserID);

                // The input is read for View, Level and FilterProps, and is also passed whole to
                // the view-path helper. A missing or non-numeric View or Level throws at the cast
                // and ends in the catch with no entries.
                dynamic json = JsonConvert.DeserializeObject(env.Input);

                vault.ViewOperations.GetViewsAdmin(true, env.CurrentUserID);
                // Views are keyed by ID; an unknown View ID gives null and an empty Entries list.
                Dictionary<int, View> viewCollection = MFViewOps.IDDictionary(vault, env.CurrentUserID);
                View v = viewCollection.ContainsKey((int)json.View) ? viewCollection[(int)json.View] : null;
                if (v != null)
                {
                    MFilesAPI.SearchConditions searchConditions = new SearchConditions();

                    //Create SC from view path and levels
                    MFViewOps.ViewAndLevelToQuery(vault, env.CurrentUserID, searchConditions, viewCollection, v, json);
                    //Add additional search conditions
                    MFSearchOps.SCJSListToSearchCondition(vault, searchConditions, json.FilterProps);

                    // Users with full-control vault role or system administrator server role see
                    // every object, so only other users get visibility conditions.
                    if (!ua.VaultRoles.HasFlag(MFUserAccountVaultRole.MFUserAccountVaultRoleFullControl) && !login.ServerRoles.HasFlag(MFLoginServerRole.MFLoginServerRoleSystemAdministrator))
                        //Add user conditions
                        MFSearchOps.UserVisibilityToQuery(vault, searchConditions, env.CurrentUserID);

                    //Calculate FolderName listing, next level
                    int viewLevel = (int)json.Level;
                    // The entries listed are the values of the level after the current one in the
                    // view's Levels collection. If the current level is the last, the index is out
                    // of range, and the exception is caught and logged.
                    ExpressionEx nextLevel = v.Levels[viewLevel+1];
                    FolderNameListing levelContents = vault.ViewOperations.GetFolderNameListing(nextLevel, searchConditions, MFSearchFlags.MFSearchFlagNone, true);

                    //Map level for folder names
                    for (var i = 1; i <= levelContents.Count; i++)
                    {
                        
                        // The listing is indexed from 1 to Count inclusive, which matches the loop
                        // bounds.
                        TypedValue f = levelContents[i];
                        dynamic entry = new JObject();

                        //Map the folder support data
                        if (nextLevel.Expression.Type == MFExpressionType.MFExpressionTypeObjectIDSegment)
                        {
                            // For an object ID segment level, the value is a segment number, and
                            // the name is the ID range it covers; segment size 1000 and value 3
                            // give "3000-3999".
                            entry.Name = ((int)f.Value * nextLevel.Expression.DataObjectIDSegmentSegmentSize).ToString() + "-" + (((int)f.Value + 1) * nextLevel.Expression.DataObjectIDSegmentSegmentSize - 1).ToString();
                        }
                        else
                            entry.Name = f.DisplayValue;

                        //Supporting data for further expansion
                        switch (f.DataType)
                        {
                            // Lookup values get the GUID of their value list item or object type
                            // as ID. The paths that find one add the entry themselves and
                            // continue, skipping the common add below, while the other expression
                            // types continue without adding anything.
                            case MFDataType.MFDatatypeLookup:
                            case MFDataType.MFDatatypeMultiSelectLookup:
                                if (f.GetValueAsLookup() != null)
                                {
                                    switch (nextLevel.Expression.Type)
                                    {
                                        case MFExpressionType.MFExpressionTypePropertyValue:
                                            // For a property level, the value list is taken from
                                            // the property definition and the item is looked up by
                                            // the folder's lookup ID.
                                            PropertyDef p = vault.PropertyDefOperations.GetPropertyDef(nextLevel.Expression.DataPropertyValuePropertyDef);
                                            ValueListItem vl = vault.ValueListItemOperations.GetValueListItemByID(p.ValueList, f.GetLookupID());
                                            entry.ID = vl.ItemGUID;
                                            responseJson.Entries.Add(entry);
                                            continue;
                                        case MFExpressionType.MFExpressionTypeTypedValue:
                                            {
                                                // A typed-value level names its value list directly.
                                                ValueListItem pl = vault.ValueListItemOperations.GetValueListItemByID(nextLevel.Expression.DataTypedValueValueList, f.GetLookupID());
                                                entry.ID = pl.ItemGUID;
                                                responseJson.Entries.Add(entry);
                                                continue;
                                            }
                                        case MFExpressionType.MFExpressionTypeStatusValue:

                                            //Special case for object type
                                            if (nextLevel.Expression.DataStatusValueType == MFStatusType.MFStatusTypeObjectTypeID)
                                            {
                                                // For an object type status level, the lookup ID is
                                                // an object type ID, and that type's GUID becomes
                                                // the entry ID. Other status values are skipped.
                                                ObjType wt = vault.ObjectTypeOperations.GetObjectType(f.GetLookupID());
                                                entry.ID = wt.GUID;
                                                responseJson.Entries.Add(entry);
                                                continue;
                                            }
                                            continue;
                                        default:
                                            continue;
                                    }
                                }
                                // A lookup with no value is shown as the level's folder for empty
                                // values, with the marker ID "empty", and falls to the common add.
                                entry.Name = nextLevel.NULLFolderName;
                                entry.ID = "empty";
                                break;
                            // Data types without a case here produce no entry at all.
                            default:
                                continue;
                            case MFDataType.MFDatatypeBoolean:
                                // Each scalar case below uses the raw value as ID when it has the
                                // expected runtime type; otherwise, as for a missing value, the
                                // entry becomes the empty-value folder with ID "empty".
                                if (f.Value is Boolean)
                                {
                                    entry.ID = (bool)f.Value;
                                }
                                else
                                {
                                    entry.Name = nextLevel.NULLFolderName;
                                    entry.ID = "empty";
                                }
                                break;
                            case MFDataType.MFDatatypeInteger:
                                if (f.Value is Int32)
                                {
                                    entry.ID = (int)f.Value;
                                }
                                else
                                {
                                    entry.Name = nextLevel.NULLFolderName;
                                    entry.ID = "empty";
                                }
                                break;
                            case MFDataType.MFDatatypeFloating:
                                if (f.Value is Double)
                                {
                                    entry.ID = (double)f.Value;
                                }
                                else
                                {
                                    entry.Name = nextLevel.NULLFolderName;
                                    entry.ID = "empty";
                                }
                                break;
                            case MFDataType.MFDatatypeText:
                            case MFDataType.MFDatatypeMultiLineText:
                                if (f.Value is String)
                                    entry.ID = (String)f.Value;
                                else
                                {
                                    entry.Name = nextLevel.NULLFolderName;
                                    entry.ID = "empty";
                                }
                                break;
                            case MFDataType.MFDatatypeTime:
                                if (f.Value is DateTime)
                                {
                                    DateTime timeField = (DateTime)f.Value;
                                    // Time values get a zero-padded name, but the ID parts are
                                    // unpadded; 9:05:07 gives Name "09:05:07" and ID "9-5-7".
                                    entry.Name = timeField.ToString("HH:mm:ss");
                                    entry.ID = timeField.Hour + "-" + timeField.Minute + "-" + timeField.Second;
                                }
                                else
                                {
                                    entry.Name = nextLevel.NULLFolderName;
                                    entry.ID = "empty";
                                }
                                break;
                            case MFDataType.MFDatatypeDate:
                                if (f.Value is DateTime)
                                {
                                    DateTime dateField = (DateTime)f.Value;
                                    // Date IDs are year, month and day joined by dashes without
                                    // padding, so month 3 day 7 ends in "-3-7". The name stays the
                                    // display value set earlier.
                                    entry.ID = dateField.Year + "-" + dateField.Month + "-" + dateField.Day;
                                }
                                else
                                {
                                    entry.Name = nextLevel.NULLFolderName;
                                    entry.ID = "empty";
                                }
                                break;
                            case MFDataType.MFDatatypeTimestamp:
                                if (f.Value is DateTime)
                                {
                                    // The type is checked as DateTime, but the ID parts are read
                                    // from the timestamp form, including Fraction, giving seven
                                    // dash-separated numbers.
                                    Timestamp timestampField = f.GetValueAsTimestamp();
                                    entry.ID = timestampField.Year + "-" + timestampField.Month + "-" + timestampField.Day + "-" + timestampField.Hour + "-" + timestampField.Minute + "-" + timestampField.Second + "-" + timestampField.Fraction;
                                }
                                else
                                {
                                    entry.Name = nextLevel.NULLFolderName;
                                    entry.ID = "empty";
                                }
                                break;
                        }
                        // Every case that reaches a break, including the empty-value folders, is
                        // added here.
                        responseJson.Entries.Add(entry);
                    }

                }
            }
            catch (Exception e)
            {
                // Entries added before the failure stay in the reply.
                Logger.Error(e);
            }

            // The reply is always the serialized object with its Entries array.
            return JsonConvert.SerializeObject(responseJson);
        }
    }
}
