/*
 * Finds or creates a shared vault view for process-map objects and fills it with a fixed set of
 * sub-views. CheckRootView resolves the root view first by the ID stored in the configuration and
 * then by two names, creating the view if none matches, and writes the resulting ID back into the
 * configuration. InitializeSubViews takes that root ID and asks each builder for its sub-view.
 * Each builder first looks for its name in a view list fetched once per call and returns any match
 * untouched, so a second run adds nothing. Otherwise it adds a new child view to the vault with
 * its search conditions.
 */
using System.Collections.Generic;
using MFilesAPI;
using RensaZo.Configuration;
using RensaZo.Util;

namespace RensaZo
{
	internal static class ViewManager
	{
		/// <summary>
		/// Used both as the last name tried during lookup and as the name given to a newly created
		/// root view.
		/// </summary>
		private const string PMAP_OBJECTVIEW_NAME = "Process Map Objects";

		/// <summary>
		/// Lookup order is the configured ID, then the name "PMAP Objects", then the constant name;
		/// null means none of the three matched.
		/// </summary>
		public static MFilesAPI.View LookupPMapObjectsView(RensaZoConfigurationV2 pmconfig, Views views)
		{
			MFilesAPI.View objectsView = null;

			if (pmconfig.UserInterface.MapObjectsView != null)
			{
				// The views collection is indexed from 1, so the loop runs from 1 through Count
				// inclusive.
				for (int i = 1; i <= views.Count; i++)
				{
					MFilesAPI.View view = views[i];
					if (view.ID == pmconfig.UserInterface.MapObjectsView.ID)
					{
						objectsView = view;
						break;
					}
				}
			}

			// Also reached when a configured ID is set but no view in the list carries it.
			if (objectsView == null)
			{
				objectsView = MFViewOps.FindViewByName(views, "PMAP Objects");
				if (objectsView == null)
				{
					objectsView = MFViewOps.FindViewByName(views, PMAP_OBJECTVIEW_NAME);
				}
			}

			return objectsView;
		}

		/// <summary>
		/// Returns true only when the configuration was changed and so needs saving. For example,
		/// if the configuration holds 12 but the view is found by name with ID 40, the
		/// configuration is set to 40 and true is returned.
		/// </summary>
		public static bool CheckRootView(Vault vault, RensaZoConfigurationV2 pmconfig)
		{
			Views viewsAdmin = vault.ViewOperations.GetViewsAdmin(true, vault.CurrentLoggedInUserID);
			MFilesAPI.View view = LookupPMapObjectsView(pmconfig, viewsAdmin);
			if (view == null)
			{
				// The new view is marked common rather than personal; its sub-views are added
				// later by InitializeSubViews.
				view = new ViewClass();
				view.Name = PMAP_OBJECTVIEW_NAME;
				view.Common = true;
				view.ViewType = MFViewType.MFViewTypeNormal;
				// The view returned by AddView is kept because the vault assigns the ID that is
				// written to the configuration.
				view = vault.ViewOperations.AddView(view);
				pmconfig.UserInterface.MapObjectsView = view.ID;
				return true;
			}
			// Reached when a view was found by ID or by name; only a differing ID causes a
			// rewrite.
			if ((int)pmconfig.UserInterface.MapObjectsView != view.ID)
			{
				pmconfig.UserInterface.MapObjectsView = view.ID;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Expects objtypes to hold the process-map alias, because the indexer throws otherwise.
		/// The view list is read once, so views added during this call are not in it for later name
		/// checks.
		/// </summary>
		public static void InitializeSubViews(Vault vault, Dictionary<string, ObjTypeAdmin> objtypes, int pmapObjView)
		{
			ObjTypeAdmin objTypeAdmin = objtypes[ObjectTypeManager.PMAP_OBJECTTYPE_ALIAS_NEW];
			Views viewsAdmin = vault.ViewOperations.GetViewsAdmin(true, vault.CurrentLoggedInUserID);
			// The parent is found by the root view ID passed in, which is normally the one
			// CheckRootView stored.
			MFilesAPI.View parent = MFViewOps.FindViewByID(viewsAdmin, pmapObjView);
			CreateViewAllProcessMaps(vault, viewsAdmin, parent, "All Process Maps", objTypeAdmin.ObjectType);
			CreateViewAllObjects(vault, viewsAdmin, parent, "All Objects", objTypeAdmin.ObjectType);
			CreateViewAllDocuments(vault, viewsAdmin, parent, "All Documents");
			CreateViewImages(vault, viewsAdmin, parent, "Images PNG", "*.png");
			CreateViewImages(vault, viewsAdmin, parent, "Images JPG", "*.jpg");
			CreateViewImages(vault, viewsAdmin, parent, "Images SVG", "*.svg");
		}

		/// <summary>
		/// Builds a view of non-deleted documents that have files whose file name matches the
		/// wildcard pattern, e.g. "Images PNG" with "*.png".
		/// </summary>
		private static MFilesAPI.View CreateViewImages(Vault vault, Views views, MFilesAPI.View parent, string name, string pattern)
		{
			MFilesAPI.View view = MFViewOps.FindViewByName(views, name);
			if (view != null)
			{
				return view;
			}
			view = MFViewOps.PrepareSubView(parent, name);

			// AND ObjectType == Document 
			SearchCondition searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeEqual;
			MFObjectOps.PrepareSearchCondition(searchCondition, vault.ObjectTypeOperations.GetBuiltInObjectType(MFBuiltInObjectType.MFBuiltInObjectTypeDocument));
			// Selects the object-type status value so the condition compares object type IDs.
			searchCondition.Expression.DataStatusValueType = MFStatusType.MFStatusTypeObjectTypeID;
			view.SearchConditions.Add(-1, searchCondition);

			// AND default (Deleted == False)
			searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeEqual;
			searchCondition.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, false);
			searchCondition.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeDeleted, null);
			view.SearchConditions.Add(-1, searchCondition);

			// AND HAS CONTENT == TRUE
			searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeEqual;
			// Limits the view to objects that have at least one file.
			searchCondition.Expression.DataFileValueType = MFFileValueType.MFFileValueTypeHasFiles;
			searchCondition.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, true);
			view.SearchConditions.Add(-1, searchCondition);

			// AND EXTENSION RESTRICTION
			searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeMatchesWildcardPattern;
			searchCondition.Expression.DataFileValueType = MFFileValueType.MFFileValueTypeFileName;

			//
			//	The file name is matched against a wildcard pattern, therefore "*.ext" is used instead of just "ext". 
			// 

			searchCondition.TypedValue.SetValue(MFDataType.MFDatatypeText, pattern);
			view.SearchConditions.Add(-1, searchCondition);

			// Only at this point is the prepared view stored in the vault.
			vault.ViewOperations.AddView(view);
			return view;
		}

		/// <summary>
		/// Builds a view of non-deleted objects whose type is the given process-map object type.
		/// </summary>
		private static MFilesAPI.View CreateViewAllProcessMaps(Vault vault, Views views, MFilesAPI.View parent, string name, ObjType pmapOT)
		{
			MFilesAPI.View view = MFViewOps.FindViewByName(views, name);
			if (view != null)
			{
				return view;
			}
			view = MFViewOps.PrepareSubView(parent, name);

			// AND ObjectType == pmapOT 
			SearchCondition searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeEqual;
			MFObjectOps.PrepareSearchCondition(searchCondition, pmapOT);
			// Sets the object-type status expression through the setter instead of the
			// DataStatusValueType property used in the other builders.
			searchCondition.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeObjectTypeID, null);
			view.SearchConditions.Add(-1, searchCondition);

			// AND default (Deleted == False)
			searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeEqual;
			searchCondition.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, false);
			searchCondition.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeDeleted, null);
			view.SearchConditions.Add(-1, searchCondition);

			vault.ViewOperations.AddView(view);
			return view;
		}

		/// <summary>
		/// Builds a view of non-deleted objects that are not documents, document collections or
		/// process maps, with each exclusion as its own not-equal condition.
		/// </summary>
		private static MFilesAPI.View CreateViewAllObjects(Vault vault, Views views, MFilesAPI.View parent, string name, ObjType pmapOT)
		{
			MFilesAPI.View view = MFViewOps.FindViewByName(views, name);
			if (view != null)
			{
				return view;
			}

			view = MFViewOps.PrepareSubView(parent, name);

			// AND ObjectType != Document 
			SearchCondition searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeNotEqual;
			MFObjectOps.PrepareSearchCondition(searchCondition, vault.ObjectTypeOperations.GetBuiltInObjectType(MFBuiltInObjectType.MFBuiltInObjectTypeDocument));
			searchCondition.Expression.DataStatusValueType = MFStatusType.MFStatusTypeObjectTypeID;
			view.SearchConditions.Add(-1, searchCondition);

			// AND ObjectType != DocumentCollection 
			searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeNotEqual;
			MFObjectOps.PrepareSearchCondition(searchCondition, vault.ObjectTypeOperations.GetBuiltInObjectType(MFBuiltInObjectType.MFBuiltInObjectTypeDocumentCollection));
			searchCondition.Expression.DataStatusValueType = MFStatusType.MFStatusTypeObjectTypeID;
			view.SearchConditions.Add(-1, searchCondition);

			// AND ObjectType != ProcessMap 
			searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeNotEqual;
			MFObjectOps.PrepareSearchCondition(searchCondition, pmapOT);
			searchCondition.Expression.DataStatusValueType = MFStatusType.MFStatusTypeObjectTypeID;
			view.SearchConditions.Add(-1, searchCondition);

			// AND default (Deleted == False)
			searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeEqual;
			searchCondition.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, false);
			searchCondition.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeDeleted, null);
			view.SearchConditions.Add(-1, searchCondition);

			vault.ViewOperations.AddView(view);
			return view;
		}

		/// <summary>
		/// Builds a view of all non-deleted documents; unlike the image views, it does not require
		/// files or a file name pattern.
		/// </summary>
		private static MFilesAPI.View CreateViewAllDocuments(Vault vault, Views views, MFilesAPI.View parent, string name)
		{
			MFilesAPI.View view = MFViewOps.FindViewByName(views, name);
			if (view != null)
			{
				return view;
			}
			view = MFViewOps.PrepareSubView(parent, name);

			// AND ObjectType == Document 
			SearchCondition searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeEqual;
			MFObjectOps.PrepareSearchCondition(searchCondition, vault.ObjectTypeOperations.GetBuiltInObjectType(MFBuiltInObjectType.MFBuiltInObjectTypeDocument));
			searchCondition.Expression.DataStatusValueType = MFStatusType.MFStatusTypeObjectTypeID;
			view.SearchConditions.Add(-1, searchCondition);

			// AND default (Deleted == False)
			searchCondition = new SearchConditionClass();
			searchCondition.ConditionType = MFConditionType.MFConditionTypeEqual;
			searchCondition.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, false);
			searchCondition.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeDeleted, null);
			view.SearchConditions.Add(-1, searchCondition);

			vault.ViewOperations.AddView(view);
			return view;
		}
	}
}
