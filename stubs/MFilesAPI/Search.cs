// Stand-in for M-Files Server's search: every condition is evaluated against each object's latest version (conditions ANDed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace MFilesAPI
{
    internal static class Search
    {
        public static IEnumerable<ObjectVersion> Objects(Vault v, SearchConditions conditions)
        {
            bool deletedAsked = conditions.Any(c => c.Expression.Type == MFExpressionType.MFExpressionTypeStatusValue && c.Expression.DataStatusValueType == MFStatusType.MFStatusTypeDeleted);
            return v.LatestVersions().Where(ov => (deletedAsked || !ov.Deleted) && conditions.All(c => Matches(v, ov, c)))
                .OrderBy(ov => ov.ObjVer.Type).ThenBy(ov => ov.ObjVer.ID).ToList();
        }

        public static bool MatchesItem(ValueListItem item, SearchConditions conditions) =>
            conditions.All(c => c.Expression.Type != MFExpressionType.MFExpressionTypeValueListItem
                || Compare(new TypedValue { DataType = MFDataType.MFDatatypeLookup, Value = item.HasOwner ? new Lookup { Item = item.OwnerID } : null }, c));

        public static bool Matches(Vault v, ObjectVersion ov, SearchCondition c)
        {
            var e = c.Expression;
            switch (e.Type)
            {
                case MFExpressionType.MFExpressionTypePermissions:
                    return v.IsVisibleTo(ov, c.TypedValue.GetLookupID());
                case MFExpressionType.MFExpressionTypeAnyField:
                    // Only property values are compared, whereas an M-Files any-field search also
                    // looks into file contents when full-text search is on.
                    return ov.Properties.Any(p => Compare(p.TypedValue, c));
                case MFExpressionType.MFExpressionTypeFileValue:
                    if (e.DataFileValueType == MFFileValueType.MFFileValueTypeHasFiles)
                        return Compare(new TypedValue { DataType = MFDataType.MFDatatypeBoolean, Value = ov.Files.Count > 0 }, c);
                    return ov.Files.Any(f => Compare(new TypedValue { DataType = MFDataType.MFDatatypeText, Value = f.Title + "." + f.Extension }, c));
                case MFExpressionType.MFExpressionTypeUninitialized:
                case MFExpressionType.MFExpressionTypeValueListItem:
                    return true;
            }
            return Compare(Value(v, ov, e), c);
        }

        // The value an expression reads from an object version, after the expression's data function.
        public static TypedValue Value(Vault v, ObjectVersion ov, Expression e)
        {
            switch (e.Type)
            {
                case MFExpressionType.MFExpressionTypePropertyValue:
                    var pv = ov.Properties.SearchForProperty(e.DataPropertyValuePropertyDef);
                    var type = v.PropertyDefs.FirstOrDefault(p => p.PropertyDef.ID == e.DataPropertyValuePropertyDef)?.PropertyDef.DataType ?? pv?.TypedValue.DataType ?? MFDataType.MFDatatypeText;
                    return Function(new TypedValue { DataType = type, Value = pv?.TypedValue.Value }, e.DataPropertyValueDataFunction);
                case MFExpressionType.MFExpressionTypeTypedValue:
                    var lookups = new Lookups();
                    foreach (PropertyValue p in ov.Properties)
                        if (v.PropertyDefs.Any(d => d.PropertyDef.ID == p.PropertyDef && d.PropertyDef.ValueList == e.DataTypedValueValueList && d.PropertyDef.BasedOnValueList))
                            foreach (Lookup l in p.TypedValue.GetValueAsLookups()) lookups.Add(-1, l);
                    return new TypedValue { DataType = MFDataType.MFDatatypeMultiSelectLookup, Value = lookups.Count > 0 ? lookups : null };
                case MFExpressionType.MFExpressionTypeObjectIDSegment:
                    return new TypedValue { DataType = MFDataType.MFDatatypeInteger, Value = ov.ObjVer.ID / Math.Max(1, e.DataObjectIDSegmentSegmentSize) };
                case MFExpressionType.MFExpressionTypeStatusValue:
                    switch (e.DataStatusValueType)
                    {
                        case MFStatusType.MFStatusTypeObjectTypeID: return new TypedValue { DataType = MFDataType.MFDatatypeLookup, Value = new Lookup { Item = ov.ObjVer.Type } };
                        case MFStatusType.MFStatusTypeObjectID: return new TypedValue { DataType = MFDataType.MFDatatypeInteger, Value = ov.ObjVer.ID };
                        case MFStatusType.MFStatusTypeObjectVersionID: return new TypedValue { DataType = MFDataType.MFDatatypeInteger, Value = ov.ObjVer.Version };
                        case MFStatusType.MFStatusTypeDeleted: return new TypedValue { DataType = MFDataType.MFDatatypeBoolean, Value = ov.Deleted };
                        case MFStatusType.MFStatusTypeCheckedOut: return new TypedValue { DataType = MFDataType.MFDatatypeBoolean, Value = ov.ObjectCheckedOut };
                        case MFStatusType.MFStatusTypeIsLatestCheckedInVersion: return new TypedValue { DataType = MFDataType.MFDatatypeBoolean, Value = !ov.ObjectCheckedOut };
                        case MFStatusType.MFStatusTypeCheckedOutTo: return new TypedValue { DataType = MFDataType.MFDatatypeLookup, Value = ov.ObjectCheckedOut ? new Lookup { Item = ov.CheckedOutTo } : null };
                        case MFStatusType.MFStatusTypeObjectGUID: return new TypedValue { DataType = MFDataType.MFDatatypeText, Value = ov.ObjectGUID };
                        case MFStatusType.MFStatusTypeExtension: return new TypedValue { DataType = MFDataType.MFDatatypeText, Value = ov.Files.FirstOrDefault()?.Extension };
                    }
                    break;
            }
            return new TypedValue { DataType = MFDataType.MFDatatypeText };
        }

        private static TypedValue Function(TypedValue tv, MFDataFunction f)
        {
            if (!(tv.Value is DateTime d) || f == MFDataFunction.MFDataFunctionNoOp) return tv;
            switch (f)
            {
                case MFDataFunction.MFDataFunctionDate: return new TypedValue { DataType = MFDataType.MFDatatypeDate, Value = d.Date };
                case MFDataFunction.MFDataFunctionYear: return new TypedValue { DataType = MFDataType.MFDatatypeText, Value = d.ToString("yyyy") };
                case MFDataFunction.MFDataFunctionYearAndMonth: return new TypedValue { DataType = MFDataType.MFDatatypeText, Value = d.ToString("yyyy-MM") };
                case MFDataFunction.MFDataFunctionMonth: return new TypedValue { DataType = MFDataType.MFDatatypeInteger, Value = d.Month };
                case MFDataFunction.MFDataFunctionDaysFrom: return new TypedValue { DataType = MFDataType.MFDatatypeInteger, Value = (int)(DateTime.Today - d.Date).TotalDays };
                default: return new TypedValue { DataType = MFDataType.MFDatatypeInteger, Value = (int)(d.Date - DateTime.Today).TotalDays };
            }
        }

        private static IEnumerable<int> Ids(object value) =>
            value is Lookup l ? new[] { l.Item } : value is Lookups ls ? ls.Select(x => x.Item) : value is IConvertible && !(value is string) && !(value is DateTime) ? new[] { Convert.ToInt32(value) } : Enumerable.Empty<int>();

        // Compares an object's value with the condition's value by the condition type.
        public static bool Compare(TypedValue value, SearchCondition c)
        {
            var type = c.ConditionType;
            var want = c.TypedValue.Value;
            bool negate = type == MFConditionType.MFConditionTypeNotEqual || type == MFConditionType.MFConditionTypeDoesNotContain
                || type == MFConditionType.MFConditionTypeDoesNotStartWith || type == MFConditionType.MFConditionTypeDoesNotMatchWildcardPattern
                || type == MFConditionType.MFConditionTypeDoesNotContainAnyBitwise;
            bool empty = value.IsNULL() || (value.Value is string s0 && s0.Length == 0);
            if (want == null || (want is Lookups wl && wl.Count == 0)) return empty != negate;
            if (empty) return negate;

            bool result;
            if (want is Lookup || want is Lookups || want is int[])
            {
                var wanted = want is int[] a ? a : Ids(want).ToArray();
                result = Ids(value.Value).Any(wanted.Contains);
            }
            else if (value.Value is Lookup || value.Value is Lookups)
                result = Ids(value.Value).Contains(Convert.ToInt32(want));
            else if (want is bool b)
                result = Convert.ToBoolean(value.Value) == b;
            else if (want is DateTime wd && value.Value is DateTime vd)
                result = Order(c.TypedValue.DataType == MFDataType.MFDatatypeDate ? vd.Date.CompareTo(wd.Date) : vd.CompareTo(wd), type);
            else if (want is string ws)
            {
                string vs = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                switch (type)
                {
                    case MFConditionType.MFConditionTypeContains: case MFConditionType.MFConditionTypeDoesNotContain:
                        result = vs.IndexOf(ws, StringComparison.OrdinalIgnoreCase) >= 0; break;
                    case MFConditionType.MFConditionTypeStartsWith: case MFConditionType.MFConditionTypeDoesNotStartWith:
                        result = vs.StartsWith(ws, StringComparison.OrdinalIgnoreCase); break;
                    case MFConditionType.MFConditionTypeStartsWithAtWordBoundary:
                        result = Regex.IsMatch(vs, @"\b" + Regex.Escape(ws), RegexOptions.IgnoreCase); break;
                    case MFConditionType.MFConditionTypeMatchesWildcardPattern: case MFConditionType.MFConditionTypeDoesNotMatchWildcardPattern:
                        result = Regex.IsMatch(vs, "^" + Regex.Escape(ws).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase); break;
                    default:
                        result = Order(string.Compare(vs, ws, StringComparison.OrdinalIgnoreCase), type); break;
                }
                return result != negate;
            }
            else if (type == MFConditionType.MFConditionTypeContainsAnyBitwise || type == MFConditionType.MFConditionTypeDoesNotContainAnyBitwise)
                result = (Convert.ToInt64(value.Value) & Convert.ToInt64(want)) != 0;
            else
                result = Order(Convert.ToDouble(value.Value, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(want, CultureInfo.InvariantCulture)), type);
            return result != negate;
        }

        private static bool Order(int cmp, MFConditionType type)
        {
            switch (type)
            {
                case MFConditionType.MFConditionTypeLessThan: return cmp < 0;
                case MFConditionType.MFConditionTypeLessThanOrEqual: return cmp <= 0;
                case MFConditionType.MFConditionTypeGreaterThan: return cmp > 0;
                case MFConditionType.MFConditionTypeGreaterThanOrEqual: return cmp >= 0;
                default: return cmp == 0;
            }
        }

        // The folders of a view level: the distinct values its expression reads from the matching objects.
        public static FolderNameListing Folders(Vault v, ExpressionEx level, SearchConditions conditions)
        {
            var folders = new Dictionary<string, TypedValue>();
            var e = level.Expression;
            int valueList = e.Type == MFExpressionType.MFExpressionTypeTypedValue ? e.DataTypedValueValueList
                : e.Type == MFExpressionType.MFExpressionTypePropertyValue ? v.PropertyDefs.FirstOrDefault(p => p.PropertyDef.ID == e.DataPropertyValuePropertyDef)?.PropertyDef.ValueList ?? -1 : -1;
            foreach (var ov in Objects(v, conditions))
            {
                var tv = Value(v, ov, e);
                if (tv.IsNULL())
                {
                    if (level.ShowNULLFolder) folders["null"] = new TypedValue { DataType = tv.DataType };
                    continue;
                }
                if (tv.Value is Lookup || tv.Value is Lookups)
                {
                    foreach (Lookup l in tv.GetValueAsLookups())
                    {
                        var one = new TypedValue { DataType = MFDataType.MFDatatypeLookup, Value = new Lookup { Item = l.Item } };
                        one.DisplayValue = e.Type == MFExpressionType.MFExpressionTypeStatusValue ? v.FindObjectType(l.Item).ObjectType.NamePlural : v.DisplayValue(one, valueList);
                        folders["l" + l.Item] = one;
                    }
                    continue;
                }
                tv.DisplayValue = v.DisplayValue(tv, valueList);
                folders["v" + tv.DisplayValue] = tv;
            }
            var result = new FolderNameListing();
            foreach (var f in folders.Values.OrderBy(f => f.DisplayValue ?? "")) result.Add(-1, f);
            return result;
        }
    }
}
