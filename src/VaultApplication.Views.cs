using System;
using MFiles.VAF;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFilesAPI;
using MFiles.VAF.Extensions;
using MFiles.VAF.AppTasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Configuration;
using RensaZo.Util;

namespace RensaZo
{
    /// <summary>
	/// Main application class.
	/// </summary>
    /// <remarks>
    /// Class name is specified via the VaultApplicationBase constructor.
    /// Configuration type is defined by the generic parameter.
    /// 
    /// Notes:
    ///  - In M-Files Admin, Application._ID and Application.Version are used
    ///    to establish the identity of the application.
    ///  - In M-Files Admin, Application.Name is used for the UI.
    /// </remarks>
    public partial class VaultApplication
        : MFiles.VAF.Extensions.ConfigurableVaultApplicationBase<RensaZo.Configuration.RensaZoConfigurationV2>
    {


        /// <summary>
        /// <para>REST endpoint</para>
        /// <para>URL in the M-Files API Server</para>
        /// <para>/REST/mfiles/vaultextensionmethods/RensaZo.UI.VOP.Views</para>
        /// <para>Returns additional information about many of all view structures defined in a vault</para>
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [VaultExtensionMethod("RensaZo.UI.VOP.Views",RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string VOPViews(EventHandlerEnvironment env)
        {
            string result; // we save our response in a string variable and return it at the end of the method.
            try
            {
                // Views are read once, with the caller's user ID. Every lookup below works on this
                // collection.
                Views viewsCol = PermanentVault.ViewOperations.GetViewsAdmin(true, env.CurrentUserID);
                // the ID of the authenticated user is passed along when retrieving the views.

                dynamic J = new JObject(); // dynamic variable that can create a JSON file.
                // Views is always present, and empty when the collection has no views.
                J.Views = new JArray(); // array inside the JSON file with multiple values to save the info for each view in a view collection
                // https://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_Linq_JArray.htm

                for (Int32 V = 1; V <= viewsCol.Count; V += 1) // for each view in the collection of views of a vault
                {
                    // The collection is 1-based, so V runs from 1 to Count inclusive.
                    View view = viewsCol[V]; // view represnets every single view structure in a view collection.

                    // Inside the loop, View is the JSON entry and view is the API object. The
                    // names differ only by case.
                    dynamic View = new JObject(); // View variable store each view in the collection in a json file.

                    View.ID = view.ID; // using view.ID command, we can get the ID of each view structure uniquly created in the vault
                    View.GUID = view.GUID; // using view.GUID command, we can get the GUID of each view structure uniquly created in the vault
                    View.Name = view.Name; // using view.Name command, we can get the Name of each view structure uniquly created in the vault
                    View.Common = view.Common; // using view.Common command, we can get the Common property of each view structure uniquly created in the vault

                    View.Visible = view.Visible; // using view.Visible command, we can get the Visible property of each view structure uniquly created in the vault
                    View.HasParent = view.HasParent; // using view.HasParent command, we can get the boolean value that indicates if each view structure is a child or not (if there are any parent/children relationships)
                    // Parent is written in both branches, so every entry has it. -1 means no
                    // parent, so clients need not test HasParent first.
                    if (view.HasParent) { View.Parent = view.Parent; } else { View.Parent = -1; }
                    View.ViewType = view.ViewType; // using view.ViewType command, we can get the View Type property of each view structure uniquly created in the vault

                    // Levels is always an array, empty for a view without levels.
                    View.Levels = new JArray(); // Each view structure is identified via one or more than one levels of exprresions. when we use the view.Levels command, we can access to each expression 
                    if (view.Levels.Count >= 1) // Views with expressions
                    {
                        for (Int32 L = 1; L <= view.Levels.Count; L += 1) // for each expression level attached to the view
                        {
                            // Same level as view.Levels[L]; viewsCol[V] is the view taken above.
                            ExpressionEx expressionExts = viewsCol[V].Levels[L]; // Expressions variables helps us represnet each expression level

                            dynamic Expression = new JObject(); //dynamic variable to store its info in a json file.

                            // The NULL-folder and empty-folder flags are copied for every level,
                            // whatever its expression type.
                            Expression.ShowNULLFolder = expressionExts.ShowNULLFolder; // using expressionExts.ShowNULLFolder, we can get the boolean value set to show the explicite NULL expression folders but only if there exists instances where this property has not been set for some level.
                            Expression.ShowNULLFolderContentsOnThisLevel = expressionExts.ShowNULLFolderContentsOnThisLevel; // we can get the "this level contents of the explicite NULL expression folder" boolean value here.
                            Expression.NULLFolderName = expressionExts.NULLFolderName; // if there is an "Explicit NULL expression folder" for this level, we can get its name here.
                            Expression.ShowEmptyFolders = expressionExts.ShowEmptyFolders; // Did Mfiles v set to show empty folders?

                            Expression.ObjectTypeToGroupBy = expressionExts.ObjectTypeToGroupBy; //filtering level based on objecttype
                            Expression.ShowMatchingObjectsOnThisLevel = expressionExts.ShowMatchingObjectsOnThisLevel; // when select, show all objects even if they belongs to sub-levels

                            Expression.Expression = new JObject(); // each expression level identified as a folder variable stored in this JOB.
                            // Type is always written, so clients can branch on it even for types
                            // the switch below does not cover.
                            Expression.Expression.Type = expressionExts.Expression.Type; // There are a few types of expressions associated with expression levels, get the info here.
                            // Only these four expression types add data fields. Any other type
                            // leaves Expression with only Type.
                            switch (expressionExts.Expression.Type) // for each group by criteria defined for each view level, switch is used to iterate through all the type cases
                            {
                                case MFExpressionType.MFExpressionTypeTypedValue: // an example of it is "Workflow state is Class&valueListItem!" where groupby a custom property and value
                                    Expression.Expression.DataTypedValueDatatype = expressionExts.Expression.DataTypedValueDatatype; // property data type
                                    Expression.Expression.DataTypedValueDataFunction = expressionExts.Expression.DataTypedValueDataFunction; // operator (is/is more than etc)
                                    Expression.Expression.DataTypedValueValueList = expressionExts.Expression.DataTypedValueValueList; // properyt ID 
                                    break;
                                case MFExpressionType.MFExpressionTypePropertyValue: // This expression type is for when we group based onn a connected to a class = class Account
                                    Expression.Expression.DataPropertyValuePropertyDef = expressionExts.Expression.DataPropertyValuePropertyDef; // property is = is the property that matter
                                    Expression.Expression.DataPropertyValueDataFunction = expressionExts.Expression.DataPropertyValueDataFunction; // operator is/ is not /is more than etc
                                    break;
                                case MFExpressionType.MFExpressionTypeStatusValue: // when we group by a property in the MF layout with an SQL query, for example workfow state is Approval State
                                    Expression.Expression.DataStatusValueType = expressionExts.Expression.DataStatusValueType; // type of expression
                                    Expression.Expression.DataStatusValueDataFunction = expressionExts.Expression.DataStatusValueDataFunction; // is/is not/is more than etc
                                    break;
                                case MFExpressionType.MFExpressionTypeObjectIDSegment: // when we group on an object ID
                                    Expression.Expression.DataObjectIDSegmentSegmentSize = expressionExts.Expression.DataObjectIDSegmentSegmentSize;
                                    break;
                                default:
                                    break;
                            }

                            // Levels keep the view's order. API level 1 lands at JSON index 0.
                            View.Levels.Add(Expression); // saving information for a level in the view
                        }
                    }

                    View.ViewLocation = new JObject(); // Variables for view location
                    // Overlapping is always written. OverlappedFolder appears only when it is
                    // true, so clients must test Overlapping first.
                    View.ViewLocation.Overlapping = view.ViewLocation.Overlapping; // overlapping level has a location?
                    if (view.ViewLocation.Overlapping)
                    { // on top of the overlapping level
                        View.ViewLocation.OverlappedFolder = RensaZo.Util.TypedValueOps.TypedValue2JTypedValue (view.ViewLocation.OverlappedFolder); // get the overlapping folder. It is a typed folder.
                    }
                    // A null ParentFolder and an empty one both leave the ParentFolder key out, so
                    // clients must treat a missing key as no parent folders.
                    if (view.ViewLocation.ParentFolder != null)
                    {
                        if (view.ViewLocation.ParentFolder.Count >= 1)
                        { // There is a parent folder above the overlapping folder
                            View.ViewLocation.ParentFolder = new JArray(); // Parent folder variable
                            // The folder collection is 1-based as well.
                            for (Int32 F = 1; F <= view.ViewLocation.ParentFolder.Count; F += 1) // for each folder-def structure
                            {
                                FolderDef folderDef = view.ViewLocation.ParentFolder[F]; // FolderDef variable that store the FolderDef structure 

                                dynamic Folder = new JObject(); // used for dynamic variable for the FolderDef variable below (store the data of a FolderDef folder)

                                Folder.FolderDefType = folderDef.FolderDefType; // get FolderDef Type
                                // Only view and property folder types get a payload. Other types
                                // keep only FolderDefType.
                                switch (folderDef.FolderDefType) // for each FolderDef Type defined, switch is used to iterate through all the cases
                                {
                                    case MFFolderDefType.MFFolderDefTypeView: // In FolderDef that Type is the addtional View FolderDef Structure
                                        Folder.View = folderDef.View;
                                        break;
                                    case MFFolderDefType.MFFolderDefTypeProperty: // In FolderDef that Type is the addtional Properety FolderDef Structure
                                        Folder.PropertyFolder = RensaZo.Util.TypedValueOps.TypedValue2JTypedValue (folderDef.PropertyFolder);
                                        break;
                                    default:
                                        break;
                                }
                                View.ViewLocation.ParentFolder.Add(Folder); // save the information in a storea Folder folder.
                            }
                        }
                    }
                    // One entry per view in collection order, whether or not the view is visible.
                    J.Views.Add(View); // Save the information about a view in a view collection
                }
                // Serialized only after every view is built, so a failure on any single view loses
                // the whole list.
                result = JsonConvert.SerializeObject(J); // return the information in a string
            }
            catch (Exception e) // trap for an exception and log it
            {
                base.Logger.Error(e); // log error
                // Errors come back as plain text starting with "error:", not JSON. Callers must
                // test for that prefix before parsing.
                result = "error:" + e.Message; // return error in the return string
            }
            return result;
        }


    }
}
