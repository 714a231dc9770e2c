/*
 * Declares the data-contract classes that describe custom symbol tags, object relation properties
 * and process defaults in the RensaZo configuration. SymbolTags holds one array per value kind
 * (boolean, integer, real number, single-line text, multi-line text, formatted text and value
 * list) plus a list of categories. Each tag class carries a name, a UseWithAllSymbols flag,
 * localized display names and a category string. Integer, number and the three text kinds also
 * have their own enumeration-value class with per-language display texts. Every array field starts
 * as an empty array rather than null when an instance is constructed in code. SymbolTagReference
 * compares by name, which is how Symbol in the companion file matches its tag lists.
 */
using MFiles.VAF;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.JsonAdaptor;
using MFiles.VAF.Extensions;
using MFilesAPI;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace RensaZo.Configuration
{
    #region Custom Symbol Tags

    /// <summary>
    /// Refers to a custom tag by name only; Symbol keeps a list of these and compares them element
    /// by element.
    /// </summary>
    [DataContract]
    public class SymbolTagReference
    {
        // Tag name.
        [DataMember()]
        public string Name = "";

        /// <summary>
        /// Equality is by Name. Against another SymbolTagReference it compares the two names.
        /// Against anything else it calls string.Equals(object), so a reference named "Risk" also
        /// equals the plain string "Risk", but it never equals a non-string object. Name starts as
        /// an empty string, so two new instances are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            SymbolTagReference tag = obj as SymbolTagReference;
            if (tag != null)
            {
                return this.Name.Equals(tag.Name);
            }
            return this.Name.Equals(obj);
        }
    }

    /// <summary>
    /// Container for all custom tag definitions, grouped by value kind. A tag's Category is a plain
    /// string, not a link to an entry of Categories.
    /// </summary>
    [DataContract]
    public class SymbolTags
    {
        // Structured metadata.
        [DataMember]
        public BooleanSymbolTag[] Boolean = new BooleanSymbolTag[0];

        [DataMember]
        public IntegerSymbolTag[] Integer = new IntegerSymbolTag[0];

        [DataMember]
        public NumberSymbolTag[] RealNumber = new NumberSymbolTag[0];

        [DataMember]
        public StringSLSymbolTag[] StringSingleLine = new StringSLSymbolTag[0];

        [DataMember]
        public StringMLSymbolTag[] StringMultiLine = new StringMLSymbolTag[0];

        [DataMember]
        public FTextSymbolTag[] FormattedText = new FTextSymbolTag[0];

        [DataMember]
        public ValueListSymbolTag[] ValueList = new ValueListSymbolTag[0];

        [DataMember]
        public SymbolTagCategory[] Categories = new SymbolTagCategory[0];
    }

    /// <summary>
    /// Boolean tag definition. Unlike the other kinds, its default value is true, and it has no
    /// enumeration values.
    /// </summary>
    [DataContract]
    public class BooleanSymbolTag
    {
        [DataMember]
        public string Name;

        [DataMember]
        public bool UseWithAllSymbols = false;

        [DataMember]
        public SymbolTagName[] DisplayNames = new SymbolTagName[0];

        [DataMember]
        public string Category = "";

        [DataMember]
        public bool DefaultValue = true;
    }

    [DataContract]
    public class IntegerSymbolTag
    {
        [DataMember]
        public string Name;
        [DataMember]
        public int DefaultValue = 0;
        [DataMember]
        public bool UseWithAllSymbols = false;
        [DataMember]
        public SymbolTagName[] DisplayNames = new SymbolTagName[0];
        [DataMember]
        public string Category = "";
        /// <summary>
        /// Optional fixed choices for the tag; each entry pairs an integer with per-language
        /// display texts.
        /// </summary>
        [DataMember]
        public IntegerSymbolTagEnumValue[] EnumerationValues = new IntegerSymbolTagEnumValue[0];
    }

    [DataContract]
    public class NumberSymbolTag
    {
        [DataMember]
        public string Name;
        [DataMember]
        public double DefaultValue = 0;
        [DataMember]
        public bool UseWithAllSymbols = false;
        [DataMember]
        public SymbolTagName[] DisplayNames = new SymbolTagName[0];
        [DataMember]
        public string Category = "";
        /// <summary>
        /// Decimal places stored with the tag definition, 2 unless configured. It sits beside
        /// DefaultValue, which is kept as a full double.
        /// </summary>
        [DataMember]
        public int Decimals = 2;
        [DataMember]
        public NumberSymbolTagEnumValue[] EnumerationValues = new NumberSymbolTagEnumValue[0];
    }

    [DataContract]
    public class StringSLSymbolTag
    {
        [DataMember]
        public string Name;
        /// <summary>
        /// The editor attribute supplies an empty default, but the field has no initializer, so an
        /// instance created in code starts with null here. FTextSymbolTag, by contrast, initializes
        /// its default to an empty string.
        /// </summary>
        [DataMember]
        [TextEditor(DefaultValue = "")]
        public string DefaultValue;
        [DataMember]
        public bool UseWithAllSymbols = false;
        [DataMember]
        public SymbolTagName[] DisplayNames = new SymbolTagName[0];
        [DataMember]
        public string Category = "";
        /// <summary>
        /// Maximum length stored with the tag definition, 128 by default. This class does not
        /// compare DefaultValue or enumeration values against it.
        /// </summary>
        [DataMember]
        public int MaxLength = 128;
        [DataMember]
        public StringSLSymbolTagEnumValue[] EnumerationValues = new StringSLSymbolTagEnumValue[0];
    }

    [DataContract]
    public class StringMLSymbolTag
    {
        [DataMember]
        public string Name;
        /// <summary>
        /// Edited with the multi-line editor, as are this tag's enumeration values, whose display
        /// texts use the ML variant.
        /// </summary>
        [DataMember]
        [MultilineTextEditor(DefaultValue = "")]
        public string DefaultValue;
        [DataMember]
        public bool UseWithAllSymbols = false;
        [DataMember]
        public SymbolTagName[] DisplayNames = new SymbolTagName[0];
        [DataMember]
        public string Category = "";
        [DataMember]
        public StringMLSymbolTagEnumValue[] EnumerationValues = new StringMLSymbolTagEnumValue[0];
    }

    [DataContract]
    public class FTextSymbolTag
    {
        [DataMember]
        public string Name;
        [DataMember]
        public bool UseWithAllSymbols = false;
        [DataMember]
        public SymbolTagName[] DisplayNames = new SymbolTagName[0];
        [DataMember]
        public string Category = "";
        [DataMember]
        [MultilineTextEditor(DefaultValue = "")]
        public string DefaultValue = "";
        [DataMember]
        public FTextSymbolTagEnumValue[] EnumerationValues = new FTextSymbolTagEnumValue[0];
    }

    /// <summary>
    /// Value-list tag. In place of a default value and enumeration values, it carries the
    /// identifier of a value list.
    /// </summary>
    [DataContract]
    public class ValueListSymbolTag
    {
        [DataMember]
        public string Name;
        /// <summary>
        /// AllowObjTypes lets the configuration editor offer object types as well as value lists.
        /// </summary>
        [DataMember]
        [MFValueList(AllowObjTypes = true)]
        public MFIdentifier ValueList;
        [DataMember]
        public bool UseWithAllSymbols = false;
        [DataMember]
        public SymbolTagName[] DisplayNames = new SymbolTagName[0];
        [DataMember]
        public string Category = "";
    }

    /// <summary>
    /// One localized display name of a tag. Language defaults to "en", so an entry with only Name
    /// set is stored with language "en".
    /// </summary>
    [DataContract]
    public class SymbolTagName
    {
        // Name of the tag on the given language
        [DataMember]
        public string Name;

        // Language.
        [DataMember]
        public string Language = "en";
    }

    [DataContract]
    public class SymbolTagCategory
    {
        [DataMember]
        public string Name;
        [DataMember]
        public SymbolTagCategoryName[] DisplayNames = new SymbolTagCategoryName[0];
    }

    /// <summary>
    /// Localized category name. Unlike SymbolTagName, Language has no default and stays null unless
    /// set.
    /// </summary>
    [DataContract]
    public class SymbolTagCategoryName
    {
        // Name of the tag on the given language
        [DataMember]
        public string Language;
        [DataMember]
        public string Name;
    }

    [DataContract]
    public class SymbolTagEnumerationValue
    {
        [DataMember]
        public string Name;
        [DataMember]
        public SymbolTagEnumerationDisplayValue[] DisplayValues = new SymbolTagEnumerationDisplayValue[0];
    }

    [DataContract]
    public class SymbolTagEnumerationDisplayValue
    {
        [DataMember]
        public string Language;
        [DataMember]
        public string Value;
    }

    /// <summary>
    /// Enumeration entry for integer tags. The integer, real-number and single-line kinds all use
    /// SymbolTagEnumDisplayValue for their display texts.
    /// </summary>
    [DataContract]
    public class IntegerSymbolTagEnumValue
    {
        [DataMember]
        public int Value;
        [DataMember]
        public SymbolTagEnumDisplayValue[] DisplayValues = new SymbolTagEnumDisplayValue[0];
    }

    [DataContract]
    public class NumberSymbolTagEnumValue
    {
        [DataMember]
        public double Value;
        [DataMember]
        public SymbolTagEnumDisplayValue[] DisplayValues = new SymbolTagEnumDisplayValue[0];
    }

    [DataContract]
    public class StringSLSymbolTagEnumValue
    {
        [DataMember]
        [TextEditor()]
        public string Value;
        [DataMember]
        public SymbolTagEnumDisplayValue[] DisplayValues = new SymbolTagEnumDisplayValue[0];
    }

    /// <summary>
    /// Enumeration entry for multi-line tags. It and the formatted-text entry use
    /// SymbolTagEnumDisplayValueML, so display texts are edited across several lines.
    /// </summary>
    [DataContract]
    public class StringMLSymbolTagEnumValue
    {
        [DataMember]
        [MultilineTextEditor(DefaultValue = "")]
        public string Value;
        [DataMember]
        public SymbolTagEnumDisplayValueML[] DisplayValues = new SymbolTagEnumDisplayValueML[0];
    }

    [DataContract]
    public class FTextSymbolTagEnumValue
    {
        [DataMember]
        [MultilineTextEditor(DefaultValue = "")]
        public string Value;
        [DataMember]
        public SymbolTagEnumDisplayValueML[] DisplayValues = new SymbolTagEnumDisplayValueML[0];
    }

    [DataContract]
    public class SymbolTagEnumDisplayValue
    {
        [DataMember]
        public string Language;
        [DataMember]
        [TextEditor()]
        public string Value;
    }

    [DataContract]
    public class SymbolTagEnumDisplayValueML
    {
        [DataMember]
        public string Language;
        [DataMember]
        [MultilineTextEditor(DefaultValue = "")]
        public string Value;
    }
    #endregion

    /// <summary>
    /// Lists object type and property definition pairs. Both identifiers are marked AllowEmpty =
    /// false, so the configuration editor requires each one to be chosen.
    /// </summary>
    [DataContract]
    public class ObjectRelations
    {
        [DataMember()]
        public ObjectRelationProperty[] RelationProperties = new ObjectRelationProperty[0];
    }

    [DataContract]
    public class ObjectRelationProperty
    {
        [DataMember()]
        [MFiles.VAF.Configuration.MFObjType(AllowEmpty = false)]
        public MFIdentifier ObjectType;

        [DataMember()]
        [MFiles.VAF.Configuration.MFPropertyDef(AllowEmpty = false)]
        public MFIdentifier PropertyDef;
    }

    /// <summary>
    /// Settings for new processes: an Enabled switch plus default objects and metadata. The objects
    /// and metadata are created with the instance, so they are non-null unless set to null.
    /// </summary>
    [DataContract]
    public class Defaults
    {
        [DataMember]
        public bool Enabled;

        // Default objects for new diagrams.
        [DataMember]
        public DefaultObjects Objects = new DefaultObjects();

        [DataMember]
        public DefaultsMetadata Metadata = new DefaultsMetadata();
    }
}
