using System;
using System.Collections.Generic;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    /// <summary>
    /// Represents a "state" container object where SFD agents can save persistent data.
    /// </summary>
    /// <remarks>State records are agnostic of the storage provider. This object provides methods allowing for
    /// storing and retrieving persistent values. Additionally, they provide the means for creating child state record objects from which
    /// values can be retrieved and stored, without requiring the creation of new IStateRecord objects.
    /// </remarks>
    public interface IStateRecord : IEnumerable<IStateRecord>, IDisposable
    {
        /// <summary>
        /// Indicates whether the record opened is read-write (<c>false</c>) or read-only (<c>true</c>).
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets or sets the name of the record.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the full path of the record.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Checks if the current record exists.
        /// </summary>
        /// <remarks>State records exist upon creation of the instance.</remarks>
        /// <returns><c>true</c> if the current record exists (was created);
        /// otherwise <c>false</c> it the record no longer exists (i.e. was deleted).</returns>
        bool Exists();

        /// <summary>
        /// Checks if the child state record exists.
        /// </summary>
        /// <param name="name">Name of the child <see cref="IStateRecord"/>.</param>
        /// <returns><c>true</c> if the state record with the give <paramref name="name"/> exists,
        /// otherwise <c>false</c>.</returns>
        bool HasRecord(string name);

        /// <summary>
        /// Returns a child <see cref="IStateRecord"/> instance for the requested <paramref name="name"/>.
        /// </summary>
        /// <param name="name">Name of the record.</param>
        /// <param name="readOnly">Indicates whether the record should be retrieved in read-only mode.</param>
        /// <param name="record">Output child <see cref="IStateRecord"/> instance with the given <paramref name="name"/>,
        /// if it was found, otherwise <c>null</c>.</param>
        /// <returns><c>true</c> if the child state record with the <paramref name="name"/> was found,
        /// otherwise <c>false</c>.</returns>
        bool GetRecord(string name, bool readOnly, out IStateRecord record);

        /// <summary>
        /// Save a child <see cref="IStateRecord"/> instance.
        /// </summary>
        /// <param name="record"><see cref="IStateRecord"/> instance to save as a child of the current record.</param>
        /// <returns><c>true</c> if the childstate record was successfully saved,
        /// otherwise <c>false</c>.</returns>
        bool AddRecord(IStateRecord record);

        /// <summary>
        /// Returns or creates a child <see cref="IStateRecord"/> instance for the requested <paramref name="name"/>.
        /// <para>Note that the returned record will be opened for read-write access.</para>
        /// </summary>
        /// <param name="name">Name of the record.</param>
        /// <returns>If a child state record matching the given <paramref name="name"/> exists it will be returned,
        /// otherwise a new record will be created and returned.</returns>
        IStateRecord GetOrCreateRecord(string name);

        /// <summary>
        /// Returns all child <see cref="IStateRecord"/> objects of the current state record.
        /// </summary>
        /// <param name="readOnly">Indicates whether the records should be retrieved in read-only mode.</param>
        /// <returns><see cref="IStateRecord"/>s objects stored as children of the current record.</returns>
        IEnumerable<IStateRecord> GetRecords(bool readOnly);

        /// <summary>
        /// Deletes a child <see cref="IStateRecord"/> object with the given name.
        /// </summary>
        /// <param name="name">Name of the child record.</param>
        /// <returns><c>true</c> if the record was deleted,
        /// otherwise <c>false</c>.</returns>
        bool DeleteRecord(string name);

        /// <summary>
        /// Deletes the current <see cref="IStateRecord"/> object.
        /// </summary>
        /// <returns><c>true</c> if the current was deleted,
        /// otherwise <c>false</c>.</returns>
        bool Delete();

        /// <summary>
        /// Checks whether a value with the given name exists as a child of the current <see cref="IStateRecord"/>.
        /// </summary>
        /// <param name="name">Name of the value.</param>
        /// <returns><c>true</c> if the value exists, otherwise <c>false</c>.</returns>
        bool HasValue(string name);

        /// <summary>
        /// Attempts to retrieve a value with the given <paramref name="name"/> from the current <see cref="IStateRecord"/>
        /// instance and returns the given <paramref name="defaultValue"/> if one wasn't found.
        /// </summary>
        /// <typeparam name="T">Type of the output value.</typeparam>
        /// <param name="name">Name of the value.</param>
        /// <param name="defaultValue">Optional value to define the fall-back output value.</param>
        /// <returns>The value associated with the given <paramref name="name"/> if one exists of type T or
        /// fall-back to the <paramref name="defaultValue"/> if provided otherwise the default value of <typeparamref name="T"/>.</returns>
        T GetValue<T>(string name, T defaultValue = default(T));

        /// <summary>
        /// Attempts to retrieve a value with the given <paramref name="name"/> from the current <see cref="IStateRecord"/>
        /// instance.
        /// </summary>
        /// <typeparam name="T">Type of the output value.</typeparam>
        /// <param name="name">Name of the value.</param>
        /// <param name="value">Output value associated with the given <paramref name="name"/> if one exists of
        /// type <typeparamref name="T"/> otherwise the default <typeparamref name="T"/> value.</param>
        /// <returns><c>true</c> if a value with the given <paramref name="name"/> and of type <typeparamref name="T"/>
        /// was retrieved, otherwise <c>false</c>.</returns>
        bool GetValue<T>(string name, out T value);

        /// <summary>
        /// Sets or updates the value with the given <paramref name="name"/> of the current <see cref="IStateRecord"/>.
        /// </summary>
        /// <remarks>If the value already exists, it is updated. Otherwise it is added.
        /// </remarks>
        /// <typeparam name="T">Type of the input value</typeparam>
        /// <param name="name">Name of the value</param>
        /// <param name="value">Value to be saved.</param>
        /// <returns><c>true</c> if the value was successfully updated or added, otherwise <c>false</c>.</returns>
        bool SetValue<T>(string name, T value);

        /// <summary>
        /// Deletes the value with the given <paramref name="name"/> from the current <see cref="IStateRecord"/>
        /// instance.
        /// </summary>
        /// <param name="name">Name of the value to be deleted.</param>
        /// <returns><c>true</c> if the value was successfully deleted,
        /// otherwise <c>false</c>.</returns>
        bool DeleteValue(string name);

        /// <summary>
        /// Returns a collection of values stored within the current <see cref="IStateRecord"/> instance.
        /// </summary>
        /// <returns>Collection of name-value pairs retrieved from the current <see cref="IStateRecord"/> instance.</returns>
        IEnumerable<(string name, object value)> GetValues();

        /// <summary>
        /// Flushes the changes made to the current <see cref="IStateRecord"/> instance to the backing store.
        /// </summary>
        /// <returns><c>true</c> if the save operation succeeds, otherwise <c>false.</c>.</returns>
        bool Save();
    }
}
