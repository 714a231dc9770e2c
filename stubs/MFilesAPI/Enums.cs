// Stand-in for the M-Files API (MFilesAPI) enumerations, written from RensaZo's calls.
// Built-in ids keep the literals the application writes (object type / value list 6 users, 7 workflows, 8 states, property 23 last modified by).
using System;

namespace MFilesAPI
{
    /// <summary>
    /// This stub lacks the API's FILETIME (12) and ACL (14) data types, so values of those types
    /// cannot be expressed with it.
    /// </summary>
    public enum MFDataType { MFDatatypeUninitialized = 0, MFDatatypeText = 1, MFDatatypeInteger = 2, MFDatatypeFloating = 3, MFDatatypeDate = 5, MFDatatypeTime = 6, MFDatatypeTimestamp = 7, MFDatatypeBoolean = 8, MFDatatypeLookup = 9, MFDatatypeMultiSelectLookup = 10, MFDatatypeInteger64 = 11, MFDatatypeMultiLineText = 13 }
    public enum MFConditionType { MFConditionTypeEqual = 1, MFConditionTypeNotEqual, MFConditionTypeGreaterThan, MFConditionTypeLessThan, MFConditionTypeGreaterThanOrEqual, MFConditionTypeLessThanOrEqual, MFConditionTypeContains, MFConditionTypeDoesNotContain, MFConditionTypeStartsWith, MFConditionTypeDoesNotStartWith, MFConditionTypeMatchesWildcardPattern, MFConditionTypeDoesNotMatchWildcardPattern, MFConditionTypeStartsWithAtWordBoundary, MFConditionTypeContainsAnyBitwise, MFConditionTypeDoesNotContainAnyBitwise }
    public enum MFExpressionType { MFExpressionTypeUninitialized = 0, MFExpressionTypePropertyValue, MFExpressionTypeStatusValue, MFExpressionTypeTypedValue, MFExpressionTypeFileValue, MFExpressionTypeObjectIDSegment, MFExpressionTypeAnyField, MFExpressionTypePermissions, MFExpressionTypeValueListItem }
    public enum MFStatusType { MFStatusTypeObjectTypeID = 1, MFStatusTypeObjectID, MFStatusTypeObjectVersionID, MFStatusTypeDeleted, MFStatusTypeCheckedOut, MFStatusTypeCheckedOutTo, MFStatusTypeCheckedOutAt, MFStatusTypeIsLatestCheckedInVersion, MFStatusTypeObjectGUID, MFStatusTypeExtID, MFStatusTypeExtension, MFStatusTypeOriginalVaultGUID, MFStatusTypeOriginalObjectType, MFStatusTypeOriginalObjectID }
    public enum MFDataFunction { MFDataFunctionNoOp = 0, MFDataFunctionDate, MFDataFunctionYear, MFDataFunctionMonth, MFDataFunctionYearAndMonth, MFDataFunctionDaysFrom, MFDataFunctionDaysTo }
    public enum MFFileValueType { MFFileValueTypeHasFiles = 1, MFFileValueTypeFileName }
    public enum MFPermissionsExpressionType { MFPermissionsExpressionTypeVisibleTo = 1 }
    public enum MFValueListItemPropertyDef { MFValueListItemPropertyDefOwner = 1 }
    public enum MFParentChildBehavior { MFParentChildBehaviorNone = 0 }
    public enum MFExternalDBRefreshType { MFExternalDBRefreshTypeNone = 0 }
    public enum MFFolderDefType { MFFolderDefTypeView = 1, MFFolderDefTypeProperty }
    public enum MFViewType { MFViewTypeNormal = 0 }
    public enum MFHistoryRetrievalMode { MFHistoryRetrievalModeAllDescending = 0 }
    // FromThisObject and ToThisObject are bits; All is both.
    public enum MFRelationshipsMode { MFRelationshipsModeFromThisObject = 1, MFRelationshipsModeToThisObject = 2, MFRelationshipsModeAll = 3 }
    public enum MFBuiltInObjectType { MFBuiltInObjectTypeDocument = 0, MFBuiltInObjectTypeDocumentCollection = 9 }
    public enum MFBuiltInValueList { MFBuiltInValueListClasses = 1, MFBuiltInValueListUsers = 6, MFBuiltInValueListWorkflows = 7, MFBuiltInValueListStates = 8, MFBuiltInValueListUserGroups = 16 }
    public enum MFBuiltInPropertyDef { MFBuiltInPropertyDefNameOrTitle = 0, MFBuiltInPropertyDefLastModified = 21, MFBuiltInPropertyDefLastModifiedByUser = 23, MFBuiltInPropertyDefWorkflow = 38, MFBuiltInPropertyDefState = 39, MFBuiltInPropertyDefClass = 100 }
    public enum MFNamedValueType { MFConfigurationValue = 1, MFSystemAdminConfiguration, MFAdminConfiguration, MFSystemNamedValueStorageNamespace }
    /// <summary>
    /// This stub holds only None, whereas the API's enumeration also names the vault access rights
    /// that a method can demand.
    /// </summary>
    public enum MFVaultAccess { MFVaultAccessNone = 0 }
    [Flags] public enum MFUserAccountVaultRole { MFUserAccountVaultRoleNone = 0, MFUserAccountVaultRoleFullControl = 1, MFUserAccountVaultRoleManageCommonViews = 0x2000, MFUserAccountVaultRoleManageWorkflows = 0x4000 }
    [Flags] public enum MFLoginServerRole { MFLoginServerRoleNone = 0, MFLoginServerRoleSystemAdministrator = 1 }
    public enum MFUserOrUserGroupType { MFUserOrUserGroupTypeUserAccount = 1, MFUserOrUserGroupTypeUserGroup }
    public enum MFTaskState { MFTaskStateWaiting = 1, MFTaskStateInProgress, MFTaskStateCompleted, MFTaskStateFailed, MFTaskStateCanceled }
    public enum MFApplicationLicenseStatus { MFApplicationLicenseStatusNotInstalled = 0, MFApplicationLicenseStatusValid, MFApplicationLicenseStatusExpired, MFApplicationLicenseStatusInvalid }
    [Flags] public enum MFSearchFlags { MFSearchFlagNone = 0, MFSearchFlagLookInAllVersions = 0x10, MFSearchFlagReturnLatestVisibleVersion = 0x40, MFSearchFlagDisableRelevancyRanking = 0x100 }
}
