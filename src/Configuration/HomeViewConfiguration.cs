using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Home View Configurations.
    /// </summary>
    [DataContract]
    public class HomeViewConfiguration
    {
        /// <summary>
        /// Whether the home views are enabled.
        /// </summary>
        [DataMember(Order = 1)]
        public bool Enabled = true;

        /// <summary>
        /// Add to the tab items on certain views
        /// </summary>
        [DataMember(Order = 10)]
        [JsonConfEditor(Label = "HomeViews")]
        public HomeView[] Views = new HomeView[0];

        /// <summary>
        /// Add to MFViewContent files on certain views
        /// </summary>
        [DataMember(Order = 11)]
        [JsonConfEditor(Label = "HomeContentViews", Hidden = true)]
        public HomeView[] MFViewContentTabs = new HomeView[0];

        /// <summary>
        /// Add home views to Workflow-Views
        /// </summary>
        [DataMember(Order = 12)]
        [JsonConfEditor(Label = "WorkflowViews")]
        public WorkflowView[] WfTabs = new WorkflowView[0];

        /// <summary>
        /// Add home views to Object/Class-Views
        /// </summary>
        [DataMember(Order = 13)]
        [JsonConfEditor(Label = "ObjectClassViews")]
        public ObjectClassView[] ObjectClassViews = new ObjectClassView[0];

        /// <summary>
        /// Define a home view for the root of the Vault
        /// </summary>
        [DataMember(Order = 20)]
        public WebContent RootWebContent = new WebContent();
    }

    /// <summary>
    /// Home View configuration
    /// </summary>
    [DataContract]
    public class HomeView
    {
        /// <summary>
        /// Path to the view where the home view will be added. Paths are allways seperated with '\' (backslash)
        /// </summary>
        [DataMember()]
        [TextEditor(
            Label="ViewPath or ViewID",
            DefaultValue = "",
            HelpText = "Path and replication save GUID is automatically filled in, if you use Save&Configure dialog in ProcessMaps for HomeViews configuration." +
                        "\r\n \r\n" +
                        "\r\n" +
                        "If you want to attach a HomeView to the root View or a virtual folder, you need to use ViewPath Root" + "\r\n" +
                        "\r\n" +
                        "Example Path: Root or Viewname\\SubViewName\\SubSubViewName where all parts can be virtual folders, too")]

        public string ViewPath;

        /// <summary>
        /// Creates a copy of this <see cref="HomeView"/>.
        /// </summary>
        /// <returns>A copy of this <see cref="HomeView"/>.</returns>
        public virtual HomeView Copy()
        {
            // This always creates a base HomeView, even when called on a derived instance. A
            // subclass must override Copy to keep its own type and its own fields.
            var result = new HomeView();
            // ViewPath and Description are strings, so sharing the reference is enough and the
            // copy still stays independent.
            result.ViewPath = ViewPath;
            result.Description = Description;

            var tabs = new List<HomeViewTab>();
            // Tabs must not be null, and no element in it may be null, or this loop throws
            // NullReferenceException. The field defaults to an empty array, which gives a copy
            // with no tabs.
            for (int i = 0; i < Tabs.Length; i++)
            {
                // Each tab is copied through its own Copy, so changing a tab on the copy leaves
                // this instance's tabs unchanged.
                tabs.Add(Tabs[i].Copy());
            }
            // A new array is built, so adding or removing tabs on the copy does not touch this
            // instance's array.
            result.Tabs = tabs.ToArray();

            return result;
        }

        /// <summary>
        /// Description of the HomeView configuration.
        /// </summary>
        /// <remarks>This isn't functional, but used when saving from Processmaps console to remember what the configuration was for.</remarks>
        [DataMember()]
        [TextEditor(IsRequired = false, DefaultValue = "", HelpText = "Enter a description that helps you identify the choosen view.")]
        public string Description = "";

        /// <summary>
        /// Tabs in the view or folder.
        /// </summary>
        [DataMember()]
        public HomeViewTab[] Tabs = new HomeViewTab[0];
    }

    /// <summary>
    /// Workflow View configuration
    /// </summary>
    [DataContract]
    public class WorkflowView
    {
        /// <summary>
        /// Workflow ID
        /// </summary>
        [DataMember()]
        [MFWorkflow(Required = false, AllowEmpty = true)]
        public MFIdentifier WorkflowID;

        /// <summary>
        /// Workflow State IDs
        /// </summary>
        [DataMember()]
        [MFState(Required = false, AllowEmpty = true)]
        public MFIdentifier[] StateIDs;

        /// <summary>
        /// Tabs to add to that workflow state.
        /// </summary>
        [DataMember()]
        public WorkflowViewTab[] Tabs = new WorkflowViewTab[0];

    }



}
