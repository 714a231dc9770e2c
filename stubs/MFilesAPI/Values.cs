// Stand-in for the M-Files API value types: typed values, lookups, timestamps, property values, search conditions and expressions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MFilesAPI
{
    public class Lookup
    {
        public int Item { get; set; }
        public int ObjectType { get; set; }
        public int Version { get; set; } = -1;
        public string DisplayValue { get; set; }
        public bool Deleted { get; set; }
    }
    public class LookupClass : Lookup { }

    public class Timestamp
    {
        public uint Year { get; set; }
        public uint Month { get; set; }
        public uint Day { get; set; }
        public uint Hour { get; set; }
        public uint Minute { get; set; }
        public uint Second { get; set; }
        public uint Fraction { get; set; }
    }
    public class TimestampClass : Timestamp { }

    public class TypedValue
    {
        public MFDataType DataType { get; set; }
        // Dates, times and timestamps are kept as DateTime, lookups as Lookup and Lookups.
        public object Value { get; set; }
        [JsonIgnore] public string DisplayValue { get; set; }

        public void SetValue(MFDataType dataType, object value)
        {
            DataType = dataType;
            Value = Normalize(dataType, value);
        }

        public void SetValueToLookup(Lookup lookup) => SetValue(MFDataType.MFDatatypeLookup, lookup);
        public void SetValueToMultiSelectLookup(Lookups lookups) => SetValue(MFDataType.MFDatatypeMultiSelectLookup, lookups);
        public void SetValueToNULL(MFDataType dataType) => SetValue(dataType, null);
        public bool IsNULL() => Value == null || (Value is Lookups l && l.Count == 0);
        public bool IsUninitialized() => DataType == MFDataType.MFDatatypeUninitialized;

        public Lookup GetValueAsLookup() => Value as Lookup ?? (Value is Lookups l && l.Count > 0 ? l[1] : null);
        public Lookups GetValueAsLookups()
        {
            if (Value is Lookups l) return l;
            var result = new Lookups();
            if (Value is Lookup one) result.Add(-1, one);
            return result;
        }
        public int GetLookupID() => GetValueAsLookup()?.Item ?? -1;

        public Timestamp GetValueAsTimestamp()
        {
            if (!(Value is DateTime d)) return null;
            return new Timestamp { Year = (uint)d.Year, Month = (uint)d.Month, Day = (uint)d.Day, Hour = (uint)d.Hour, Minute = (uint)d.Minute, Second = (uint)d.Second, Fraction = (uint)(d.Millisecond * 1000000) };
        }

        public void CloneFrom(TypedValue other)
        {
            DataType = other.DataType;
            Value = other.Value;
            DisplayValue = other.DisplayValue;
        }

        public TypedValue Clone() => new TypedValue { DataType = DataType, Value = Value, DisplayValue = DisplayValue };

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context) => Value = Normalize(DataType, Value);

        // Brings a value given as JSON, COM-style object or number to the form kept for its data type.
        public static object Normalize(MFDataType type, object value)
        {
            if (value == null || (value is JValue jv && jv.Value == null)) return null;
            if (value is JValue v) value = v.Value;
            switch (type)
            {
                case MFDataType.MFDatatypeText:
                case MFDataType.MFDatatypeMultiLineText:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                case MFDataType.MFDatatypeInteger:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case MFDataType.MFDatatypeInteger64:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case MFDataType.MFDatatypeFloating:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case MFDataType.MFDatatypeBoolean:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case MFDataType.MFDatatypeDate:
                case MFDataType.MFDatatypeTime:
                case MFDataType.MFDatatypeTimestamp:
                    if (value is Timestamp ts)
                        return new DateTime((int)ts.Year, (int)Math.Max(1, ts.Month), (int)Math.Max(1, ts.Day), (int)ts.Hour, (int)ts.Minute, (int)ts.Second, (int)(ts.Fraction / 1000000));
                    return value is DateTime ? value : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                case MFDataType.MFDatatypeLookup:
                    return ToLookup(value);
                case MFDataType.MFDatatypeMultiSelectLookup:
                    if (value is Lookups) return value;
                    var lookups = new Lookups();
                    IEnumerable<object> list = value is JArray ja ? ja.Cast<object>() : value is System.Collections.IEnumerable e ? e.Cast<object>() : new[] { value };
                    foreach (var item in list) lookups.Add(-1, ToLookup(item));
                    return lookups;
            }
            return value;
        }

        private static Lookup ToLookup(object value)
        {
            if (value is Lookup l) return l;
            if (value is JObject o) return o.ToObject<Lookup>();
            if (value is JValue v) value = v.Value;
            return new Lookup { Item = Convert.ToInt32(value, CultureInfo.InvariantCulture) };
        }
    }

    public class PropertyValue
    {
        public int PropertyDef { get; set; }
        public TypedValue TypedValue { get; set; } = new TypedValue();
        [JsonIgnore] public TypedValue Value { get => TypedValue; set => TypedValue = value; }
        public PropertyValue Clone() => new PropertyValue { PropertyDef = PropertyDef, TypedValue = TypedValue.Clone() };
    }
    public class PropertyValueClass : PropertyValue { }

    public class PropertyDefOrObjectType
    {
        public int ID { get; set; }
        public bool PropertyDef { get; set; }
    }

    public class Expression
    {
        // read last from JSON, after the data members whose setters also set it
        [JsonProperty(Order = 1000)] public MFExpressionType Type { get; set; }
        private int propertyDef, valueList, segmentSize;
        private MFStatusType statusType;
        private MFFileValueType fileValueType;

        public int DataPropertyValuePropertyDef { get => propertyDef; set { propertyDef = value; Type = MFExpressionType.MFExpressionTypePropertyValue; } }
        public MFDataFunction DataPropertyValueDataFunction { get; set; }
        public MFStatusType DataStatusValueType { get => statusType; set { statusType = value; Type = MFExpressionType.MFExpressionTypeStatusValue; } }
        public MFDataFunction DataStatusValueDataFunction { get; set; }
        public int DataTypedValueValueList { get => valueList; set { valueList = value; Type = MFExpressionType.MFExpressionTypeTypedValue; } }
        public MFDataType DataTypedValueDatatype { get; set; }
        public MFDataFunction DataTypedValueDataFunction { get; set; }
        public MFFileValueType DataFileValueType { get => fileValueType; set { fileValueType = value; Type = MFExpressionType.MFExpressionTypeFileValue; } }
        public int DataObjectIDSegmentSegmentSize { get => segmentSize; set { segmentSize = value; Type = MFExpressionType.MFExpressionTypeObjectIDSegment; } }
        public MFPermissionsExpressionType DataPermissionsType { get; set; }
        public MFValueListItemPropertyDef DataValueListItemPropertyDef { get; set; }
        public PropertyDefOrObjectTypes IndirectionLevels { get; set; } = new PropertyDefOrObjectTypes();

        /// <summary>
        /// In this stub, dataFunctionCall is ignored, so only the status type is kept; the M-Files
        /// API also applies the given data function to the status value.
        /// </summary>
        public void SetStatusValueExpression(MFStatusType type, object dataFunctionCall) => DataStatusValueType = type;
        /// <summary>
        /// In this stub, behavior and dataFunctionCall are ignored, so the expression keeps only
        /// the property def; the M-Files API also applies the parent-child behavior and the data
        /// function.
        /// </summary>
        public void SetPropertyValueExpression(int propertyDef, MFParentChildBehavior behavior, object dataFunctionCall) => DataPropertyValuePropertyDef = propertyDef;
        public void SetPermissionExpression(MFPermissionsExpressionType type) { DataPermissionsType = type; Type = MFExpressionType.MFExpressionTypePermissions; }
        /// <summary>
        /// In this stub, behavior and dataFunctionCall are ignored; the M-Files API applies both to
        /// the value list item expression.
        /// </summary>
        public void SetValueListItemExpression(MFValueListItemPropertyDef property, MFParentChildBehavior behavior, object dataFunctionCall) { DataValueListItemPropertyDef = property; Type = MFExpressionType.MFExpressionTypeValueListItem; }
    }
    public class ExpressionClass : Expression { }

    public class SearchCondition
    {
        public MFConditionType ConditionType { get; set; }
        public Expression Expression { get; set; } = new Expression();
        public TypedValue TypedValue { get; set; } = new TypedValue();
        public SearchCondition Clone() => Vault.Copy(this);
    }
    public class SearchConditionClass : SearchCondition { }

    public class ExpressionEx
    {
        public Expression Expression { get; set; } = new Expression();
        public SearchConditions Conditions { get; set; } = new SearchConditions();
        public bool ShowNULLFolder { get; set; }
        public bool ShowNULLFolderContentsOnThisLevel { get; set; }
        public string NULLFolderName { get; set; } = "";
        public bool ShowEmptyFolders { get; set; }
        public int ObjectTypeToGroupBy { get; set; } = -1;
        public bool ShowMatchingObjectsOnThisLevel { get; set; }
    }

    public class FolderDef
    {
        public MFFolderDefType FolderDefType { get; set; }
        public int View { get; set; }
        public TypedValue PropertyFolder { get; set; } = new TypedValue();
    }

    public class ViewLocation
    {
        public bool Overlapping { get; set; }
        public TypedValue OverlappedFolder { get; set; } = new TypedValue();
        public FolderDefs ParentFolder { get; set; } = new FolderDefs();
    }

    public class View
    {
        public int ID { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }
        public bool Common { get; set; }
        public bool Visible { get; set; } = true;
        public bool HasParent { get; set; }
        public int Parent { get; set; }
        public MFViewType ViewType { get; set; }
        public ExpressionExs Levels { get; set; } = new ExpressionExs();
        public SearchConditions SearchConditions { get; set; } = new SearchConditions();
        public ViewLocation ViewLocation { get; set; } = new ViewLocation();
    }
    public class ViewClass : View { }
}
