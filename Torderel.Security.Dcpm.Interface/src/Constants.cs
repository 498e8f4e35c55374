/*
 * Holds the string keys shared across the plug-in's assemblies, grouped by what they name: global
 * identifiers, workflow work items, views, shared state slots and localized messages. The
 * message-key values equal the resource names looked up in the Common resource class, so a key can
 * be passed straight to a resource lookup. Values declared as const are copied into each calling
 * assembly when it is compiled, while the read-only properties are evaluated at run time, so
 * changing a const requires rebuilding its callers.
 */
namespace Torderel.Security.Dcpm.Interface
{
    namespace Constants
    {
        public static class GlobalConstants
        {
            public const string PrintPasswords = "Torderel.Security.IdentityManagement.ContentView.PrintPasswords";
            public static string DapEntry { get { return "Torderel.Security.Dcpm.DapEntry"; } }
            public const string DataCenterPasswordManagementComponentIdentifier = "B0000349";
            public static string BusinessLogicComponent { get { return "Torderel.Security.Dcpm.BusinessLogic.Component"; } }
            public static string ContentEntryTypeKey { get { return "Torderel.Security.Dcpm.PasswordEntry"; } }
            public static string ConsultantNumberActiveContextKey { get { return "Torderel.Security.Dcpm.ConsultantNumber"; } }
        }
        public static class WorkItemKeys
        {
            public const string DapPlugInMainWorkItem = "Torderel.Security.Dcpm.Workflow.MainWorkItem";
            public const string AddPasswordWorkItem = "Torderel.Security.Dcpm.Workflow.AddPasswordWorkItem";
            public const string EditPasswordWorkItem = "Torderel.Security.Dcpm.Workflow.EditPasswordWorkItem";
            public const string DeletePasswordWorkItem = "Torderel.Security.Dcpm.Workflow.DeletePasswordWorkItem";
            public static string DapEntryPlugin { get { return "Torderel.Security.Dcpm.DapEntryPlugIn"; } }
        }
        public static class SmartPartKeys
        {
            public const string ConsultantNumberPasswordList = "Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordList";
            public const string ConsultantNumberPasswordDialog = "Torderel.Security.Dcpm.Presentation.ConsultantNumberPasswordDialog";
        }
        /// <summary>
        /// Each value must stay distinct from the others in this group, since the string itself is
        /// what identifies the slot.
        /// </summary>
        public static class StateKeys
        {
            public const string AllPasswords = "Torderel.Security.Dcpm.AllPasswords";
            public const string EntryToEdit = "Torderel.Security.Dcpm.EntryToEdit";
            public const string DataToSave = "Torderel.Security.Dcpm.DataToSave";
        }
        /// <summary>
        /// Every key here except the first has a resource of the same name in Common. Renaming one
        /// here without renaming the .resx entry makes ResourceManager.GetString return null for
        /// it.
        /// </summary>
        public static class MessageKeys
        {
            /// <summary>
            /// Unlike the rest of this group, no resource in Common has this name.
            /// </summary>
            public static string RequestExecuteKeyDcpmContentExecuteKey { get { return "Torderel.Security.Dcpm.ContentPage"; } }
            public static string DeletePasswordEntryQuestion { get { return "Torderel.Security.Dcpm.DeletePasswordEntryQuestion"; } }
            public static string ErrorOnReadingPasswordEntry { get { return "Torderel.Security.Dcpm.ErrorOnReadingPasswordEntry"; } }
            public static string ErrorOnCreatingPasswordEntry { get { return "Torderel.Security.Dcpm.ErrorOnCreatingPasswordEntry"; } }
            public static string ErrorOnUpdatingPasswordEntry { get { return "Torderel.Security.Dcpm.ErrorOnUpdatingPasswordEntry"; } }
            public static string ErrorOnDeletingPasswordEntry { get { return "Torderel.Security.Dcpm.ErrorOnDeletingPasswordEntry"; } }
            public static string EntryDeleted { get { return "Torderel.Security.Dcpm.EntryDeleted"; } }
            /// <summary>
            /// The validation keys are const, so they can serve as switch case labels or attribute
            /// arguments, which the property-based keys above cannot.
            /// </summary>
            public const string ConsultantNumberEmpty = "Torderel.Security.Dcpm.Validation.ConsultantNumberEmpty";
            public const string ConsultantNumberTooShort = "Torderel.Security.Dcpm.Validation.ConsultantNumberTooShort";
            public const string ConsultantNumberTooLong = "Torderel.Security.Dcpm.Validation.ConsultantNumberTooLong";
            public const string ConsultantNumberAlreadyExists = "Torderel.Security.Dcpm.Validation.ConsultantNumberAlreadyExists";
            public const string ConsultantNumberInvalidCharacters = "Torderel.Security.Dcpm.Validation.ConsultantNumberInvalidCharacters";
            public const string PasswordEmpty = "Torderel.Security.Dcpm.Validation.PasswordEmpty";
            public const string PasswordTooShort = "Torderel.Security.Dcpm.Validation.PasswordTooShort";
            public const string PasswordTooLong = "Torderel.Security.Dcpm.Validation.PasswordTooLong";
            public const string PasswordInvalidCharacters = "Torderel.Security.Dcpm.Validation.PasswordInvalidCharacters";
        }
    }
}
