/*
 * Builds M-Files search conditions that reproduce what a view, and a folder picked inside it,
 * would list for one user. The query methods all add to one SearchConditions object passed in by
 * the caller. ViewAndLevelToQuery reads the chosen level values from a dynamic parameter object,
 * and ViewPathToQuery reads them from "prefix:value" path tokens. Both end in ViewToQuery, which
 * climbs the view's parent chain through an ID-to-view dictionary such as the one IDDictionary
 * builds. Two private helpers turn each value into a typed equality condition, where the literal
 * "empty" means a null value. The rest of the class prepares, creates, finds and deletes views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MFilesAPI;
using System.Globalization;

namespace RensaZo.Util
{
    /// <summary>
    /// Stateless helpers; every member is static and works only on the vault, views and query
    /// objects handed in.
    /// </summary>
    class MFViewOps
    {
        /// <summary>
        /// Turns the first para.Level levels of view into conditions, possibly adds a null-folder
        /// condition for the next level, then adds the view's own and inherited conditions. M-Files
        /// Levels are 1-based while para keys are 0-based strings. For Level = 2 the loop visits
        /// Levels[2] with key "1", then Levels[1] with key "0", and afterwards looks at Levels[3]
        /// if it exists.
        /// </summary>
        public static void ViewAndLevelToQuery(Vault vault, int userID, SearchConditions query, Dictionary<int, View> views, View view, dynamic para)
        {
            for (int lidx = (int)para.Level - 1  ; lidx >= 0; lidx--)
            {
                ViewLevelToQuery(vault, userID, query, view.Levels[lidx+1], lidx, para);
            }

            // The level just below the deepest selected one can show objects that have no value
            // for its grouping; when it does, an "empty" condition is added for it.
            if ((int)para.Level + 1 <= view.Levels.Count)
            {
                ExpressionEx L = view.Levels[(int)para.Level + 1];
                if (L.ShowNULLFolderContentsOnThisLevel)
                {
                    ViewLevelNFolderToQuery(vault, userID, query, L);
                }
            }

            ViewToQuery(vault, userID, query, views, view);
        }

        /// <summary>
        /// Same result as ViewAndLevelToQuery, but each level value comes from a path token.
        /// Element i of tkPath pairs with Levels[i]; element 0 is never read, so a path of length 3
        /// fills Levels[2] and then Levels[1].
        /// </summary>
        public static void ViewPathToQuery(Vault vault, int userID, SearchConditions query, Dictionary<int, View> views, View view, string[] tkPath)
        {
            for (int lidx = tkPath.Length - 1; lidx > 0; lidx--)
            {
                ViewPathLevelToQuery(vault, userID, query, view.Levels[lidx], tkPath[lidx]);
            }

            ViewToQuery(vault, userID, query, views, view);
        }

        /// <summary>
        /// Walks from view up through each parent until a view without HasParent, adding every
        /// view's conditions. Each parent ID has to be a key of views; a missing one makes the
        /// Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public static void ViewToQuery(Vault vault, int userID, SearchConditions query, Dictionary<int, View> views, View view)
        {
            View current = view;
            while (current != null)
            {
                // For these view IDs, the condition at a fixed 1-based position of the view is
                // given a Users lookup for userID before the conditions are copied into query. The
                // condition at that position has to exist, or the indexer call fails.
                switch (current.ID)
                {
                case 9:
                    current.SearchConditions[2].TypedValue.SetValue(MFDataType.MFDatatypeLookup, new Lookup { ObjectType = (int)MFBuiltInValueList.MFBuiltInValueListUsers, Item = userID });
                    break;
                case 7:
                case 14:
                    current.SearchConditions[3].TypedValue.SetValue(MFDataType.MFDatatypeLookup, new Lookup { ObjectType = (int)MFBuiltInValueList.MFBuiltInValueListUsers, Item = userID });
                    break;
                case 5:
                    current.SearchConditions[1].TypedValue.SetValue(MFDataType.MFDatatypeLookup, new Lookup { ObjectType = (int)MFBuiltInValueList.MFBuiltInValueListUsers, Item = userID });
                    break;
                }

                SearchConditionsToQuery(vault, userID, query, current.SearchConditions);
                // An overlapping view adds the parent level's condition with the overlapped
                // folder's value. The level number is the ParentFolder count, but at least 1: a
                // count of 0 or 1 gives Levels[1], and a count of 3 gives Levels[3].
                if (current.ViewLocation.Overlapping)
                {
                    View Pview = views[current.Parent];
                    int lvlnum = 1;
                    if (current.ViewLocation.ParentFolder.Count > 1)
                    {
                        lvlnum += current.ViewLocation.ParentFolder.Count - 1;
                    }
                    ViewLevelToQuery(vault, userID, query, Pview.Levels[lvlnum], current.ViewLocation.OverlappedFolder);
                }

                // Each ParentFolder entry from the last down to the second is paired with the
                // parent level one below its index. With a count of 3 this gives Levels[2] with
                // ParentFolder[3], then Levels[1] with ParentFolder[2]. ParentFolder[1] is not
                // used here.
                if (current.ViewLocation.ParentFolder.Count >= 2)
                {
                    View Pview = views[current.Parent];
                    for (int lidx = current.ViewLocation.ParentFolder.Count; lidx >= 2; lidx--)
                    {
                        ViewLocationLevelToQuery(vault, userID, query, Pview.Levels[lidx - 1], current.ViewLocation.ParentFolder[lidx]);
                    }
                }

                if (current.HasParent)
                {
                    current = views[current.Parent];
                }
                else
                {
                    current = null;
                }
            }
        }

        /// <summary>
        /// Adds the level's own conditions plus an equality between the level expression and the
        /// folder's PropertyFolder value. A null level adds nothing.
        /// </summary>
        public static void ViewLocationLevelToQuery(Vault vault, int userID, SearchConditions query, ExpressionEx level, FolderDef loclevel)
        {
            if (level == null)
            {
                return;
            }

            SearchConditionsToQuery(vault, userID, query, level.Conditions);
            SearchCondition newcond = new SearchConditionClass();
            newcond.ConditionType = MFConditionType.MFConditionTypeEqual;
            newcond.Expression = level.Expression;
            newcond.TypedValue = loclevel.PropertyFolder;
            query.Add(1, newcond);
        }

        /// <summary>
        /// Adds the level's own conditions, then an equality condition with value. Only
        /// typed-value, property-value and object-ID-segment expressions get that extra condition;
        /// other expression types contribute only level.Conditions.
        /// </summary>
        public static void ViewLevelToQuery(Vault vault, int userID, SearchConditions query, ExpressionEx level, TypedValue value)
        {
            if (level == null)
            {
                return;
            }

            SearchConditionsToQuery(vault, userID, query, level.Conditions);
            switch (level.Expression.Type)
            {
                case MFExpressionType.MFExpressionTypeTypedValue:
                case MFExpressionType.MFExpressionTypePropertyValue:
                    _TypedValueToQuery(vault, query, level, value);
                    break;
                case MFExpressionType.MFExpressionTypeObjectIDSegment:
                    {
                        SearchCondition nCond = new SearchConditionClass();
                        nCond.ConditionType = MFConditionType.MFConditionTypeEqual;
                        nCond.Expression = level.Expression;
                        // CloneFrom gives the new condition its own TypedValue holding value's
                        // contents, rather than assigning value itself as the helper above does.
                        nCond.TypedValue.CloneFrom(value);
                        query.Add(-1, nCond);
                    }
                    break;
            }
        }


        /// <summary>
        /// Level-by-level form used by ViewAndLevelToQuery. idx as a string picks the chosen value
        /// out of the para collection that matches the expression type. A null entry means nothing
        /// was chosen for this level, so only the level's own conditions are added.
        /// </summary>
        public static void ViewLevelToQuery(Vault vault, int userID, SearchConditions query, ExpressionEx level, int idx, dynamic para)
        {
            if (level == null)
            {
                return;
            }

            SearchConditionsToQuery(vault, userID, query, level.Conditions);
            MFExpressionType etype = level.Expression.Type;

            switch (etype)
            {
            case MFExpressionType.MFExpressionTypeTypedValue:
                {
                    // If para is a Json.NET JObject, reading a missing key gives null, which the
                    // check below treats as "no selection".
                    var nTV = para.TypedValues[idx.ToString()];
                    if (nTV != null)
                    {
                        _TypedValueToQuery(vault, query, level, level.Expression.DataTypedValueDatatype, level.Expression.DataTypedValueValueList, level.Expression.DataTypedValueDataFunction, nTV.Value);
                    }
                }
                break;
            case MFExpressionType.MFExpressionTypePropertyValue:
                {
                    var nPV = para.PropValues[idx.ToString()];
                    // The data type and value list come from the property definition whose ID para
                    // supplies, not from the level expression. A negative PDefID skips the value
                    // condition.
                    if (nPV != null && (int)nPV.PDefID >= 0)
                    {
                        PropertyDef PD = vault.PropertyDefOperations.GetPropertyDef((int)nPV.PDefID);
                        _TypedValueToQuery(vault, query, level, PD.DataType, PD.ValueList, level.Expression.DataPropertyValueDataFunction, nPV.Value);
                    }
                }
                break;
            case MFExpressionType.MFExpressionTypeStatusValue:
                {
                    var nSV = para.StatusValues[idx.ToString()];
                    if (nSV != null)
                    {
                        // The status type comes from para rather than from the expression. The
                        // value is left in its raw form for _StatusValueToQuery to convert.
                        _StatusValueToQuery(vault, query, level, (MFStatusType)nSV.Type, nSV.Value);
                    }
                }
                break;
            case MFExpressionType.MFExpressionTypeObjectIDSegment:
                {
                    var oTV = para.IDSegments[idx.ToString()];
                    if (oTV != null)
                    {
                        SearchCondition nCond = new SearchConditionClass();
                        nCond.ConditionType = MFConditionType.MFConditionTypeEqual;
                        nCond.Expression = level.Expression;
                        // "empty" becomes an integer condition with a null value. Any other value
                        // is cast straight to int, so a non-numeric string fails at this cast.
                        if (((string)oTV.Value) == "empty")
                        {
                            nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, null);
                        }
                        else
                        {
                            nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, (int)oTV.Value);
                        }
                        query.Add(1, nCond);
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Adds a condition matching objects that have no value for this level, by passing the
        /// literal "empty" to the typed-value helper. Only typed-value and property-value
        /// expressions get this condition; other types add just level.Conditions.
        /// </summary>
        public static void ViewLevelNFolderToQuery(Vault vault, int userID, SearchConditions query, ExpressionEx level)
        {
            if (level == null)
            {
                return;
            }

            SearchConditionsToQuery(vault, userID, query, level.Conditions);
            switch (level.Expression.Type)
            {
            case MFExpressionType.MFExpressionTypeTypedValue:
                _TypedValueToQuery(vault, query, level, level.Expression.DataTypedValueDatatype, level.Expression.DataTypedValueValueList, level.Expression.DataTypedValueDataFunction, "empty");
                break;
            case MFExpressionType.MFExpressionTypePropertyValue:
                // Here the property definition comes from the level expression itself, unlike the
                // para-driven overload, where para names it.
                PropertyDef PD = vault.PropertyDefOperations.GetPropertyDef(level.Expression.DataPropertyValuePropertyDef);
                _TypedValueToQuery(vault, query, level, PD.DataType, PD.ValueList, level.Expression.DataPropertyValueDataFunction, "empty");
                break;
            }
        }

        /// <summary>
        /// Path-token form of a level: only the text between the first and second ':' of token is
        /// used, so "x:42" gives "42" and "x:42:y" also gives "42". A token with no ':' makes
        /// csplit[1] throw IndexOutOfRangeException.
        /// </summary>
        public static void ViewPathLevelToQuery(Vault vault, int userID, SearchConditions query, ExpressionEx level, string token)
        {
            if (level == null)
            {
                return;
            }

            SearchConditionsToQuery(vault, userID, query, level.Conditions);
            Expression Exp = level.Expression;
            string[] csplit;
            PropertyDef PD;
            switch (Exp.Type)
            {
            case MFExpressionType.MFExpressionTypeTypedValue:
                csplit = token.Split(':');
                _TypedValueToQuery(vault, query, level, Exp.DataTypedValueDatatype, Exp.DataTypedValueValueList, Exp.DataTypedValueDataFunction, csplit[1]);
                break;
            case MFExpressionType.MFExpressionTypePropertyValue:
                PD = vault.PropertyDefOperations.GetPropertyDef(Exp.DataPropertyValuePropertyDef);
                csplit = token.Split(':');
                _TypedValueToQuery(vault, query, level, PD.DataType, PD.ValueList, Exp.DataPropertyValueDataFunction, csplit[1]);
                break;
            case MFExpressionType.MFExpressionTypeStatusValue:
                csplit = token.Split(':');
                _StatusValueToQuery(vault, query, level, Exp.DataStatusValueType, csplit[1]);
                break;
            case MFExpressionType.MFExpressionTypeObjectIDSegment:
                csplit = token.Split(':');
                // int.Parse throws FormatException if the segment after ':' is not a plain
                // integer.
                int ID = int.Parse(csplit[1]);
                SearchCondition nCond = new SearchConditionClass();
                nCond.ConditionType = MFConditionType.MFConditionTypeEqual;
                nCond.Expression = level.Expression;
                nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger,ID);
                query.Add(-1, nCond);
                break;
            }
        }

        /// <summary>
        /// Copies every condition into query as a clone, so the substitutions below never change
        /// the source collection. A null collection adds nothing.
        /// </summary>
        public static void SearchConditionsToQuery(Vault vault, int userID, SearchConditions query, SearchConditions conditions)
        {
            if (conditions == null)
            {
                return;
            }

            // Each clone is inserted at index 1, so walking backwards keeps the source order at
            // the front of query. Conditions A, B, C added to [X] give [C, X], then [B, C, X],
            // then [A, B, C, X].
            for (int i = conditions.Count; i >= 1; i--)
            {
                SearchCondition cloneCond = conditions[i].Clone();
                if (cloneCond.TypedValue.DataType == MFDataType.MFDatatypeLookup)
                {
                    Lookup nLk;
                    // Only two lookup item values are rewritten; any other lookup condition is
                    // copied unchanged.
                    switch (cloneCond.TypedValue.GetValueAsLookup().Item)
                    {
                    // Item -103 becomes a multi-select lookup of the userID user followed by each
                    // of that user's substitute users, in the order GetSubstituteUsersOfUser
                    // returns them.
                    case -103:
                        {
                            ValueListItem NS = vault.ValueListItemOperations.GetValueListItemByID((int)MFBuiltInValueList.MFBuiltInValueListUsers, userID);
                            UserOrUserGroupIDs mySubstitutes = vault.UserSettingOperations.GetSubstituteUsersOfUser(userID);
                            Lookups multilk = new LookupsClass();
                            Lookup nUs;
                            nUs = new LookupClass();
                            nUs.Item = NS.ID;
                            multilk.Add(-1, nUs);
                            for (int o = 1; o <= mySubstitutes.Count; o++)
                            {
                                nUs = new LookupClass();
                                nUs.Item = mySubstitutes[o].UserOrGroupID;
                                multilk.Add(-1, nUs);
                            }
                            cloneCond.TypedValue.SetValueToMultiSelectLookup(multilk);
                        }
                        break;
                    // Item -100 becomes a single lookup to the userID user. The item is read back
                    // from the value list, so an unknown userID makes that call fail here.
                    case -100:
                        ValueListItem nTI = vault.ValueListItemOperations.GetValueListItemByID((int)MFBuiltInValueList.MFBuiltInValueListUsers, userID);
                        nLk = new LookupClass();
                        nLk.Item = nTI.ID;
                        cloneCond.TypedValue.SetValueToLookup(nLk);
                        break;
                    }
                }

                query.Add(1, cloneCond);
            }
        }

        /// <summary>
        /// Assigns value itself to the condition, not a copy made here, and inserts the condition
        /// at the front of query.
        /// </summary>
        private static void _TypedValueToQuery(Vault vault, SearchConditions query, ExpressionEx level, TypedValue value)
        {
            SearchCondition nCond = new SearchConditionClass();
            nCond.ConditionType = MFConditionType.MFConditionTypeEqual;
            nCond.Expression = level.Expression;
            nCond.TypedValue = value;
            query.Add(1, nCond);
        }

        /// <summary>
        /// Converts value by datatype into one equality condition and inserts it at the front of
        /// query. Plain values such as the "empty" literal or a split path token are wrapped in a
        /// Json.NET JValue first. That way the (string), (int) and (bool) casts below go through
        /// JToken's explicit conversions whether the caller passed raw data or JSON. A datatype
        /// with no case here adds no condition.
        /// </summary>
        private static void _TypedValueToQuery(Vault vault, SearchConditions query, ExpressionEx level, MFDataType datatype, int valuelist, MFDataFunction fcall, dynamic value)
        {
            if (!(value is Newtonsoft.Json.Linq.JToken)) value = new Newtonsoft.Json.Linq.JValue(value);
            SearchCondition nCond = new SearchConditionClass();
            nCond.ConditionType = MFConditionType.MFConditionTypeEqual;
            nCond.Expression = level.Expression;
            switch (datatype)
            {
            case MFDataType.MFDatatypeLookup:
            case MFDataType.MFDatatypeMultiSelectLookup:
                // "empty" produces a null lookup, which matches objects with no value for this
                // property.
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(datatype, null);
                    query.Add(1, nCond);
                }
                else
                {
                    // A value that starts with '{' is taken as a value list item GUID and resolved
                    // within valuelist; any other value is cast to int and used as the item ID.
                    // Both branches set a single lookup, even when datatype is MultiSelectLookup.
                    if (((string)value).IndexOf('{') == 0)
                    {
                        ValueListItem nVL = vault.ValueListItemOperations.GetValueListItemByGUID(valuelist, (string)value, true, false);
                        Lookup nLk = new LookupClass();
                        nLk.Item = nVL.ID;
                        nCond.TypedValue.SetValueToLookup(nLk);
                        query.Add(1, nCond);
                    }
                    else
                    {
                        Lookup nLk = new LookupClass();
                        nLk.Item = ((int)value);
                        nCond.TypedValue.SetValueToLookup(nLk);
                        query.Add(1, nCond);
                    }
                }
                break;

            case MFDataType.MFDatatypeBoolean:
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(datatype, null);
                }
                else
                {
                    nCond.TypedValue.SetValue(datatype, bool.Parse((string)value));
                }
                query.Add(1, nCond);
                break;
            case MFDataType.MFDatatypeInteger:
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(datatype, null);
                }
                else
                {
                    nCond.TypedValue.SetValue(datatype, int.Parse((string)value));
                }
                query.Add(1, nCond);
                break;
            case MFDataType.MFDatatypeFloating:
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(datatype, null);
                }
                else
                {
                    // Parsed with the invariant culture, so "3.5" always reads as three and a half
                    // whatever the server locale is.
                    nCond.TypedValue.SetValue(datatype, double.Parse((string)value, CultureInfo.InvariantCulture));
                }
                query.Add(1, nCond);
                break;
            case MFDataType.MFDatatypeText:
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(datatype, null);
                }
                else
                {
                    nCond.TypedValue.SetValue(datatype, ((string)value));
                }
                query.Add(1, nCond);
                break;
            case MFDataType.MFDatatypeTime:
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(datatype, null);
                }
                else
                {
                    // Expects "hour-minute-second" and pins it to today's date. "14-30-05" becomes
                    // today at 14:30:05, and fewer than three parts throws.
                    string[] Pnt = ((string)value).Split('-');
                    DateTime today = System.DateTime.Today;
                    nCond.TypedValue.SetValue(datatype, new DateTime(today.Year,today.Month,today.Day,int.Parse(Pnt[0]), int.Parse(Pnt[1]), int.Parse(Pnt[2])));
                }
                query.Add(1, nCond);
                break;
            case MFDataType.MFDatatypeDate:
                // For date properties, the level's data function decides the condition's type.
                // Month and day-count functions compare integers, year functions compare text, and
                // any other function compares a whole date.
                switch (fcall)
                {
                case MFDataFunction.MFDataFunctionMonth:
                case MFDataFunction.MFDataFunctionDaysFrom:
                case MFDataFunction.MFDataFunctionDaysTo:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, null);
                    }
                    else
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, int.Parse((string)value));
                    }
                    break;
                case MFDataFunction.MFDataFunctionYear:
                case MFDataFunction.MFDataFunctionYearAndMonth:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeText, null);
                    }
                    else
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeText, ((string)value));
                    }
                    break;
                default:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(datatype, null);
                    }
                    else
                    {
                        // Expects "year-month-day" as three dash-separated integers; extra parts
                        // are ignored, and a missing or invalid part throws.
                        string[] Pnt = ((string)value).Split('-');
                        DateTime nwvalue = new DateTime(int.Parse(Pnt[0]), int.Parse(Pnt[1]), int.Parse(Pnt[2]));
                        nCond.TypedValue.SetValue(datatype, nwvalue);
                    }
                    break;
                }
                query.Add(1, nCond);
                break;
            case MFDataType.MFDatatypeTimestamp:
                // Timestamps follow the date cases, plus a Date function that compares only the
                // date part and a default that compares the full timestamp.
                switch (fcall)
                {
                case MFDataFunction.MFDataFunctionMonth:
                case MFDataFunction.MFDataFunctionDaysFrom:
                case MFDataFunction.MFDataFunctionDaysTo:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, null);
                    }
                    else
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, int.Parse((string)value));
                    }
                    break;
                case MFDataFunction.MFDataFunctionYear:
                case MFDataFunction.MFDataFunctionYearAndMonth:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeText, null);
                    }
                    else
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeText, ((string)value));
                    }
                    break;
                case MFDataFunction.MFDataFunctionDate:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeDate, null);
                    }
                    else
                    {
                        string[] Pnt = ((string)value).Split('-');
                        DateTime nwvalue = new DateTime(int.Parse(Pnt[0]), int.Parse(Pnt[1]), int.Parse(Pnt[2]));
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeDate, nwvalue);
                    }
                    break;
                default:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(datatype, null);
                    }
                    else
                    {
                        // The default case expects at least six dash-separated unsigned parts:
                        // year, month, day, hour, minute, second. An optional seventh part fills
                        // Fraction, and fewer than six parts throw IndexOutOfRangeException.
                        string[] Pnt = ((string)value).Split('-');
                        Timestamp nwvalue = new TimestampClass();
                        nwvalue.Year = uint.Parse(Pnt[0]);
                        nwvalue.Month = uint.Parse(Pnt[1]);
                        nwvalue.Day = uint.Parse(Pnt[2]);
                        nwvalue.Hour = uint.Parse(Pnt[3]);
                        nwvalue.Minute = uint.Parse(Pnt[4]);
                        nwvalue.Second = uint.Parse(Pnt[5]);
                        if (Pnt.Length > 6)
                        {
                            nwvalue.Fraction = uint.Parse(Pnt[6]);
                        }
                        nCond.TypedValue.SetValue(datatype, nwvalue);
                    }
                    break;
                }
                query.Add(1, nCond);
                break;
            }
        }

        /// <summary>
        /// Converts value into an equality condition whose type follows the status type and inserts
        /// it at the front of query. As in the typed-value helper, raw values are wrapped in a
        /// JValue first. Status types with no case here add no condition.
        /// </summary>
        private static void _StatusValueToQuery(Vault vault, SearchConditions query, ExpressionEx level, MFStatusType statustype, dynamic value)
        {
            if (!(value is Newtonsoft.Json.Linq.JToken)) value = new Newtonsoft.Json.Linq.JValue(value);
            SearchCondition nCond = new SearchConditionClass();
            nCond.ConditionType = MFConditionType.MFConditionTypeEqual;
            nCond.Expression = level.Expression;
            switch (statustype)
            {
            case MFStatusType.MFStatusTypeCheckedOut:
            case MFStatusType.MFStatusTypeDeleted:
            case MFStatusType.MFStatusTypeIsLatestCheckedInVersion:
                /* Boolean */
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, null);
                }
                else
                {
                    nCond.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, (bool)value);
                }
                query.Add(1, nCond);
                break;
            case MFStatusType.MFStatusTypeCheckedOutAt:
            {
                // The split happens before the "empty" check. For the integer functions only the
                // first dash part is used, so "5" and "5-9" both give 5.
                string[] Pnt = ((string)value).Split('-');
                switch (level.Expression.DataStatusValueDataFunction)
                {
                case MFDataFunction.MFDataFunctionMonth:
                case MFDataFunction.MFDataFunctionDaysFrom:
                case MFDataFunction.MFDataFunctionDaysTo:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, null);
                    }
                    else
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, int.Parse(Pnt[0]));
                    }
                    break;
                case MFDataFunction.MFDataFunctionYear:
                case MFDataFunction.MFDataFunctionYearAndMonth:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeText, null);
                    }
                    else
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeText, ((string)value));
                    }
                    break;
                default:
                    if (((string)value) == "empty")
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeDate, null);
                    }
                    else
                    {
                        DateTime nwvalue = new DateTime(int.Parse(Pnt[0]), int.Parse(Pnt[1]), int.Parse(Pnt[2]));
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeDate, nwvalue);
                    }
                    break;
                }
                query.Add(1, nCond);
                break;
            }
			case MFStatusType.MFStatusTypeObjectTypeID:
			{
				if(((string)value) == "empty")
				{
					nCond.TypedValue.SetValue(MFDataType.MFDatatypeLookup, null);
					query.Add(1, nCond);
				}
				else
				{
                    // A value starting with '{' is resolved as an object type GUID to that type's
                    // ID; anything else is cast directly to an integer ID.
                    if (((string)value).IndexOf('{') == 0)
                    {
                        ObjType OT = vault.ObjectTypeOperations.GetObjectType(vault.ObjectTypeOperations.GetObjectTypeIDByGUID((string)value));
                        Lookup nLk = new LookupClass();
                        nLk.Item = OT.ID;
                        nCond.TypedValue.SetValueToLookup(nLk);
                        query.Add(1, nCond);
                    }
                    else
                    {
                        nCond.TypedValue.SetValue(MFDataType.MFDatatypeLookup, (int)value);
                        query.Add(1, nCond);
                    }
				}
				break;
			}
            // These status types are all compared as a lookup holding the value cast to int.
            case MFStatusType.MFStatusTypeCheckedOutTo:
            case MFStatusType.MFStatusTypeObjectID:
            case MFStatusType.MFStatusTypeObjectVersionID:
            case MFStatusType.MFStatusTypeOriginalObjectType:
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(MFDataType.MFDatatypeLookup, null);
                }
                else
                {
                    nCond.TypedValue.SetValue(MFDataType.MFDatatypeLookup, (int)value);
                }
                query.Add(1, nCond);
                break;
            case MFStatusType.MFStatusTypeOriginalObjectID:
                /* Integer */
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, null);
                }
                else
                {
                    nCond.TypedValue.SetValue(MFDataType.MFDatatypeInteger, (int)value);
                }
                query.Add(1, nCond);
                break;
            case MFStatusType.MFStatusTypeExtID:
            case MFStatusType.MFStatusTypeObjectGUID:
            case MFStatusType.MFStatusTypeExtension:
            case MFStatusType.MFStatusTypeOriginalVaultGUID:
                if (((string)value) == "empty")
                {
                    nCond.TypedValue.SetValue(MFDataType.MFDatatypeText, null);
                }
                else
                {
                    nCond.TypedValue.SetValue(MFDataType.MFDatatypeText, ((string)value));
                }
                query.Add(1, nCond);
                break;
            }
        }

        /// <summary>
        /// Builds an unsaved common, normal view under parent; it only exists in the vault once
        /// passed to AddView. parent.ID must already be assigned.
        /// </summary>
        public static View PrepareSubView(View parent, string name)
        {
            View nView = new ViewClass();
            nView.Name = name;
            nView.Common = true;
            nView.HasParent = true;
            nView.Parent = parent.ID;
            nView.ViewType = MFViewType.MFViewTypeNormal;
            return nView;
        }

        /// <summary>
        /// The first condition restricts the view to object type ot; its expression is set to the
        /// object-type status after MFObjectOps.PrepareSearchCondition has run. The second
        /// condition hides deleted objects by requiring the Deleted status to be false.
        /// </summary>
        public static View PrepareViewForObjectType(View parent, string name, ObjType ot)
        {
            View nView = PrepareSubView(parent, name);
            SearchCondition nCond = new SearchConditionClass();
            nCond.ConditionType = MFConditionType.MFConditionTypeEqual;
            MFObjectOps.PrepareSearchCondition(nCond, ot);
            nCond.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeObjectTypeID, null);
            nView.SearchConditions.Add(-1, nCond);

            nCond = new SearchConditionClass();
            nCond.ConditionType = MFConditionType.MFConditionTypeEqual;
            nCond.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, false);
            nCond.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeDeleted, null);
            nView.SearchConditions.Add(-1, nCond);

            return nView;
        }

        /// <summary>
        /// Matches by exact, case-sensitive name only. An existing view with that name is returned
        /// whatever its parent or object type, so repeated calls don't create duplicates. Otherwise
        /// the prepared view is added and the vault's returned View is handed back.
        /// </summary>
        public static View CreateViewForObjectType(Vault vault, Views views, View parent, string name, ObjType ot)
        {
            View nView = MFViewOps.FindViewByName(views, name);
            if (nView != null)
            {
                return nView;
            }

            nView = MFViewOps.PrepareViewForObjectType(parent, name, ot);
            nView = vault.ViewOperations.AddView(nView);
            return nView;
        }

        public static void DeleteView(Vault vault, int id)
        {
            vault.ViewOperations.RemoveView(id);
        }

        public static void DeleteView(Vault vault, View view)
        {
            DeleteView(vault, view.ID);
        }

        /// <summary>
        /// Removes only the first view in views with this name, and does nothing when none matches.
        /// </summary>
        public static void DeleteView(Vault vault, Views views, string name)
        {
            View nView = MFViewOps.FindViewByName(views, name);
            if (nView != null)
            {
                DeleteView(vault, nView);
            }
        }

        public static View GetView(Vault vault, int id)
        {
            return vault.ViewOperations.GetView(id);
        }

        /// <summary>
        /// Linear scan of the 1-based collection; returns the first match or null.
        /// </summary>
        public static View FindViewByID(Views views, int id)
        {
            for (int i = 1; i <= views.Count; i++)
            {
                View nView = views[i];
                if (nView.ID == id)
                {
                    return nView;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear scan by exact, case-sensitive name; the first match wins and null means not
        /// found.
        /// </summary>
        public static View FindViewByName(Views views, string name)
        {
            for (int i = 1; i <= views.Count; i++)
            {
                View nView = views[i];
                if (nView.Name == name)
                {
                    return nView;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the ID-keyed lookup that ViewToQuery uses to climb parent views. Views come from
        /// GetViewsAdmin for userid, and if an ID ever repeated, the later view would replace the
        /// earlier one.
        /// </summary>
        public static Dictionary<int, View> IDDictionary(Vault vault, int userid)
        {
            Views views = vault.ViewOperations.GetViewsAdmin(true, userid);
            Dictionary<int, View> result = new Dictionary<int, View>();
            for (int i = 1; i <= views.Count; i++)
            {
                View nView = views[i];
                result[nView.ID] = nView;
            }
            return result;
        }
    }
}
