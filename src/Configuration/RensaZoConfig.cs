/*
 * Defines serializable configuration data for tabs, home view tabs, object-class views and web
 * content, which the M-Files VAF configuration editor attributes make editable. HomeTab holds the
 * fields common to all tabs. HomeViewTab adds view-related flags and can copy itself, while
 * WorkflowViewTab and ObjectClassViewTab add nothing. ObjectClassView ties object types and
 * classes to a list of tabs.
 */
using System;
using MFiles.VAF.Configuration;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RensaZo.Configuration
{
	[DataContract]
	public class ObjectClassView {

		/// <summary>
		/// Array fields start as empty arrays rather than null when built in code, and AllowEmpty
		/// lets the editor accept no selection.
		/// </summary>
		[DataMember]
		[MFObjType(Required = false, AllowEmpty = true)]
		public MFIdentifier[] ObjectTypes = new MFIdentifier[0];

		[DataMember]
		[MFClass(Required = false, AllowEmpty = true)]
		public MFIdentifier[] Classes = new MFIdentifier[0];

		[DataMember]
		public ObjectClassViewTab[] Tabs = new ObjectClassViewTab[0];

	}

	[DataContract]
	public class HomeViewTab : HomeTab
	{
		[DataMember(Order = 20)]
		[JsonConfEditor(Label = "Show On Selection Of View")]
		public bool ShowOnSelection = false;

		[DataMember(Order = 21)]
		[JsonConfEditor(Label = "Persistent")]
		public bool Static = false;

		[DataMember(Order = 23)]
		[JsonConfEditor(Label = "Close After View Navigation")]
		public bool CloseAfterViewNavigation = false;

		/// <summary>
		/// Builds a new instance field by field, so any field added to HomeTab or HomeViewTab must
		/// also be added here or it is lost in the copy. The VisibleFor array is shared with the
		/// original, not cloned.
		/// </summary>
		public virtual HomeViewTab Copy()
		{
			return new HomeViewTab
			{
				Name = Name,
				ID = ID,
				Focus = Focus,
				SVG = SVG,
				SVGInteractive = SVGInteractive,
				Lazy = Lazy,
				ShowOnSelection = ShowOnSelection,
				Static = Static,
				CloseAfterViewNavigation = CloseAfterViewNavigation,
				VisibleFor = VisibleFor
			};
		}
	}

	[DataContract]
	public class WorkflowViewTab : HomeTab {

	}

	[DataContract]
	public class ObjectClassViewTab : HomeTab
	{

	}

	[DataContract]
	public class HomeTab
	{

		[DataMember(Order = 1)]
		public string Name = null;

		[DataMember(Order = 3)]
		[TextEditor(Label = "ID or GUID", HelpText = "Object-ID or GUID. GUID is required for correct vault replication.\r\n You can find an object's GUID with the 'Get Hyperlink' function on any object in you vault. Click hyperlink to clipboard and copy the last key after 'object='. \r\n\r\nIf you use GUID, you do not need to specify ObjType.\r\n\r\nExample Id: 71, Example GUID: A46C165D-42D2-491D-A9AB-42B6266A45EA")]
		public string ID = null;

		[DataMember(Order = 10)]
		public bool Focus = false;

		[DataMember(Order = 11)]
		public bool SVG = false;

		[DataMember(Order = 12)]
		public bool SVGInteractive = false;

		[DataMember(Order = 13)]
		public bool Lazy = false;

		/// <summary>
		/// Order 4 places VisibleFor after ID and before the flags at orders 10 to 13.
		/// </summary>
		[DataMember(Order = 4)]
		[MFUserGroup(AllowEmpty = true)]
		[JsonConfEditor(Label = "Visible For")]
		public MFIdentifier[] VisibleFor = new MFIdentifier[0];
	}

	[DataContract]
	public class WebContent
	{
		[DataMember]
		public bool Focus = false;

		[DataMember]
		public string Name = "";

		[DataMember]
		public string URL = "";
	}
}
