using EvviNo.Hub.SfdAgent.Common;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    /// <summary>
    /// An abstraction defining state store operations such as creating, updating store records
    /// </summary>
    public interface IStateStore
    {
        /// <summary>
        /// Deletes a store record from disk
        /// </summary>
        bool DeleteStore(string store);

        /// <summary>
        /// Deletes a record under a specific store record
        /// </summary>
        bool DeleteRecord(string store, string recordName);

        /// <summary>
        /// Opens the state record.
        /// </summary>
        /// <param name="readOnly">Indicates whether the record should be retrieved (opened) in read-only mode. If <c>true</c>.</param>
        /// <param name="record">The output state record object.</param>
        /// <returns><c>true</c> if the main state record was retrieved (opened) successfully,
        /// otherwise <c>false</c>.</returns>
        bool OpenBaseRecord(bool readOnly, out IStateRecord record);

        /// <summary>
        /// Checks whether the store record with the given name exists.
        /// </summary>
        /// <param name="name">Name of the store record to retrieve.</param>
        /// <returns><c>true</c> if the store record exists, otherwise <c>false</c>.</returns>
        bool HasStore(string name);

        /// <summary>
        /// Retrieves the store record with the given name.
        /// </summary>
        /// <param name="name">Name of the store record to retrieve.</param>
        /// <param name="readOnly">Indicates whether the record should be retrieved (opened) in read-only mode. If <c>true</c>.</param>
        /// <param name="record">The output store record object.</param>
        /// <returns><c>true</c> if the store record was successfully retrieved (opened), otherwise <c>false</c>.</returns>
        bool OpenStore(string name, bool readOnly, out IStateRecord record);

        /// <summary>
        /// Retrieves or creates a store record with the given name.
        /// </summary>
        /// <param name="name">Name of the store record to retrieve or create if it doesn't exist.</param>
        /// <param name="readOnly">Indicates whether the record should be retrieved (opened) in read-only mode. If <c>true</c>.</param>
        /// <param name="create">Indicates whether the record should be created if it does not exist.</param>
        /// <param name="record">The output store record object.</param>
        /// <returns><c>true</c> if the store record was successfully retrieved (opened) or created,
        /// otherwise <c>false</c>.</returns>
        bool OpenStore(string name, bool readOnly, bool create, out IStateRecord record);

        /// <summary>
        /// Retrieves or creates a store record with the given name.
        /// </summary>
        /// <param name="name">Name of the store record to retrieve or create if it doesn't exist.</param>
        /// <param name="record">The output store record object.</param>
        /// <returns><c>true</c> if the store record was successfully retrieved or created, otherwise <c>false</c>.</returns>
        bool OpenOrCreateStore(string name, out IStateRecord record);

        /// <summary>
        /// Retrieves the default record named "Default".
        /// </summary>
        bool OpenRecord(out IStateRecord record);

        /// <summary>
        /// Retrieves the store record with the given name.
        /// </summary>
        /// <param name="name">Name of the store record to retrieve.</param>
        /// <param name="childRecordName">Name of the store child record to retrieve.</param>
        /// <param name="readOnly">Indicates whether the record should be retrieved (opened) in read-only mode. If <c>true</c>.</param>
        /// <param name="record">The output store record object.</param>
        /// <returns><c>true</c> if the store child record was successfully retrieved (opened), otherwise <c>false</c>.</returns>
        bool OpenRecord(string name, string childRecordName, bool readOnly, out IStateRecord record);

        /// <summary>
        /// Retrieves the store record with the given name.
        /// </summary>
        /// <param name="name">Name of the store record to retrieve.</param>
        /// <param name="childRecordName">Name of the store child record to retrieve.</param>
        /// <param name="readOnly">Indicates whether the record should be retrieved (opened) in read-only mode. If <c>true</c>.</param>
        /// <param name="createIfNotExists">Indicates whether the record should be created if it does not exist.</param>
        /// <param name="record">The output store record object.</param>
        /// <returns><c>true</c> if the store child record was successfully retrieved (opened), otherwise <c>false</c>.</returns>
        bool OpenRecord(string name, string childRecordName, bool readOnly, bool createIfNotExists, out IStateRecord record);

        /// <summary>
        /// Retrieves or creates a store record with the given name.
        /// </summary>
        /// <param name="name">Name of the store record to retrieve.</param>
        /// <param name="childRecordName">Name of the store child record to retrieve or create if it doesn't exist.</param>
        /// <param name="record">The output store record object.</param>
        /// <returns><c>true</c> if the store child record was successfully retrieved (opened) or created,
        /// otherwise <c>false</c>.</returns>
        bool OpenOrCreateRecord(string name, string childRecordName, out IStateRecord record);

        /// <summary>
        /// Open or create a volatile store record with the given name. This record is stored in RAM and should be used for test only purpose. 
        /// </summary>
        bool OpenVolatileRecord(string name, string childRecordName, out IStateRecord record);

        /// <summary>
        /// Moves record(s) from soruce to destination store.
        /// </summary>
        bool MoveRecord(IStateRecord sourceStore, string destStoreName, string recordName);

        /// <summary>
        /// Copies record(s) from soruce to destination store without deleting existing record from source store.
        /// </summary>
        bool CopyRecord(IStateRecord sourceStore, string destStoreName, string recordName);

        /// <summary>
        /// Update registry key ACL for hub providers
        /// </summary>
        bool SanitizeRegistryPermissions();
    }
}
