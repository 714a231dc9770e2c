/*
 * Builds a JSON snapshot of the version history of every object in one M-Files workflow. It has
 * three parallel arrays: "Items" lists the objects, "Columns" describes each value slot, and
 * "Data" holds one list of rows per item. Each row is one version of that object, newest first.
 * `FillFromOVAP` and `FillFromJob` search the vault for the workflow's objects and read each
 * version's properties. They turn each value into a cell through `AssignTableValue`, which inserts
 * at a given index, so cells must be written in ascending order. `FillFromJob` also applies a
 * configured filter, adds user and state columns, and reports progress and cancellation through
 * the task job.
 */
using MFilesAPI;
using MFiles.VAF.AppTasks;
using RensaZo.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MFiles.VAF.Configuration.JsonAdaptor;
using MFiles.VAF.Configuration;
using Newtonsoft.Json.Linq;

namespace RensaZo.Util
{
    /// <summary>
    /// A JObject whose keys "Items", "Columns" and "Data" are only set at the very end of a fill
    /// method that runs to completion.
    /// </summary>
    class MFWorkflowData : JObject
    {
        /// <summary>
        /// Packs an object as a positional array [type, id, class, title]; consumers read it by
        /// index, so the order must stay fixed.
        /// </summary>
        public static dynamic CreateObject(ObjectVersion ov)
        {
            var o = new JArray();
              
            o.Add(ov.ObjVer.Type);
            o.Add(ov.ObjVer.ID);
            o.Add(ov.Class);
            o.Add(ov.Title);
            
            return o;
        }

        /// <summary>
        /// Returns an object whose only key is "Def", holding GUID, Name, DataType and ValueList;
        /// the `items` argument is not read.
        /// </summary>
        public static dynamic CreateDimension(string id, string name, int datatype, int valuelist, ValueListItemSearchResults items = null)
        {
            dynamic o = new JObject();   
            o.Def = new JObject();
            o.Def.GUID = id;
            o.Def.Name = name;
            o.Def.DataType = datatype;
            o.Def.ValueList = valuelist;
            return o;
        }

        /// <summary>
        /// Builds a column descriptor from GUID, PropID, DataType and ValueList; the `name`
        /// argument is not written into it.
        /// </summary>
        public static dynamic CreateTableColumn(string id, int propid, int datatype, int valuelist, string name)
        {
            dynamic o = new JObject();
            o.GUID = id;
            o.PropID = propid;
            o.DataType = datatype;
            o.ValueList = valuelist;

            return o;
        }

        /// <summary>
        /// Passes the value through unchanged; it is the single point where every cell value goes
        /// before insertion.
        /// </summary>
        public static dynamic CreateTableValue(dynamic value)
        {
            return value;
        }

        /// <summary>
        /// Finds the property by `pdef.ID` in the version's property set and hands the result,
        /// possibly null, to the overload below.
        /// </summary>
        public static void AssignTableValue(JArray row, int id, PropertyDef pdef, PropertyValues vProps)
        {
            AssignTableValue(row, id, pdef, vProps.SearchForPropertyEx(pdef.ID, true));
        }

        /// <summary>
        /// Converts one property into a cell at index `id`. JArray.Insert throws when `id` exceeds
        /// the row length, so callers fill indexes 0, 1, 2… in turn, each insert landing at the
        /// end.
        /// </summary>
        public static void AssignTableValue(JArray row, int id, PropertyDef pdef, PropertyValue pv)
        {

            // A missing property, a NULL or uninitialized value, or an empty lookup all become the
            // marker "e", so every row keeps one cell per column.
            if (pv != null) {
                if (pv.Value.IsNULL() || pv.Value.IsUninitialized()) {
                    row.Insert(id, CreateTableValue("e"));
                    return;
                }

                switch (pdef.DataType)
                {
                    case MFDataType.MFDatatypeLookup:
                        // A single lookup is stored as its item ID only, e.g. a lookup to item 7
                        // yields the cell 7.
                        Lookup lookup = pv.TypedValue.GetValueAsLookup();
                        row.Insert(id, lookup!=null ? CreateTableValue(lookup.Item) : CreateTableValue("e") );
                        break;
                    case MFDataType.MFDatatypeMultiSelectLookup:
                        Lookups lookups = pv.TypedValue.GetValueAsLookups();
                        // A multi-select lookup becomes an array of item IDs, e.g. items 3 and 5
                        // yield [3,5]; an empty selection falls back to "e".
                        if (lookups != null && lookups.Count > 0)
                        {
                            var a = new JArray();
                            foreach (Lookup lu in lookups)
                                a.Add(lu.Item);
                            row.Insert(id, a);
                        }
                        else
                            row.Insert(id, CreateTableValue("e"));
                        break;
                    default:
                        // Every other data type is stored as the text M-Files shows for the value,
                        // not as a typed number or date.
                        row.Insert(id, CreateTableValue(pv.TypedValue.DisplayValue));
                        break;
                }

            }
            else
                row.Insert(id, CreateTableValue("e") );
        }

        /// <summary>
        /// Inserts an already prepared value, used for the timestamp cell at index 0.
        /// </summary>
        public static void AssignTableValue(JArray row, int id, dynamic value)
        {
            row.Insert(id, CreateTableValue(value));
        }

        public MFWorkflowData()
            : base()
        {
        }

        /// <summary>
        /// `pdefs` must hold integer property definition IDs; row cell 0 is the modification time
        /// and cell 1 + j is `pdefs[j]`.
        /// </summary>
        public void FillFromOVAP(Vault vault, int wfid, JArray pdefs)
        {

            SearchConditions scs = new SearchConditions();
            SearchCondition sc = new SearchCondition();

            sc.ConditionType = MFConditionType.MFConditionTypeEqual;
            // Matches objects whose Workflow property is the lookup to workflow `wfid`.
            sc.Expression.SetPropertyValueExpression((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefWorkflow, MFParentChildBehavior.MFParentChildBehaviorNone, null);
            sc.TypedValue.SetValue(MFDataType.MFDatatypeLookup, new Lookup() { ObjectType = (int)MFBuiltInValueList.MFBuiltInValueListWorkflows, Item = wfid } );
            scs.Add(-1, sc);

            // fetch objects to be processed
            ObjectSearchResults objs = vault.ObjectSearchOperations.SearchForObjectsByConditionsEx(scs, MFSearchFlags.MFSearchFlagDisableRelevancyRanking, true, 0, 60);

            scs = new SearchConditions();
            sc = new SearchCondition();
            sc.ConditionType = MFConditionType.MFConditionTypeEqual;
            sc.Expression.SetValueListItemExpression(MFValueListItemPropertyDef.MFValueListItemPropertyDefOwner, MFParentChildBehavior.MFParentChildBehaviorNone, null);
            sc.TypedValue.SetValueToLookup(new Lookup() { Item = wfid });
            scs.Add(-1, sc);

            // Lists the states owned by workflow `wfid`; the returned collection is not kept.
            vault.ValueListItemOperations.SearchForValueListItemsEx((int)MFBuiltInValueList.MFBuiltInValueListStates, scs, false, MFExternalDBRefreshType.MFExternalDBRefreshTypeNone, true);

            // defs
            PropertyDef dTime = vault.PropertyDefOperations.GetBuiltInPropertyDef(MFBuiltInPropertyDef.MFBuiltInPropertyDefLastModified);

            List<PropertyDef> pd = new List<PropertyDef>();
            for (int i = 0; i < pdefs.Count; i++)
                pd.Add(vault.PropertyDefOperations.GetPropertyDef((int)pdefs[i]));

            var items = new JArray();
            var columns = new JArray();
            var data = new JArray();

            // The time column always comes first, matching cell 0 of every row.
            columns.Add(CreateTableColumn("pmdc." + dTime.GUID, dTime.ID, (int)MFDataType.MFDatatypeTimestamp, -1, "Time"));
            for (int i = 0; i < pd.Count; i++)
            {
                // This check compares PropertyDef references, so it skips a column only when the
                // two references are the same object.
                if (pd[i] != dTime)
                    columns.Add(CreateTableColumn("pmdc." + pd[i].GUID, pd[i].ID, (int)pd[i].DataType, pd[i].ValueList, pd[i].Name));
            }

            // Search results are a 1-based COM collection, hence the loop runs from 1 to Count
            // inclusive.
            for (int i = 1; i <= objs.Count; i++)
            {
                ObjectVersion ov = objs[i];
                // History is requested in descending order, so the first row of each object is its
                // latest version.
                ObjectVersions ova = vault.ObjectOperations.GetHistoryEx(ov.ObjVer.ObjID, MFHistoryRetrievalMode.MFHistoryRetrievalModeAllDescending);

                // Deleted objects get no entry; `data` and `items` are appended together, so
                // Data[k] always belongs to Items[k].
                if (!ov.Deleted)
                {
                    var oid = CreateObject(ov);
                    var t = new JArray();
                    data.Add(t);
                    items.Add(oid);

                    foreach (ObjectVersion ov2 in ova)
                    {
                        // Properties are read per historic version, so each row shows the values
                        // as they were in that version.
                        PropertyValues vProps = vault.ObjectPropertyOperations.GetProperties(ov2.ObjVer, false);
                        PropertyValue tpv = vProps.SearchForProperty((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefLastModified);
                        // row
                        var table = new JArray();
                        t.Add(table);

                        AssignTableValue(table, 0, TypedValueOps.Timestamp2Seconds(tpv.TypedValue.GetValueAsTimestamp()));
                        for (int j = 0; j < pd.Count; j++)
                        {
                            PropertyValue pv = vProps.SearchForPropertyEx(pd[j].ID, true);
                            AssignTableValue(table, 1 + j, pd[j], pv);
                        }
                    }
                }
            }

            this["Items"] = items;
            this["Columns"] = columns;
            this["Data"] = data;
        }

        /// <summary>
        /// Column layout here is Time, User, State, then the configured properties; row cells
        /// follow the same layout at indexes 0, 1, 2 and 3 + j.
        /// </summary>
        public void FillFromJob(Vault vault, ITaskProcessingJob<DataCollectionTaskDirective> job, WorkflowDataCollection config)
        {
            #region get objects

            SearchConditions scs = new SearchConditions();
            SearchCondition sc;

            // wf condition
            sc = new SearchCondition();

            sc.ConditionType = MFConditionType.MFConditionTypeEqual;
            sc.Expression.SetPropertyValueExpression((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefWorkflow, MFParentChildBehavior.MFParentChildBehaviorNone, null);
            sc.TypedValue.SetValue(MFDataType.MFDatatypeLookup, new Lookup() { ObjectType = (int)MFBuiltInValueList.MFBuiltInValueListWorkflows, Item = config.Workflow.ID });
            scs.Add(-1, sc);

            // Filter conditions are added next to the workflow condition, so objects must match
            // both.
            if (config.Filter != null)
            {
                SearchConditions gscs = config.Filter.ToApiObject(vault);

                foreach (SearchCondition gsc in gscs)
                    scs.Add(-1, gsc);
            }

            // fetch objects to be processed
            ObjectSearchResults objs = vault.ObjectSearchOperations.SearchForObjectsByConditionsEx(scs, MFSearchFlags.MFSearchFlagDisableRelevancyRanking, true, 0, 60);
            #endregion get objects

            scs = new SearchConditions();
            sc = new SearchCondition();
            sc.ConditionType = MFConditionType.MFConditionTypeEqual;
            sc.Expression.SetValueListItemExpression(MFValueListItemPropertyDef.MFValueListItemPropertyDefOwner, MFParentChildBehavior.MFParentChildBehaviorNone, null);
            sc.TypedValue.SetValueToLookup(new Lookup() { Item = config.Workflow.ID });
            scs.Add(-1, sc);

            vault.ValueListItemOperations.SearchForValueListItemsEx((int)MFBuiltInValueList.MFBuiltInValueListStates, scs, false, MFExternalDBRefreshType.MFExternalDBRefreshTypeNone, true);

            // defs
            PropertyDef dTime = vault.PropertyDefOperations.GetBuiltInPropertyDef(MFBuiltInPropertyDef.MFBuiltInPropertyDefLastModified);
            PropertyDef dModifiedBy = vault.PropertyDefOperations.GetBuiltInPropertyDef(MFBuiltInPropertyDef.MFBuiltInPropertyDefLastModifiedByUser);
            PropertyDef dState = vault.PropertyDefOperations.GetBuiltInPropertyDef(MFBuiltInPropertyDef.MFBuiltInPropertyDefState);

            List<PropertyDef> pd = new List<PropertyDef>();
            // With no configured properties, rows have only the three fixed cells.
            if (config.PropertyDefs != null)
            {
                for (int i = 0; i < config.PropertyDefs.Count; i++)
                    pd.Add(vault.PropertyDefOperations.GetPropertyDef(config.PropertyDefs[i].ID));
            }

            var items = new JArray();
            var columns = new JArray();
            var data = new JArray();

            columns.Add(CreateTableColumn("pmdc." + dTime.GUID, dTime.ID, (int)MFDataType.MFDatatypeTimestamp, -1, "Time"));
            // User and State are declared as multi-select lookups whatever their real data type,
            // while `AssignTableValue` still converts them according to the type of their
            // definition.
            columns.Add(CreateTableColumn("pmdc." + dModifiedBy.GUID, dModifiedBy.ID, (int)MFDataType.MFDatatypeMultiSelectLookup, dModifiedBy.ValueList, "User"));
            columns.Add(CreateTableColumn("pmdc." + dState.GUID, dState.ID, (int)MFDataType.MFDatatypeMultiSelectLookup, dState.ValueList, dState.Name));
            

            for (int i = 0; i < pd.Count; i++)
            {
                if (!(pd[i] == dTime || pd[i] == dModifiedBy || pd[i] == dState))
                    columns.Add(CreateTableColumn("pmdc." + pd[i].GUID, pd[i].ID, (int)pd[i].DataType, pd[i].ValueList, pd[i].Name));
            }


            // Progress starts at 0 before any history is read; the message carries the workflow ID
            // and the object count.
            job.Update(0, string.Format("wf {0} object 0 / {1}", config.Workflow.ID, objs.Count));


            // Progress is (i * 100) / Count in integer division, e.g. object 3 of 12 reports 25.
            // With zero results the loop never runs, so there is no division by zero.
            for (int i = 1; i <= objs.Count; i++)
            {
                ObjectVersion ov = objs[i];

                // Deleted objects still advance the progress bar so that it reaches 100.
                if (ov.Deleted) {
                    job.Update( (i * 100) / objs.Count, string.Format("wf {0} object {1} / {2}", config.Workflow.ID, i, objs.Count));
                    continue;
                }

                // Cancellation is checked before each object. It marks the task failed and returns
                // early, leaving Items, Columns and Data unset on this instance.
                if (job.IsTaskCancellationRequested || job.IsJobAbortRequested)
                {
                    job.TaskInfo.State = MFTaskState.MFTaskStateFailed;
                    job.Update((i * 100) / objs.Count, string.Format("wf {0} object {1} / {2}", config.Workflow.ID, i, objs.Count));
                    return;
                }

                var oid = CreateObject(ov);
                var t = new JArray();
                data.Add(t);

                items.Add(oid);

                ObjectVersions ova = vault.ObjectOperations.GetHistoryEx(ov.ObjVer.ObjID, MFHistoryRetrievalMode.MFHistoryRetrievalModeAllDescending);


                foreach (ObjectVersion ov2 in ova)
                {
                    // Checked again for every version, because objects with long histories can
                    // take much of the run.
                    if (job.IsTaskCancellationRequested || job.IsJobAbortRequested)
                    {
                        job.TaskInfo.State = MFTaskState.MFTaskStateFailed;
                        job.Update((i*100)/objs.Count, string.Format("wf {0} object {1} / {2}", config.Workflow.ID, i, objs.Count));
                        return;
                    }

                    PropertyValues vProps = vault.ObjectPropertyOperations.GetProperties(ov2.ObjVer, false);
                    PropertyValue tpv = vProps.SearchForProperty((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefLastModified);

                    // row
                    var table = new JArray();
                    t.Add(table);

                    // The timestamp is converted with a different helper than in `FillFromOVAP`,
                    // so cell 0 differs in format between the two methods.
                    AssignTableValue(table, 0, TypedValueOps.Timestamp2JSONArray(tpv.TypedValue.GetValueAsTimestamp()));

                    AssignTableValue(table, 1, dModifiedBy, vProps);
                    AssignTableValue(table, 2, dState, vProps);

                    for (int j = 0; j < pd.Count; j++)
                    {
                        PropertyValue pv = vProps.SearchForPropertyEx(pd[j].ID, true);
                        // The offset of 3 skips the Time, User and State cells written just above.
                        AssignTableValue(table, 3 + j, pd[j], pv);
                    }
                }

                // Reported once all versions of an object are done; the last object reports
                // exactly 100.
                job.Update((i * 100) / objs.Count, string.Format("wf {0} object {1} / {2}", config.Workflow.ID, i, objs.Count));
            }

            // Set only when the loop finishes without a cancel, so callers can treat their
            // presence as a completed collection.
            this["Items"] = items;
            this["Columns"] = columns;
            this["Data"] = data;



        }
    }
}
