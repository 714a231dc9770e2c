/*
 * Translates between M-Files search conditions and three other forms: dynamic client objects,
 * web-search token strings, and lists of class and workflow IDs that sum up what a query can
 * match. The builder methods read condition lists, property filters and grouping-dimension tokens,
 * and append each result to the end of a SearchConditions collection the caller owns. The summary
 * method reads a finished query's object-type, class and workflow conditions, resolves include and
 * exclude sets against the vault, and writes JArrays onto a dynamic result. The web methods turn
 * each condition into an operator string and a value string, then into a token. All methods are
 * static and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using MFiles.VAF.Configuration.JsonAdaptor;

namespace RensaZo.Util
{
    class MFSearchOps
    {
        /// <summary>
        /// Writes three arrays onto result: cls holds the allowed class IDs, wf the allowed
        /// workflow IDs, and wfindi the workflows forced by classes of the allowed object types.
        /// For each of the three kinds, Equal conditions fill an include list and NotEqual
        /// conditions fill an exclude list. All other conditions in the query are ignored.
        /// </summary>
        public static void CaptureConditionData(Vault vault, SearchConditions query, dynamic result)
        {
            List<int> ot_list = new List<int>();
            List<int> ot_off_list = new List<int>();
            List<int> oc_list = new List<int>();
            List<int> oc_off_list = new List<int>();
            List<int> wf_list = new List<int>();
            List<int> wf_off_list = new List<int>();

            // SearchConditions is a COM collection indexed from 1 to Count.
            for (int i = 1; i <= query.Count; i++)
            {
                var con = query[i];
                
                switch (con.Expression.Type)
                {
                    
                    case MFExpressionType.MFExpressionTypeStatusValue:
                        // Only object-type status conditions are collected; deleted and other
                        // status conditions fall through.
                        if(con.Expression.DataStatusValueType == MFStatusType.MFStatusTypeObjectTypeID)
                        {
                            CaptureListData(vault, con, ot_list, ot_off_list);
                        }
                        break;
                    case MFExpressionType.MFExpressionTypePropertyValue:
                        // A property condition counts only when it targets the built-in Class or
                        // Workflow property; other property definitions are skipped.
                        switch (con.Expression.DataPropertyValuePropertyDef)
                        {
                            case (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefClass:
                                CaptureListData(vault, con, oc_list, oc_off_list);
                                break;
                            case (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefWorkflow:
                                CaptureListData(vault, con, wf_list, wf_off_list);
                                break;
                        }
                       
                        break;
                    case MFExpressionType.MFExpressionTypeTypedValue:
                        // Typed-value conditions over the built-in Classes or Workflows value
                        // lists feed the same lists as the property form.
                        switch (con.Expression.DataTypedValueValueList)
                        {
                            case (int)MFBuiltInValueList.MFBuiltInValueListClasses:
                                CaptureListData(vault, con, oc_list, oc_off_list);
                                break;
                            case (int)MFBuiltInValueList.MFBuiltInValueListWorkflows:
                                CaptureListData(vault, con, wf_list, wf_off_list);
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }

            List<int> inCls = new List<int>();
            List<int> inWf = new List<int>();
            List<int> inWfindi = new List<int>();

            // The same resolution rule holds for all three kinds. With both exclusions and
            // inclusions, keep the inclusions that are not excluded. With exclusions only, take
            // every vault item that is not excluded. With no exclusions, take the inclusions as
            // they are, which is empty if the query names none. Example: ot_list [0, 5] with
            // ot_off_list [5] expands only type 0.
            if (ot_off_list.Count > 0)
            {
                if (ot_list.Count > 0)
                {
                    for (int i = 0; i < ot_list.Count; i++)
                    {
                        if (ot_off_list.Contains(ot_list[i]) == false)
                            CaptureClassesData(vault, ot_list[i], inCls, inWfindi);
                    }
                }
                else
                {
                    // Without an include list, every object type in the vault is a candidate
                    // before exclusions apply.
                    foreach (ObjType type in vault.ObjectTypeOperations.GetObjectTypes())
                    {
                        if(ot_off_list.Contains(type.ID) == false)
                            CaptureClassesData(vault, type.ID, inCls, inWfindi);
                    }
                }
            }
            else
            {
                for (int i = 0; i < ot_list.Count; i++)
                {
                    CaptureClassesData(vault, ot_list[i], inCls, inWfindi);
                }
            }

            // Classes named directly go into the same inCls list already filled from object types,
            // so one class ID can appear twice.
            if (oc_off_list.Count > 0)
            {
                if (oc_list.Count > 0)
                {
                    for (int i = 0; i < oc_list.Count; i++)
                    {
                        if (oc_off_list.Contains(oc_list[i]) == false)
                            inCls.Add(oc_list[i]);
                    }
                }
                else
                {
                    foreach (ObjectClass oclass in vault.ClassOperations.GetAllObjectClasses())
                    {
                        if (oc_off_list.Contains(oclass.ID) == false)
                            inCls.Add(oclass.ID);
                    }
                }
            }
            else
            {
                for (int i = 0; i < oc_list.Count; i++)
                {
                    inCls.Add(oc_list[i]);
                }
            }

            if (wf_off_list.Count > 0)
            {
                if (wf_list.Count > 0)
                {
                    for (int i = 0; i < wf_list.Count; i++)
                    {
                        if (wf_off_list.Contains(wf_list[i]) == false)
                            inWf.Add(wf_list[i]);
                    }
                }
                else
                {
                    // When only exclusions exist, every workflow the vault returns is a candidate.
                    foreach (ValueListItem wf in vault.WorkflowOperations.GetWorkflowsAsValueListItems(false))
                    {
                        if (wf_off_list.Contains(wf.ID) == false)
                            inWf.Add(wf.ID);
                    }
                }
            }
            else
            {
                for (int i = 0; i < wf_list.Count; i++)
                {
                    inWf.Add(wf_list[i]);
                }
            }

            // result must accept assignment of the members cls, wf and wfindi; earlier values of
            // those members are replaced.
            result.cls = new JArray(inCls.ToArray());
            result.wf = new JArray(inWf.ToArray());
            result.wfindi = new JArray(inWfindi.ToArray());
           
        }

        /// <summary>
        /// Sorts one condition's lookup value into include or exclude. Equal with a single lookup
        /// adds its ID, and Equal with a multi-select lookup adds every item ID. NotEqual adds only
        /// a single lookup. Any other condition type or value shape adds nothing. Example: Equal on
        /// lookups {3, 8} appends 3 and 8 to include.
        /// </summary>
        private static void CaptureListData(Vault vault, SearchCondition sc, List<int> include, List<int> exclude)
        {
            switch (sc.ConditionType)
            {
                case MFConditionType.MFConditionTypeEqual:
                    switch (sc.TypedValue.DataType)
                    {
                        case MFDataType.MFDatatypeLookup:
                            include.Add(sc.TypedValue.GetLookupID());
                            break;
                        case MFDataType.MFDatatypeMultiSelectLookup:
                            Lookups lus = sc.TypedValue.GetValueAsLookups();
                            // Lookups is indexed from 1.
                            for (int i = 1; i <= lus.Count; i++)
                            {
                                include.Add(lus[i].Item);
                            }
                            break;
                    }
                    break;
                case MFConditionType.MFConditionTypeNotEqual:
                    if(sc.TypedValue.DataType == MFDataType.MFDatatypeLookup)
                    {
                        exclude.Add(sc.TypedValue.GetLookupID());
                    }
       
                    break;
            }
        }

        /// <summary>
        /// Adds every class of the object type to cls. For each class that forces a workflow, it
        /// adds that workflow to wfindi. cls is not checked for duplicates; wfindi is.
        /// </summary>
        private static void CaptureClassesData(Vault vault, int type, List<int> cls, List<int> wfindi)
        {
            MFilesAPI.ObjectClasses ocs = vault.ClassOperations.GetObjectClasses(type);
            for (int i = 1; i <= ocs.Count; i++)
            {
                var oc = ocs[i];
                cls.Add(oc.ID);
                if(oc.ForceWorkflow)
                {
                    // The Contains check stops wfindi from repeating a workflow that several
                    // classes force.
                    if(wfindi.Contains(oc.Workflow) == false)
                        wfindi.Add(oc.Workflow);
                }

            }
        }

        /// <summary>
        /// Appends one condition that limits results to objects visible to userID. The user is
        /// given as a lookup into the built-in Users value list.
        /// </summary>
        public static void UserVisibilityToQuery(Vault vault, SearchConditions query, int userID)
        {
            MFilesAPI.SearchCondition sc = new MFilesAPI.SearchCondition();
            sc.Expression.SetPermissionExpression(MFilesAPI.MFPermissionsExpressionType.MFPermissionsExpressionTypeVisibleTo);
            sc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeEqual;
            sc.TypedValue.SetValue(MFilesAPI.MFDataType.MFDatatypeLookup, new MFilesAPI.Lookup()
            {
                ObjectType = (int)MFBuiltInValueList.MFBuiltInValueListUsers,
				Item = userID
            });
            // Index -1 appends the condition at the end of the collection; every Add in this class
            // uses the same convention.
            query.Add(-1, sc);
        }

        /// <summary>
        /// Converts a dynamic array of client conditions, each with conditionType, expression and
        /// typedValue, into API conditions appended to sconditions. A null list adds nothing.
        /// </summary>
        public static void SCJSListToSearchCondition(Vault vault, SearchConditions sconditions, dynamic scjalist)
        {
			if (scjalist == null)
				return;
			for (int i = 0; i < scjalist.Count; i++)
			{
				MFilesAPI.SearchCondition msc = new MFilesAPI.SearchCondition();
				dynamic sc = scjalist[i];
                // An unrecognized conditionType leaves the condition type at the value a new
                // SearchCondition starts with, and the entry is still added.
                switch ((string)sc.conditionType)
                {
                    case "equal":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeEqual;
						break;
                    case "notEqual":
						msc.ConditionType = MFConditionType.MFConditionTypeNotEqual;
						break;
                    case "greaterThan":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeGreaterThan;
						break;
                    case "lessThan":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeLessThan;
						break;
                    case "greaterThanOrEqual":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeGreaterThanOrEqual;
						break;
                    case "lessThanOrEqual":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeLessThanOrEqual;
						break;
                    case "contains":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeContains;
						break;
                    case "doesNotContain":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeDoesNotContain;
						break;
                    case "containsAnyBitwise":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeContainsAnyBitwise;
						break;
                    case "doesNotContainAnyBitwise":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeDoesNotContainAnyBitwise;
						break;
                    case "startsWith":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeStartsWith;
						break;
                    case "doesNotStartWith":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeDoesNotStartWith;
						break;
                    case "startsWithAtWordBoundary":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeStartsWithAtWordBoundary;
						break;
                    case "matchesWildcardPattern":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeMatchesWildcardPattern;
						break;
                    case "doesNotMatchWildcardPattern":
						msc.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeDoesNotMatchWildcardPattern;
						break;
                }
				// The expression and typed value are serialized back to JSON text, parsed by the
				// JSON adaptor types, and converted to API objects. Those adaptor types decide
				// which JSON shapes they accept.
				ExpressionJA xja = ExpressionJA.FromJson(JsonConvert.SerializeObject(sc.expression));
				msc.Expression = xja.ToApiObject(null);
				TypedValueJA tja = TypedValueJA.FromJson(JsonConvert.SerializeObject(sc.typedValue));
				msc.TypedValue = tja.ToApiObject(null);
				sconditions.Add(-1, msc);
			}
        }

        /// <summary>
        /// Appends one condition per entry of props; null adds nothing. Each entry needs PDefID and
        /// Value. Text, date and timestamp entries also need Operator.
        /// </summary>
        public static void PropertiesToQuery(Vault vault, int userID, SearchConditions query, dynamic props)
        {
			if (props == null)
				return;
			for (int i = 0; i < props.Count; i++)
			{
				PropertyToQuery(vault, userID, query, props[i]);
			}
        }

		/// <summary>
		/// Builds a condition on property definition PDefID whose value shape follows that
		/// definition's data type. For text, date and timestamp, the numeric Operator is cast
		/// straight to MFConditionType; lookups always use Equal.
		/// </summary>
		private static void PropertyToQuery(Vault vault, int userID, SearchConditions query, dynamic prop)
		{
			MFilesAPI.SearchCondition sc = new MFilesAPI.SearchCondition();
			MFilesAPI.PropertyDef pd = vault.PropertyDefOperations.GetPropertyDef((int)prop.PDefID);
			switch (pd.DataType)
			{
				case MFDataType.MFDatatypeText:
					sc.ConditionType = (MFConditionType)prop.Operator;
					sc.TypedValue.SetValue(MFDataType.MFDatatypeText, (string)prop.Value);
					break;
				case MFDataType.MFDatatypeLookup:
				case MFDataType.MFDatatypeMultiSelectLookup:
					// An array value means any of these items, and it is sent as a multi-select
					// lookup with Equal.
					if (prop.Value is JArray)
					{
						sc.ConditionType = MFConditionType.MFConditionTypeEqual;
						JArray arrLookup = prop.Value as JArray;
						List<int> INItem = new List<int>();
						for (int i = 0; i < arrLookup.Count; i++)
						{
							int vValue = (int)arrLookup[i];
			
							// -100 is replaced by userID alone. -103 is replaced by userID plus
							// each substitute of that user that is a user account; groups are
							// skipped. Example: [-103, 9] for user 4 with substitute user 6 gives
							// [4, 6, 9].
							if (vValue == -100)
							{
								//instead of search by name, we search by id
								INItem.Add(userID);
							}
							else if (vValue == -103)
							{
								INItem.Add(userID);
								// The substitutes collection is indexed from 1.
								MFilesAPI.UserOrUserGroupIDs groups = vault.UserSettingOperations.GetSubstituteUsersOfUser(userID);
								for (int j = 1; j <= groups.Count; j++)
								{
									if (groups[j].UserOrGroupType == MFilesAPI.MFUserOrUserGroupType.MFUserOrUserGroupTypeUserAccount)
										INItem.Add(groups[j].UserOrGroupID);
								}
							}
							else
								INItem.Add(vValue);
						}
						sc.TypedValue.SetValue(MFDataType.MFDatatypeMultiSelectLookup, INItem.ToArray());
					}    
					else
                    {
						// A single value of 0 or more matches that item; a negative value matches
						// objects whose property is empty.
						if (prop.Value >= 0)
						{
							sc.ConditionType = MFConditionType.MFConditionTypeEqual;
							sc.TypedValue.SetValue(MFDataType.MFDatatypeLookup, new MFilesAPI.Lookup() { Item = prop.Value });
						}
					    else
                        {
							sc.ConditionType = MFConditionType.MFConditionTypeEqual;
							sc.TypedValue.SetValueToNULL(MFDataType.MFDatatypeLookup);
						}
                    }
					break;
				case MFDataType.MFDatatypeDate:
					sc.ConditionType = (MFConditionType)prop.Operator;

					// The value is year-month-day with a zero-based month, so a month part of 0
					// becomes month 1. A missing part or an invalid date throws.
					string[] spv = ((string)prop.Value).Split('-');
					DateTime ldt = new DateTime(int.Parse(spv[0]), int.Parse(spv[1]) + 1, int.Parse(spv[2]));
					sc.TypedValue.SetValue(MFDataType.MFDatatypeDate, ldt);
					break;
				case MFDataType.MFDatatypeTimestamp:
					sc.ConditionType = (MFConditionType)prop.Operator;

					// Timestamp text holds up to seven dash-separated parts: year, zero-based
					// month, day, hour, minute, second and fraction. Parts not given keep the
					// Timestamp defaults.
					string[] spvdt = ((string)prop.Value).Split('-');
					MFilesAPI.Timestamp ltdt = new MFilesAPI.Timestamp();
					if(spvdt.Length > 0)
						ltdt.Year = uint.Parse(spvdt[0]);
					if (spvdt.Length > 1)
						ltdt.Month = uint.Parse(spvdt[1]) + 1;
					if (spvdt.Length > 2)
						ltdt.Day = uint.Parse(spvdt[2]);
					if (spvdt.Length > 3)
						ltdt.Hour = uint.Parse(spvdt[3]);
					if (spvdt.Length > 4)
						ltdt.Minute = uint.Parse(spvdt[4]);
					if (spvdt.Length > 5)
						ltdt.Second = uint.Parse(spvdt[5]);
					if (spvdt.Length > 6)
						ltdt.Fraction = uint.Parse(spvdt[6]);

					sc.TypedValue.SetValue(MFDataType.MFDatatypeTimestamp, ltdt);
					break;
				case MFDataType.MFDatatypeBoolean:
					break;
				default:
					break;
			}
			// The property is set after the switch, so every branch targets the same definition.
			sc.Expression.DataPropertyValuePropertyDef = pd.ID;
			query.Add(-1, sc);
		}

		/// <summary>
		/// Appends conditions for each grouping dimension; null adds nothing.
		/// </summary>
		public static void GroupingDimensionsToQuery(Vault vault, SearchConditions query, dynamic groupdims)
        {
			if (groupdims == null)
				return;
			for (int i = 0; i < groupdims.Count; i++)
			{
				GroupingDimensionToQuery(vault, query, groupdims[i]);
			}
		}

		/// <summary>
		/// Decodes one pdToken, a colon-separated string. The first part names the kind (OT, OC or
		/// PDEF), the second is a path split on '&gt;', and later parts carry a mode and a value.
		/// When the path has more than one segment, the last segment is the target and the first
		/// becomes an object-type indirection level. Unknown kinds and unsupported property types
		/// return without adding anything.
		/// </summary>
		private static void GroupingDimensionToQuery(Vault vault, SearchConditions query, dynamic groupdim)
        {
			MFilesAPI.SearchCondition sc = new MFilesAPI.SearchCondition();
			string[] stdim = ((string)groupdim.pdToken).Split(':');

			MFilesAPI.PropertyDef pd;
			DateTime dt;
			string[] asktdim = null;
			string[] spdate;

			// Equal is the default; only the timestamp-range branch changes it.
			sc.ConditionType = MFConditionType.MFConditionTypeEqual;

			switch (stdim[0])
			{
				case "OT":
					asktdim = stdim[1].Split('>');
  
					// Example: 'OT:12>3' matches object type 3 reached through object type 12, and
					// 'OT:3' matches type 3 directly.
					sc.TypedValue.SetValue(MFDataType.MFDatatypeLookup, int.Parse(asktdim[asktdim.Length - 1]));
					sc.Expression.DataStatusValueType = MFStatusType.MFStatusTypeObjectTypeID;
					if (asktdim.Length > 1)
					{
						MFilesAPI.PropertyDefOrObjectType pdotype = new MFilesAPI.PropertyDefOrObjectType();
						pdotype.ID = int.Parse(asktdim[0]);
						pdotype.PropertyDef = false;
						sc.Expression.IndirectionLevels.Add(-1, pdotype);
					}
					break;
				case "OC":
					asktdim = stdim[1].Split('>');
					// Only the number after the last dash of the class segment is used, so 'x-7'
					// gives class 7.
					string[] astlast = asktdim[asktdim.Length - 1].Split('-');
					sc.TypedValue.SetValue(MFDataType.MFDatatypeLookup, int.Parse(astlast[astlast.Length-1]));
					sc.Expression.DataPropertyValuePropertyDef = (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefClass;
					if (asktdim.Length > 1)
					{
						MFilesAPI.PropertyDefOrObjectType pdotype = new MFilesAPI.PropertyDefOrObjectType();
						pdotype.ID = int.Parse(asktdim[0]);
						pdotype.PropertyDef = false;
						sc.Expression.IndirectionLevels.Add(-1, pdotype);
					}
					break;
				case "PDEF":
					asktdim = stdim[1].Split('>');
					// EMPTY in the third part matches objects with no value for the property; in
					// this mode the property is read only as a numeric ID.
					if (stdim[2] == "EMPTY")
					{
						sc.TypedValue.SetValueToNULL(MFDataType.MFDatatypeLookup);
						sc.Expression.DataPropertyValuePropertyDef = int.Parse(asktdim[asktdim.Length - 1]);
					}
					else
					{
						string ppname = asktdim[asktdim.Length - 1];
						// A segment starting with '{' is a property GUID and is resolved to an ID;
						// otherwise it is parsed as the numeric ID.
						if (ppname.StartsWith("{"))
							pd = vault.PropertyDefOperations.GetPropertyDef(vault.PropertyDefOperations.GetPropertyDefIDByGUID(ppname));
						else
							pd = vault.PropertyDefOperations.GetPropertyDef(int.Parse(ppname));
						switch (pd.DataType)
						{
							case MFDataType.MFDatatypeLookup:
							case MFDataType.MFDatatypeMultiSelectLookup:
								// For lookups, only the VLI mode sets a value, taking the item ID
								// from the fifth part.
								if (stdim[2] == "VLI")
								{
									sc.TypedValue.SetValue(MFDataType.MFDatatypeLookup, int.Parse(stdim[4]));
									sc.Expression.DataPropertyValuePropertyDef = pd.ID;
								}
								break;
								
							case MFDataType.MFDatatypeBoolean:
								// Any fourth part other than exactly 'true' gives false.
								sc.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, stdim[3] == "true");
								sc.Expression.DataPropertyValuePropertyDef = pd.ID;
								break;
							case MFDataType.MFDatatypeInteger:
								sc.TypedValue.SetValue(MFDataType.MFDatatypeInteger, int.Parse(stdim[3]));
								sc.Expression.DataPropertyValuePropertyDef = pd.ID;
								break;
							case MFDataType.MFDatatypeInteger64:
								sc.TypedValue.SetValue(MFDataType.MFDatatypeInteger64, long.Parse(stdim[3]));
								sc.Expression.DataPropertyValuePropertyDef = pd.ID;
								break;
							case MFDataType.MFDatatypeFloating:
								// int, long and double parsing here uses the thread's current
								// culture.
								sc.TypedValue.SetValue(MFDataType.MFDatatypeFloating, double.Parse(stdim[3]));
								sc.Expression.DataPropertyValuePropertyDef = pd.ID;
								break;
							case MFDataType.MFDatatypeDate:
								switch (stdim[2])
								{
									case "Y":
									case "M":
										break;
									case "YAM":
										spdate = stdim[3].Split('-');
										// YAM compares the property's month function with the text
										// 'year-month', raising the zero-based month by one. A
										// month part of 0 yields 'year-1'.
										sc.TypedValue.SetValue(MFDataType.MFDatatypeText, spdate[0] + '-' + (int.Parse(spdate[1]) + 1).ToString());
										sc.Expression.DataPropertyValuePropertyDef = pd.ID;
										sc.Expression.DataPropertyValueDataFunction = MFDataFunction.MFDataFunctionMonth;
										break;
									default:
										spdate = stdim[3].Split('-');
										// Any other mode matches a full date, with the
										// year-and-month function applied to the property.
										dt = new DateTime(int.Parse(spdate[0]), int.Parse(spdate[1]) + 1, int.Parse(spdate[2]));
										sc.TypedValue.SetValue(MFDataType.MFDatatypeDate, dt);
										sc.Expression.DataPropertyValuePropertyDef = pd.ID;
										sc.Expression.DataPropertyValueDataFunction = MFDataFunction.MFDataFunctionYearAndMonth;
										break;
								}
								break;
							case MFDataType.MFDatatypeTimestamp:
								switch (stdim[2])
								{
									case "Y":
									case "M":
			    						break;
									case "YAM":
										spdate = stdim[3].Split('-');
										sc.TypedValue.SetValue(MFDataType.MFDatatypeText, spdate[0] + '-' + (int.Parse(spdate[1]) + 1).ToString());
										sc.Expression.DataPropertyValuePropertyDef = pd.ID;
										sc.Expression.DataPropertyValueDataFunction = MFDataFunction.MFDataFunctionMonth;
										break;
									case "D":
										spdate = stdim[3].Split('-');
										dt = new DateTime(int.Parse(spdate[0]), int.Parse(spdate[1]) + 1, int.Parse(spdate[2]));
										sc.TypedValue.SetValue(MFDataType.MFDatatypeDate, dt);
										sc.Expression.DataPropertyValuePropertyDef = pd.ID;
										sc.Expression.DataPropertyValueDataFunction = MFDataFunction.MFDataFunctionYearAndMonth;
										break;
									default:
										//timestamp range
										var dttk = stdim[3] + ':' + stdim[4] + ':' + stdim[5];
										// The time itself contains colons, so the earlier split on
										// ':' broke it apart. Parts three to five are rejoined and
										// then split into date, clock time and seconds. Example:
										// mode part X with 'Y-M-D h:m:s.f' rejoins to 'Y-M-D
										// h:m:s.f'.
										string[] ksptm = dttk.Split(' ');
										string[] kspt = ksptm[0].Split('-');
										string[] kstt = ksptm[1].Split(':');
										string[] kjt = kstt[2].Split('.');
										// Everything after '.' in the seconds is dropped, so the
										// instant is truncated to whole seconds.
										dt = new DateTime(int.Parse(kspt[0]), int.Parse(kspt[1]) + 1, int.Parse(kspt[2]), int.Parse(kstt[0]), int.Parse(kstt[1]), int.Parse(kjt[0]), 0);
										// The range covers exactly one second. The lower bound, at
										// least the parsed instant, is added here. The upper
										// bound, less than one second later, is built next and
										// added at the end of the method.
										sc.ConditionType = MFConditionType.MFConditionTypeGreaterThanOrEqual;
										sc.TypedValue.SetValue(MFDataType.MFDatatypeTimestamp, dt);
										sc.Expression.DataPropertyValuePropertyDef = pd.ID;
										if (asktdim != null && asktdim.Length > 1)
										{
											MFilesAPI.PropertyDefOrObjectType otype = new MFilesAPI.PropertyDefOrObjectType();
											otype.ID = int.Parse(asktdim[0]);
											otype.PropertyDef = false;
											sc.Expression.IndirectionLevels.Add(-1, otype);
										}
										query.Add(-1, sc);

										dt = new DateTime(int.Parse(kspt[0]), int.Parse(kspt[1]) + 1, int.Parse(kspt[2]), int.Parse(kstt[0]), int.Parse(kstt[1]), int.Parse(kjt[0]), 0);
										dt = dt.AddSeconds(1);
										sc = new MFilesAPI.SearchCondition();
										sc.ConditionType = MFConditionType.MFConditionTypeLessThan;
										sc.TypedValue.SetValue(MFDataType.MFDatatypeTimestamp, dt);
										sc.Expression.DataPropertyValuePropertyDef = pd.ID;
										break;

								}
								break;
							
							default:
								return;
						}
					}
					// For PDEF, path indirection is added after the value is set, in every branch
					// that did not return.
					if (asktdim != null && asktdim.Length > 1)
					{
						MFilesAPI.PropertyDefOrObjectType otype = new MFilesAPI.PropertyDefOrObjectType();
						otype.ID = int.Parse(asktdim[0]);
						otype.PropertyDef = false;
						sc.Expression.IndirectionLevels.Add(-1, otype);
					}
					break;
				default:
					return;
			}

			query.Add(-1, sc);
			
		}

		/// <summary>
		/// Turns each condition into a web-search token. Status conditions go into qStates;
		/// property and value-list conditions go into qConditions. Both lists are shared across all
		/// conditions, and a token already present is not added again.
		/// </summary>
		public static void SearchConditions2WebSearch(Vault vault, CultureInfo formatter, SearchConditions conditions, List<string> qStates, List<string> qConditions)
		{
			foreach (SearchCondition searchCondition in conditions)
			{
				SearchCondition2WebSearch(vault, formatter, searchCondition, qStates, qConditions);
			}
		}

		private static void SearchCondition2WebSearch(Vault vault, CultureInfo formatter, SearchCondition conditions, List<string> qStates, List<string> qConditions)
		{
			string webOp = SearchConditionOperator2WebSearchOperator(conditions);
			string webValue = SearchConditionValue2WebSearchValue(formatter, conditions);

			// A condition is dropped when its operator has no web form or its value formats to
			// empty; null values format to empty.
			if (webOp.Length == 0 || webValue.Length == 0)
				return;
			Token2WebSearchCondition(vault, conditions, qStates, qConditions, webOp, webValue);
		}

		#region WEB
		/// <summary>
		/// Strict less-than and greater-than map to '&lt;&lt;=' and '&gt;&gt;='; the non-strict
		/// forms map to '&lt;=' and '&gt;='. StartsWithAtWordBoundary shares '^=' with StartsWith.
		/// Types with no mapping, such as the bitwise ones, give an empty string.
		/// </summary>
		private static string SearchConditionOperator2WebSearchOperator(SearchCondition sc)
		{
			switch (sc.ConditionType)
			{
				case MFConditionType.MFConditionTypeEqual:
					return "=";
				case MFConditionType.MFConditionTypeNotEqual:
					return "!=";
				case MFConditionType.MFConditionTypeLessThan:
					return "<<=";
				case MFConditionType.MFConditionTypeLessThanOrEqual:
					return "<=";
				case MFConditionType.MFConditionTypeGreaterThan:
					return ">>=";
				case MFConditionType.MFConditionTypeGreaterThanOrEqual:
					return ">=";
				case MFConditionType.MFConditionTypeContains:
					return "*=";	//contain  of like(*)
				case MFConditionType.MFConditionTypeDoesNotContain:
					return "!*=";	// not contain of not `like(!*)`
				case MFConditionType.MFConditionTypeStartsWith:
                case MFConditionType.MFConditionTypeStartsWithAtWordBoundary:
					return "^=";	//start with
                case MFConditionType.MFConditionTypeDoesNotStartWith:
					return "!^=";	//doesnt start with
				case MFConditionType.MFConditionTypeMatchesWildcardPattern:
					return "**=";	//equal (*matches pattern *)
				case MFConditionType.MFConditionTypeDoesNotMatchWildcardPattern:
					return "!**=";	//unequal (*doesnt match pattern*)
				default:
					return "";
			}
		}

		/// <summary>
		/// Data types not listed, and null values, return an empty string.
		/// </summary>
		private static string SearchConditionValue2WebSearchValue(CultureInfo formatter, MFilesAPI.SearchCondition sc)
		{
			string webValue = "";
			bool bWrote = false;

			switch (sc.TypedValue.DataType)
			{
				case MFDataType.MFDatatypeBoolean:
					if (sc.TypedValue.Value != null)
						webValue = ((bool)sc.TypedValue.Value) ? "true" : "false";
					bWrote = true;
					break;
				case MFDataType.MFDatatypeInteger:
				case MFDataType.MFDatatypeInteger64:
					if (sc.TypedValue.Value != null)
						webValue = Convert.ToInt64(sc.TypedValue.Value).ToString("D", formatter);
					bWrote = true;
					break;
				case MFDataType.MFDatatypeFloating:
					if (sc.TypedValue.Value != null)
                    {
						// The custom format drops trailing zeros and writes zero as '0'. The
						// decimal point is then replaced with '_s', so 2.50 becomes '2_s5' and 0.5
						// becomes '_s5' when the formatter uses '.' as its separator.
						webValue = ((double)sc.TypedValue.Value).ToString("#.#################;-#.#################;0", formatter);
						webValue = webValue.Replace(".", "_s");
					}
					bWrote = true;
					break;
				case MFDataType.MFDatatypeText:
					if (sc.TypedValue.Value != null) webValue = (string)sc.TypedValue.Value;
					bWrote = true;
					break;
				case MFDataType.MFDatatypeMultiLineText:
					if (sc.TypedValue.Value != null) webValue = (string)sc.TypedValue.Value;
					bWrote = true;
					break;
				case MFDataType.MFDatatypeLookup:
					var slk = sc.TypedValue.GetValueAsLookup();
					if (slk != null)
						webValue += slk.Item.ToString();
					bWrote = true;
					break;
				case MFDataType.MFDatatypeMultiSelectLookup:
					var mslks = sc.TypedValue.GetValueAsLookups();
					if (mslks != null)
					{
						// Items are joined with commas, so items 3 and 8 give '3,8'.
						for (int ndx = 1; ndx <= mslks.Count; ndx++)
						{
							webValue += mslks[ndx].Item.ToString();
							if (ndx < mslks.Count) webValue += ",";
						}
					}
					bWrote = true;
					break;
				case MFDataType.MFDatatypeDate:
					if (sc.TypedValue.Value != null)
                    {
						DateTime dt3 = (DateTime)sc.TypedValue.Value;
						webValue = dt3.ToString("yyyy-MM-dd", formatter);
					}
					bWrote = true;
					break;
				case MFDataType.MFDatatypeTime:
					if (sc.TypedValue.Value != null) webValue = ((DateTime)sc.TypedValue.Value).ToString("HH:mm:ss", formatter);
					bWrote = true;
					break;
				case MFDataType.MFDatatypeTimestamp:
					if (sc.TypedValue.Value != null)
                    {
						DateTime dt4 = (DateTime)sc.TypedValue.Value;
						// The value is written as the date, then 'T', then hour, minute and second
						// as two digits each with '_p3A' between them, then '_s', three-digit
						// milliseconds and 'Z'. A time of 09:05:07.250 gives the date followed by
						// 'T09_p3A05_p3A07_s250Z'.
						webValue = dt4.ToString("yyyy-MM-dd", formatter);
						webValue += "T";
						webValue += dt4.Hour.ToString("D2", formatter);
						webValue += "_p3A";
						webValue += dt4.Minute.ToString("D2", formatter);
						webValue += "_p3A";
						webValue += dt4.Second.ToString("D2", formatter);
						webValue += "_s";
						webValue += dt4.Millisecond.ToString("D3", formatter);
						webValue += "Z";
					}
					bWrote = true;
					break;
			}
			if (!bWrote) return ""; else return webValue;
		}

		/// <summary>
		/// Deleted and object-type status give 'd' or 'o' plus operator and value. Most property
		/// conditions give 'p' plus the property ID. Value-list conditions give 'vl' plus the list
		/// ID. File-value and any-field conditions give no token. Example: property 100 with '='
		/// and '5' gives 'p100=5'.
		/// </summary>
		private static void Token2WebSearchCondition(Vault vault, SearchCondition sc, List<string> qStates, List<string> qConditions, string scOperator, string scValue)
		{
			string currentState = "";
			string currentCondition2 = "";
			switch (sc.Expression.Type)
			{
				case MFExpressionType.MFExpressionTypeFileValue:
					return;
				case MFExpressionType.MFExpressionTypeStatusValue:
					switch (sc.Expression.DataStatusValueType)
					{
						case MFStatusType.MFStatusTypeDeleted:
							// The deleted-state token replaces the first entry of qStates, so the
							// list must hold at least one entry before a deleted condition
							// arrives.
							qStates.RemoveAt(0);
							currentState = "d" + scOperator + scValue;
							if (!qStates.Contains(currentState))
								qStates.Add(currentState);
							break;
						case MFStatusType.MFStatusTypeObjectTypeID:
							currentState = "o" + scOperator + scValue;
							if (!qStates.Contains(currentState))
								qStates.Add(currentState);
							break;
					}
					return;
				case MFExpressionType.MFExpressionTypePropertyValue:
					MFilesAPI.PropertyDef pdef = vault.PropertyDefOperations.GetPropertyDef(sc.Expression.DataPropertyValuePropertyDef);
					if (pdef == null) return;
					currentState = null;
					switch (pdef.DataType)
					{
						case MFDataType.MFDatatypeBoolean:
						case MFDataType.MFDatatypeFloating:
						case MFDataType.MFDatatypeInteger:
						case MFDataType.MFDatatypeInteger64:
							currentState = "p" + sc.Expression.DataPropertyValuePropertyDef.ToString() + currentCondition2 + scOperator + scValue;
							break;
						case MFDataType.MFDatatypeText:
						case MFDataType.MFDatatypeMultiLineText:
							currentState = "p" + sc.Expression.DataPropertyValuePropertyDef.ToString() + currentCondition2 + scOperator + scValue;
							break;
						case MFDataType.MFDatatypeLookup:
						case MFDataType.MFDatatypeMultiSelectLookup:
							currentState = "p" + sc.Expression.DataPropertyValuePropertyDef.ToString() + currentCondition2 + scOperator + scValue;
							break;
						case MFDataType.MFDatatypeDate:
						case MFDataType.MFDatatypeTimestamp:
                            switch (sc.Expression.DataPropertyValueDataFunction)
                            {
								case MFilesAPI.MFDataFunction.MFDataFunctionDate:
								case MFilesAPI.MFDataFunction.MFDataFunctionDaysFrom:
								case MFilesAPI.MFDataFunction.MFDataFunctionDaysTo:
									currentState = "p" + sc.Expression.DataPropertyValuePropertyDef.ToString() + currentCondition2 + scOperator + scValue;
									break;
								case MFilesAPI.MFDataFunction.MFDataFunctionYear:
								case MFilesAPI.MFDataFunction.MFDataFunctionMonth:
									currentState = "p" + sc.Expression.DataPropertyValuePropertyDef.ToString() + currentCondition2 + scOperator + scValue;
									break;
								default:
									// A date without one of the listed functions gets the 'pd'
									// prefix and 'fd' suffix, as in 'pd21fd>=' followed by the
									// value.
									currentCondition2 = "fd";
									currentState = "pd" + sc.Expression.DataPropertyValuePropertyDef.ToString() + currentCondition2 + scOperator + scValue;
									break;
							}
							
							break;
						default:
							break;
					}
					// currentState stays null for property types not listed, so nothing is added
					// for them.
					if (currentState != null && !qConditions.Contains(currentState))
						qConditions.Add(currentState);
					return;
				case MFExpressionType.MFExpressionTypeTypedValue:
					currentState = "vl" + sc.Expression.DataTypedValueValueList.ToString() + scOperator + scValue;
					if (!qConditions.Contains(currentState))
						qConditions.Add(currentState);
					return;
				case MFExpressionType.MFExpressionTypeAnyField:
					return;
			}
			return;
		}

		#endregion WEB
	}
}
