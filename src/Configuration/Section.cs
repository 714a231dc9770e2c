/*
 * Abstract base for configuration sections: subclasses supply identity, title, tooltip, collapsed
 * state and key-based lookup of properties and nested subsections, while the base keeps only the
 * Enabled flag.
 */
using System;
using System.Runtime.Serialization;

namespace RensaZo.Configuration
{
    [DataContract]
    public abstract class Section
    {
        [DataMember(Order = 0)]
        public bool Enabled = true;

        protected Section()
        {
        }

        public abstract string GetIdentifier();
        public abstract string GetTitle();
        public abstract string GetTooltip();
        public abstract bool IsCollapsed();
        public abstract string[] GetProperties();
        public abstract DefaultProp GetProperty(string key);
        public abstract string[] GetSubSections();
        public abstract Section GetSubSection(string key);

        /// <summary>
        /// Returns the same constant for every subclass, since it is not virtual.
        /// </summary>
        public String GetPrefix()
        {
            return "RensaZo.Section";
        }
    }

    [DataContract]
    public class DefaultProp
    {
        [DataMember]
        public bool Enabled = true;

        public DefaultProp()
        {
        }
    }
}
