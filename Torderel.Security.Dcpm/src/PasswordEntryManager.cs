/*
 * Stores, reads, changes and removes per-consultant-number password entries in the
 * u_iam_rz_passwords table, where each row holds the consultant number and an encrypted binary
 * blob. Each write entry point first refuses in offline-token mode. It then opens a write
 * connection with a transaction and hands off to an overload that takes an explicit connection and
 * transaction, committing only when the result is SuccessWithUserMessage. The explicit overloads
 * check authorization, validate, stamp editor and time, convert each entry to binary data tagged
 * with the database id, encrypt it and run the SQL. Reads decrypt each blob and check that it
 * belongs to its row, while offline mode serves reads from a token file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Torderel.ConfigDB;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.Security;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.WorkItemModel;
using Torderel.Security.AccessManagement.DataContracts;
using Torderel.Security.Dcpm.Exceptions;
using Torderel.Security.Dcpm.Properties;
using Torderel.Security.Iam.Contracts;
using Torderel.Security.Iam.Database;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement;
using Torderel.Security.Iam.InternalContracts.DataContracts.PasswordManagement;
using Namespace = Torderel.Security.IdentityManagement.Namespace;
using ObjectBuilder = Torderel.Framework.ObjectBuilder;
using PlugInModel = Torderel.Framework.PlugInModel;
using ServiceModel = Torderel.Framework.ServiceModel;

namespace Torderel.Security.Dcpm
{
    /// <summary>
    /// One class implements both the reader and the manager interfaces, and both are named as
    /// services, so a single instance answers either lookup.
    /// </summary>
    [PlugInModel.Service(typeof (IPasswordEntryReader))]
    [PlugInModel.Service(typeof (IPasswordEntryManager))]
    public class PasswordEntryManager : IPasswordEntryManager, IPasswordEntryReader
    {
        #region Fields

        /// <summary>
        /// Backing fields for the lazily filled properties below: each stays null until its getter
        /// first runs, except that the second constructor sets iamEnvironment and configDb
        /// directly.
        /// </summary>
        private IIamEnvironment iamEnvironment;
        private IConfigDB configDb;
        private IConfigurationManager configurationManager;

        #endregion

        #region Lifecycle

        /// <summary>
        /// Used by the object builder: builds the concrete collaborators itself and leaves
        /// AuthorizationService to service-dependency injection, while ConfigDb, IamEnvironment and
        /// ConfigurationManager are resolved from WorkItem on first use.
        /// </summary>
        [ObjectBuilder.InjectionConstructor]
        public PasswordEntryManager([ObjectBuilder.Dependency] WorkItem workItem)
        {
            WorkItem = workItem;
            IamConnectionManager = Iam.Database.IamConnectionManager.GetInstance(workItem);
            CommandExecutor = new CommandExecutor();
            CryptoService = new NukoCryptoService();
            PasswordEntryBinaryDataConverter = new PasswordEntryBinaryDataConverter();
            PasswordEntryValidator = new PasswordEntryValidator();
        }

        /// <summary>
        /// Takes every collaborator explicitly, so WorkItem stays null and ConfigurationManager
        /// returns null; ConfigDb and IamEnvironment must therefore come from these arguments,
        /// because their lazy getters read WorkItem. configDbManager must be non-null, since its
        /// ConfigDB is read here.
        /// </summary>
        public PasswordEntryManager(IIamConnectionManager iamConnectionManager, ICommandExecutor commandExecutor,
            ICryptoService cryptoService, IPasswordEntryBinaryDataConverter passwordEntryBinaryDataConverter,
            IPasswordEntryValidator passwordEntryValidator, IAuthorizationService authorizationService,
            IIamEnvironment iamEnvironment, IConfigDBManager configDbManager)
        {
            IamConnectionManager = iamConnectionManager;
            CommandExecutor = commandExecutor;
            CryptoService = cryptoService;
            PasswordEntryBinaryDataConverter = passwordEntryBinaryDataConverter;
            PasswordEntryValidator = passwordEntryValidator;
            AuthorizationService = authorizationService;
            IamEnvironment = iamEnvironment;
            ConfigDb = configDbManager.ConfigDB;
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised only after a successful write in the explicit-connection overloads, which is
        /// before the wrapping overload commits. Added and Updated carry the entry re-read from the
        /// table through the same connection and transaction, and Deleted carries the consultant
        /// number that was passed in.
        /// </summary>
        public event EventHandler<PasswordEntry> PasswordEntryAdded;
        public event EventHandler<UpdatedPasswordEntryEventArgs> PasswordEntryUpdated;
        public event EventHandler<int> PasswordEntryDeleted;

        #endregion

        #region Properties

        /// <summary>
        /// Set only by the injection constructor; the lazy getters below use it to resolve
        /// services.
        /// </summary>
        private WorkItem WorkItem { get; set; }

        public IIamConnectionManager IamConnectionManager { get; set; }

        public ICommandExecutor CommandExecutor { get; set; }

        public ICryptoService CryptoService { get; set; }

        public IPasswordEntryBinaryDataConverter PasswordEntryBinaryDataConverter { get; set; }

        public IPasswordEntryValidator PasswordEntryValidator { get; set; }

        [ServiceModel.ServiceDependency]
        public IAuthorizationService AuthorizationService { get; set; }

        /// <summary>
        /// Resolved once from the WorkItem's services and then cached; stays null when WorkItem is
        /// null, which is the case after the second constructor.
        /// </summary>
        private IConfigurationManager ConfigurationManager
        {
            get
            {
                if (WorkItem != null && configurationManager == null)
                {
                    configurationManager = WorkItem.Services.Get<IConfigurationManager>();
                }

                return configurationManager;
            }
        }

        /// <summary>
        /// When nothing was assigned, it is fetched on the first read from the WorkItem's
        /// IConfigDBManager and kept for later reads.
        /// </summary>
        public IConfigDB ConfigDb
        {
            get
            {
                if (configDb == null)
                {
                    configDb = WorkItem.Services.Get<IConfigDBManager>(true).ConfigDB;
                }

                return configDb;
            }
            set { configDb = value; }
        }

        /// <summary>
        /// Created on the first read from ConfigurationManager; every offline-mode check and
        /// token-file read in this class goes through it.
        /// </summary>
        private IIamEnvironment IamEnvironment
        {
            get
            {
                if (iamEnvironment == null)
                {
                    iamEnvironment = new IamEnvironment(ConfigurationManager);
                }

                return iamEnvironment;
            }
            set { iamEnvironment = value; }
        }

        /// <summary>
        /// Asked anew on every access, with no caching. Every write overload checks it before its
        /// argument guards, so an unauthorized caller gets a Failure result instead of an
        /// exception, even for null arguments.
        /// </summary>
        private bool IsAllowed
        {
            get { return AuthorizationService.IsAllowed(ResourceInfo.CreateResourceInfoForApplicationRequest("B0000549")); }
        }

        #endregion

        #region Private Methods

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Der IDataReader wird in der Methode geschlossen.")]
        private IEnumerable<PasswordEntry> GeneratePasswordEntriesFromCommand(SqlCommand command)
        {
            // Rows are copied into a list, so the reader is closed before the method returns and
            // all decryption errors surface here rather than later during enumeration.
            List<PasswordEntry> passwordEntries = new List<PasswordEntry>();
            using (IDataReader dataReader = CommandExecutor.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    byte[] encryptedBinaryData = (byte[]) dataReader["data"];
                    // Decrypt, then convert with the database id, which is the reverse of the
                    // encrypt-after-convert order used when writing.
                    byte[] binaryData = CryptoService.Decrypt(encryptedBinaryData);
                    PasswordEntry passwordEntry =
                        PasswordEntryBinaryDataConverter.ToPasswordEntry(binaryData,
                            CryptoService.GetDatabaseId());
                    // Binds each decrypted payload to its row key. For example, a row keyed 12345
                    // whose blob decodes to consultant number 54321 throws
                    // InvalidConsultantIdException. That is not a SqlException, so it passes
                    // straight through the catch blocks of the read methods.
                    if (Convert.ToInt32(dataReader["consultantId"]) != passwordEntry.ConsultantNumber)
                    {
                        throw new InvalidConsultantIdException();
                    }

                    passwordEntries.Add(passwordEntry);
                }
            }

            return passwordEntries;
        }

        /// <summary>
        /// All entries in one call share a single local-time timestamp. The editor name is empty
        /// when the current principal is not a TorderelPrincipal. The passed-in objects are changed
        /// in place.
        /// </summary>
        private static void RefreshModifiedFields(IEnumerable<PasswordEntry> passwordEntries)
        {
            TorderelPrincipal principal = Thread.CurrentPrincipal as TorderelPrincipal;
            string modifiedUsername = principal != null ? principal.DisplayName : string.Empty;
            DateTime modifiedDateTime = DateTime.Now;

            foreach (PasswordEntry passwordEntry in passwordEntries)
            {
                passwordEntry.ModifiedUsername = modifiedUsername;
                passwordEntry.ModifiedDateTime = modifiedDateTime;
            }
        }

        private static void RefreshModifiedFields(PasswordEntry passwordEntry)
        {
            // Wraps the single entry so both overloads stamp the same way.
            RefreshModifiedFields(new List<PasswordEntry> {passwordEntry});
        }

        #endregion

        #region IPasswordEntryManager Members

        public OperationResult CreatePasswordEntry(PasswordEntry passwordEntry)
        {
            // The offline check comes first, so in offline mode no connection is opened and no
            // authorization check runs.
            if (IamEnvironment.CanUseOfflineToken(ConfigDb))
            {
                return new OperationResult(ResultCategoryTypes.Failure, "CNP04006",
                    Resources.PasswordCreationNotAllowedIsOfflineMode);
            }

            using (IIamConnection iamConnection = IamConnectionManager.GetOpenedConnectionForWriting())
            {
                OperationResult result = CreatePasswordEntry(passwordEntry, iamConnection.Connection,
                    iamConnection.Transaction);
                // Only SuccessWithUserMessage leads to a commit. For any other result, the using
                // block disposes the connection without a commit call.
                if (result.ResultCategory ==
                    ResultCategoryTypes.SuccessWithUserMessage)
                {
                    iamConnection.CommitTransactionForPasswordAdministration();
                }

                return result;
            }
        }

        public OperationResult CreatePasswordEntry(PasswordEntry passwordEntry, SqlConnection sqlConnection)
        {
            return CreatePasswordEntry(passwordEntry, sqlConnection, null);
        }

        /// <summary>
        /// Order matters here: authorization comes first, then argument guards, then validation,
        /// which throws InvalidPasswordEntryException. The entry is stamped only after it passes,
        /// so a rejected entry keeps its old editor and time. Only then is it converted, encrypted
        /// and inserted.
        /// </summary>
        public OperationResult CreatePasswordEntry(PasswordEntry passwordEntry, SqlConnection sqlConnection,
            SqlTransaction sqlTransaction)
        {
            if (!IsAllowed)
            {
                return new OperationResult(ResultCategoryTypes.Failure, "CNP04001",
                    Resources.PasswordCreationNotAllowed);
            }

            Guard.ArgumentNotNull(passwordEntry, "passwordEntry");
            Guard.ArgumentNotNull(sqlConnection, "sqlConnection");

            ValidatePasswordEntryAndThrowExceptionIfNecessary(passwordEntry);

            RefreshModifiedFields(passwordEntry);

            OperationResult operationResult = new OperationResult();
            try
            {
                // A null sqlTransaction leaves the command outside any transaction, which is what
                // the two-argument overload relies on.
                SqlCommand command = sqlConnection.CreateCommand();
                command.Transaction = sqlTransaction;
                command.CommandText =
                    "INSERT INTO [TORDEREL].[u_iam_rz_passwords] ([consultantId], [data]) " +
                    "VALUES (@consultantId, @newData)";
                command.Parameters.AddWithValue("@consultantId", passwordEntry.ConsultantNumber);
                // The payload is built with the database id and then encrypted.
                // GeneratePasswordEntriesFromCommand reverses exactly these steps when reading.
                command.Parameters.AddWithValue("@newData",
                    CryptoService.Encrypt(PasswordEntryBinaryDataConverter.ToBinaryData(passwordEntry,
                        CryptoService.GetDatabaseId())));
                CommandExecutor.ExecuteNonQuery(command);
                // Re-reading happens only when someone subscribed. It uses the same connection and
                // transaction, so it sees the insert before any commit.
                if (PasswordEntryAdded != null)
                {
                    OnPasswordEntryAdded(ReadPasswordEntry(passwordEntry.ConsultantNumber,
                        sqlConnection, sqlTransaction).PasswordEntry);
                }
                operationResult.ResultCategory = ResultCategoryTypes.SuccessWithUserMessage;
            }
            catch (SqlException ex)
            {
                Tracer.Error(Namespace.TraceCategory, ex.ToString());
                operationResult.ResultCategory = ResultCategoryTypes.Failure;
                operationResult.MessageText = ex.ToString();
            }

            return operationResult;
        }

        public OperationResult CreatePasswordEntries(IList<PasswordEntry> passwordEntries)
        {
            // Same flow as the single-entry wrapper: refuse offline, open a write connection,
            // delegate, and commit only on SuccessWithUserMessage.
            if (IamEnvironment.CanUseOfflineToken(ConfigDb))
            {
                return new OperationResult(ResultCategoryTypes.Failure, "CNP04006",
                    Resources.PasswordCreationNotAllowedIsOfflineMode);
            }

            using (IIamConnection iamConnection = IamConnectionManager.GetOpenedConnectionForWriting())
            {
                OperationResult result = CreatePasswordEntries(passwordEntries, iamConnection.Connection,
                    iamConnection.Transaction);
                if (result.ResultCategory ==
                    ResultCategoryTypes.SuccessWithUserMessage)
                {
                    iamConnection.CommitTransactionForPasswordAdministration();
                }

                return result;
            }
        }

        public OperationResult CreatePasswordEntries(IList<PasswordEntry> passwordEntries,
            SqlConnection sqlConnection)
        {
            return CreatePasswordEntries(passwordEntries, sqlConnection, null);
        }

        public OperationResult CreatePasswordEntries(IList<PasswordEntry> passwordEntries, SqlConnection sqlConnection,
            SqlTransaction sqlTransaction)
        {
            if (!IsAllowed)
            {
                return new OperationResult(ResultCategoryTypes.Failure, "CNP04001",
                    Resources.PasswordCreationNotAllowed);
            }

            Guard.ArgumentNotNull(passwordEntries, "passwordEntries");
            Guard.ArgumentNotNull(sqlConnection, "sqlConnection");

            // Every entry is validated before any SQL runs, so a single invalid entry throws and
            // nothing is inserted.
            ValidatePasswordEntriesAndThrowExceptionIfNecessary(passwordEntries);

            RefreshModifiedFields(passwordEntries);

            OperationResult operationResult = new OperationResult();
            // An empty list counts as success without touching the database, but only after the
            // authorization check and the guards have passed.
            if (passwordEntries.Count == 0)
            {
                operationResult.ResultCategory = ResultCategoryTypes.SuccessWithUserMessage;
                return operationResult;
            }

            try
            {
                SqlCommand command = sqlConnection.CreateCommand();
                command.Transaction = sqlTransaction;
                StringBuilder stringBuilder =
                    new StringBuilder("INSERT INTO TORDEREL.u_iam_rz_passwords (consultantId, data) VALUES");
                // Builds one multi-row INSERT with parameters numbered by index. For two entries
                // the text becomes "... VALUES (@consultantId0, @data0), (@consultantId1, @data1)"
                // once the trailing comma is trimmed. SQL Server caps a command at 2100 parameters
                // and a VALUES list at 1000 rows, so larger batches come back as a Failure through
                // the SqlException handler.
                for (int i = 0; i < passwordEntries.Count; i++)
                {
                    stringBuilder.Append(string.Format(CultureInfo.InvariantCulture,
                        " (@consultantId{0}, @data{0}),", i));
                    command.Parameters.AddWithValue("@consultantId" + i, passwordEntries[i].ConsultantNumber);
                    byte[] binaryData = PasswordEntryBinaryDataConverter.ToBinaryData(passwordEntries[i],
                        CryptoService.GetDatabaseId());
                    binaryData = CryptoService.Encrypt(binaryData);
                    command.Parameters.AddWithValue("@data" + i, binaryData);
                }

                // Removes the comma left after the last value tuple.
                command.CommandText = stringBuilder.ToString().TrimEnd(',');
                // Any mismatch between rows affected and entries given returns Failure, so the
                // wrapping overload does not commit.
                if (CommandExecutor.ExecuteNonQuery(command) != passwordEntries.Count)
                {
                    operationResult.ResultCategory = ResultCategoryTypes.Failure;
                    operationResult.MessageText = "Es konnten nicht alle Beraternummer-Kennwörter angelegt werden!";
                    return operationResult;
                }

                operationResult.ResultCategory = ResultCategoryTypes.SuccessWithUserMessage;
                if (PasswordEntryAdded != null)
                {
                    // One SELECT runs per entry within the same transaction, so each Added event
                    // carries the stored form of its entry.
                    foreach (PasswordEntry passwordEntry in passwordEntries)
                    {
                        OnPasswordEntryAdded(ReadPasswordEntry(passwordEntry.ConsultantNumber,
                            sqlConnection, sqlTransaction).PasswordEntry);
                    }
                }
            }
            catch (SqlException ex)
            {
                Tracer.Error(Namespace.TraceCategory, ex.ToString());
                operationResult.ResultCategory = ResultCategoryTypes.Failure;
                operationResult.MessageText = ex.ToString();
            }

            return operationResult;
        }

        public PasswordEntryResponse ReadPasswordEntry(int consultantNumber)
        {
            // In offline mode the whole token file is read on every call and the first entry with
            // a matching number is returned. The database is not used.
            if (IamEnvironment.CanUseOfflineToken(ConfigDb))
            {
                List<PasswordEntry> passwordEntries =
                    IamEnvironment.ReadToken<List<PasswordEntry>>(
                        IamEnvironment.DataCenterPasswordsFileName(ConfigDb));
                PasswordEntryResponse passwordEntryResponse = new PasswordEntryResponse();
                passwordEntryResponse.PasswordEntry =
                    passwordEntries.FirstOrDefault(pe => pe.ConsultantNumber == consultantNumber);
                if (passwordEntryResponse.PasswordEntry == null)
                {
                    passwordEntryResponse.Result.ResultCategory = ResultCategoryTypes.Failure;
                    passwordEntryResponse.Result.MessageText =
                        "Das Beraternummer-Kennwort für die übergebene Beraternummer wurde nicht gefunden!";
                }
                else
                {
                    passwordEntryResponse.Result.ResultCategory = ResultCategoryTypes.SuccessWithUserMessage;
                }

                return passwordEntryResponse;
            }

            // The read connection's transaction is never committed here; the connection is only
            // disposed.
            using (IIamConnection iamConnection = IamConnectionManager.GetOpenedConnectionForReading())
            {
                return ReadPasswordEntry(consultantNumber, iamConnection.Connection, iamConnection.Transaction);
            }
        }

        public PasswordEntryResponse ReadPasswordEntry(int consultantNumber, SqlConnection sqlConnection)
        {
            return ReadPasswordEntry(consultantNumber, sqlConnection, null);
        }

        /// <summary>
        /// Returns Failure with a not-found message when no row matches. SingleOrDefault throws
        /// InvalidOperationException if more than one row has the number, and that exception is not
        /// caught here.
        /// </summary>
        public PasswordEntryResponse ReadPasswordEntry(int consultantNumber, SqlConnection sqlConnection,
            SqlTransaction sqlTransaction)
        {
            Guard.ArgumentNotNull(consultantNumber, "consultantNumber");
            Guard.ArgumentNotNull(sqlConnection, "sqlConnection");

            PasswordEntryResponse passwordEntryResponse = new PasswordEntryResponse();
            try
            {
                SqlCommand command = sqlConnection.CreateCommand();
                command.Transaction = sqlTransaction;
                command.CommandText =
                    "SELECT [consultantId], [data] " +
                    "FROM [TORDEREL].[u_iam_rz_passwords] " +
                    "WHERE [consultantId] = @consultantId";
                command.Parameters.AddWithValue("@consultantId", consultantNumber);
                passwordEntryResponse.PasswordEntry =
                    GeneratePasswordEntriesFromCommand(command).SingleOrDefault();
                if (passwordEntryResponse.PasswordEntry == null)
                {
                    passwordEntryResponse.Result.ResultCategory = ResultCategoryTypes.Failure;
                    passwordEntryResponse.Result.MessageText =
                        "Das Beraternummer-Kennwort für die übergebene Beraternummer wurde nicht gefunden!";
                    return passwordEntryResponse;
                }

                passwordEntryResponse.Result.ResultCategory = ResultCategoryTypes.SuccessWithUserMessage;
            }
            catch (SqlException ex)
            {
                Tracer.Error(Namespace.TraceCategory, ex.ToString());
                passwordEntryResponse.Result.ResultCategory = ResultCategoryTypes.Failure;
                passwordEntryResponse.Result.MessageText = ex.ToString();
            }

            return passwordEntryResponse;
        }

        public OperationResult UpdatePasswordEntry(int consultantNumber, PasswordEntry passwordEntry)
        {
            // Same flow as the create wrapper, with its own offline refusal code.
            if (IamEnvironment.CanUseOfflineToken(ConfigDb))
            {
                return new OperationResult(ResultCategoryTypes.Failure, "CNP04004",
                    Resources.PasswordModificationNotAllowedIsOfflineMode);
            }

            using (IIamConnection iamConnection = IamConnectionManager.GetOpenedConnectionForWriting())
            {
                OperationResult result = UpdatePasswordEntry(consultantNumber, passwordEntry,
                    iamConnection.Connection, iamConnection.Transaction);
                if (result.ResultCategory == ResultCategoryTypes.SuccessWithUserMessage)
                {
                    iamConnection.CommitTransactionForPasswordAdministration();
                }

                return result;
            }
        }

        public OperationResult UpdatePasswordEntry(int consultantNumber, PasswordEntry passwordEntry,
            SqlConnection sqlConnection)
        {
            return UpdatePasswordEntry(consultantNumber, passwordEntry, sqlConnection, null);
        }

        /// <summary>
        /// consultantNumber selects the existing row, while passwordEntry.ConsultantNumber becomes
        /// its new key, so an update can move an entry. For example, with 1234 and an entry for
        /// 5678, row 1234 becomes row 5678 with a fresh blob. The same checks and stamping as for
        /// creation apply.
        /// </summary>
        public OperationResult UpdatePasswordEntry(int consultantNumber, PasswordEntry passwordEntry,
            SqlConnection sqlConnection, SqlTransaction sqlTransaction)
        {
            if (!IsAllowed)
            {
                return new OperationResult(ResultCategoryTypes.Failure, "CNP04002",
                    Resources.PasswordModificationNotAllowed);
            }

            Guard.ArgumentNotNull(consultantNumber, "consultantNumber");
            Guard.ArgumentNotNull(passwordEntry, "passwordEntry");
            Guard.ArgumentNotNull(sqlConnection, "sqlConnection");

            ValidatePasswordEntryAndThrowExceptionIfNecessary(passwordEntry);

            RefreshModifiedFields(passwordEntry);

            OperationResult operationResult = new OperationResult();
            try
            {
                SqlCommand command = sqlConnection.CreateCommand();
                command.Transaction = sqlTransaction;
                command.CommandText =
                    "UPDATE [TORDEREL].[u_iam_rz_passwords] " +
                    "SET [data] = @newData, [consultantId] = @newConsultantId " +
                    "WHERE [consultantId] = @consultantId";
                command.Parameters.AddWithValue("@consultantId", consultantNumber);
                command.Parameters.AddWithValue("@newConsultantId", passwordEntry.ConsultantNumber);
                command.Parameters.AddWithValue("@newData",
                    CryptoService.Encrypt(PasswordEntryBinaryDataConverter.ToBinaryData(passwordEntry,
                        CryptoService.GetDatabaseId())));
                // Zero affected rows means no row had the old number, and this is reported as not
                // found.
                if (CommandExecutor.ExecuteNonQuery(command) == 0)
                {
                    operationResult.ResultCategory = ResultCategoryTypes.Failure;
                    operationResult.MessageText =
                        "Das Beraternummer-Kennwort für die übergebene Beraternummer wurde nicht gefunden!";
                    return operationResult;
                }
                operationResult.ResultCategory = ResultCategoryTypes.SuccessWithUserMessage;

                if (PasswordEntryUpdated != null)
                {
                    // The re-read uses the new number; the original number travels separately so
                    // subscribers can relate the two.
                    UpdatedPasswordEntryEventArgs eventArgs = new UpdatedPasswordEntryEventArgs
                    {
                        OriginalConsultantNumber = consultantNumber,
                        UpdatedPasswordEntry =
                            ReadPasswordEntry(passwordEntry.ConsultantNumber, sqlConnection, sqlTransaction)
                                .PasswordEntry
                    };
                    OnPasswordEntryUpdated(eventArgs);
                }
            }
            catch (SqlException ex)
            {
                Tracer.Error(Namespace.TraceCategory, ex.ToString());
                operationResult.ResultCategory = ResultCategoryTypes.Failure;
                operationResult.MessageText = ex.ToString();
            }

            return operationResult;
        }

        public OperationResult DeletePasswordEntry(int consultantNumber)
        {
            // Same flow as the other write wrappers, with its own offline refusal code.
            if (IamEnvironment.CanUseOfflineToken(ConfigDb))
            {
                return new OperationResult(ResultCategoryTypes.Failure, "CNP04005",
                    Resources.PasswordDeletionNotAllowedIsOfflineMode);
            }

            using (IIamConnection iamConnection = IamConnectionManager.GetOpenedConnectionForWriting())
            {
                OperationResult result = DeletePasswordEntry(consultantNumber, iamConnection.Connection,
                    iamConnection.Transaction);
                if (result.ResultCategory == ResultCategoryTypes.SuccessWithUserMessage)
                {
                    iamConnection.CommitTransactionForPasswordAdministration();
                }

                return result;
            }
        }

        public OperationResult DeletePasswordEntry(int consultantNumber, SqlConnection sqlConnection)
        {
            return DeletePasswordEntry(consultantNumber, sqlConnection, null);
        }

        /// <summary>
        /// No validation and no stamping happen here; only authorization and the guards run before
        /// the DELETE.
        /// </summary>
        public OperationResult DeletePasswordEntry(int consultantNumber, SqlConnection sqlConnection,
            SqlTransaction sqlTransaction)
        {
            if (!IsAllowed)
            {
                return new OperationResult(ResultCategoryTypes.Failure, "CNP04003",
                    Resources.PasswordDeletionNotAllowed);
            }

            Guard.ArgumentNotNull(consultantNumber, "consultantNumber");
            Guard.ArgumentNotNull(sqlConnection, "sqlConnection");

            OperationResult operationResult = new OperationResult();
            try
            {
                SqlCommand command = sqlConnection.CreateCommand();
                command.Transaction = sqlTransaction;
                command.CommandText =
                    "DELETE FROM " +
                    "[TORDEREL].[u_iam_rz_passwords] " +
                    "WHERE [consultantId] = @consultantId";
                command.Parameters.AddWithValue("@consultantId", consultantNumber);
                // Zero affected rows is reported as not found, and the event is not raised.
                if (CommandExecutor.ExecuteNonQuery(command) == 0)
                {
                    operationResult.ResultCategory = ResultCategoryTypes.Failure;
                    operationResult.MessageText =
                        "Das Beraternummer-Kennwort für die übergebene Beraternummer wurde nicht gefunden!";
                    return operationResult;
                }
                operationResult.ResultCategory = ResultCategoryTypes.SuccessWithUserMessage;

                if (PasswordEntryDeleted != null)
                {
                    OnPasswordEntryDeleted(consultantNumber);
                }
            }
            catch (SqlException ex)
            {
                Tracer.Error(Namespace.TraceCategory, ex.ToString());
                operationResult.ResultCategory = ResultCategoryTypes.Failure;
                operationResult.MessageText = ex.ToString();
            }

            return operationResult;
        }

        public PasswordEntriesResponse GetAllPasswordEntries()
        {
            // In offline mode the token file contents are returned unchanged and always marked as
            // success. The nested initializer assigns ResultCategory on the existing Result object
            // rather than replacing it.
            if (IamEnvironment.CanUseOfflineToken(ConfigDb))
            {
                return new PasswordEntriesResponse()
                {
                    PasswordEntries = IamEnvironment.ReadToken<List<PasswordEntry>>(
                        IamEnvironment.DataCenterPasswordsFileName(ConfigDb)),
                    Result = {ResultCategory = ResultCategoryTypes.SuccessWithUserMessage},
                };
            }

            using (IIamConnection iamConnection = IamConnectionManager.GetOpenedConnectionForReading())
            {
                return GetAllPasswordEntries(iamConnection.Connection, iamConnection.Transaction);
            }
        }

        public PasswordEntriesResponse GetAllPasswordEntries(SqlConnection sqlConnection)
        {
            return GetAllPasswordEntries(sqlConnection, null);
        }

        /// <summary>
        /// An empty table yields an empty list with success. A row that fails the consultant-number
        /// check throws out of this method instead of producing a Failure result.
        /// </summary>
        public PasswordEntriesResponse GetAllPasswordEntries(SqlConnection sqlConnection, SqlTransaction sqlTransaction)
        {
            PasswordEntriesResponse passwordEntriesResponse = new PasswordEntriesResponse();
            try
            {
                SqlCommand command = sqlConnection.CreateCommand();
                command.Transaction = sqlTransaction;
                command.CommandText =
                    "SELECT [consultantId], [data] " +
                    "FROM [TORDEREL].[u_iam_rz_passwords]";
                passwordEntriesResponse.PasswordEntries = GeneratePasswordEntriesFromCommand(command);
                passwordEntriesResponse.Result.ResultCategory = ResultCategoryTypes.SuccessWithUserMessage;
            }
            catch (SqlException ex)
            {
                Tracer.Error(Namespace.TraceCategory, ex.ToString());
                passwordEntriesResponse.Result.ResultCategory = ResultCategoryTypes.Failure;
                passwordEntriesResponse.Result.MessageText = ex.ToString();
            }

            return passwordEntriesResponse;
        }

        #endregion

        #region Protected

        protected virtual void OnPasswordEntryAdded(PasswordEntry e)
        {
            // The delegate is copied to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation. These methods are virtual,
            // so subclasses can hook each event.
            EventHandler<PasswordEntry> handler = PasswordEntryAdded;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnPasswordEntryUpdated(UpdatedPasswordEntryEventArgs e)
        {
            EventHandler<UpdatedPasswordEntryEventArgs> handler = PasswordEntryUpdated;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnPasswordEntryDeleted(int e)
        {
            EventHandler<int> handler = PasswordEntryDeleted;
            if (handler != null) handler(this, e);
        }

        #endregion

        #region Private methods

        private void ValidatePasswordEntriesAndThrowExceptionIfNecessary(IList<PasswordEntry> passwordEntries)
        {
            // Stops at the first invalid entry by throwing; later entries are not checked.
            foreach (PasswordEntry passwordEntry in passwordEntries)
            {
                ValidatePasswordEntryAndThrowExceptionIfNecessary(passwordEntry);
            }
        }

        private void ValidatePasswordEntryAndThrowExceptionIfNecessary(PasswordEntry passwordEntry)
        {
            Guard.ArgumentNotNull(passwordEntry, "passwordEntry");

            // Any reason other than None is wrapped in the exception, so the caller learns which
            // rule failed.
            InvalidPasswordEntryReason invalidPasswordEntryReason = PasswordEntryValidator.Validate(passwordEntry);
            if (invalidPasswordEntryReason != InvalidPasswordEntryReason.None)
            {
                throw new InvalidPasswordEntryException(invalidPasswordEntryReason);
            }
        }

        #endregion
    }
}
