using System;
using System.Collections.Generic;
using System.Management;

namespace VELVEREN.Win32.Utilities.WMI
{
    /// <summary>
    /// Interface for WMI Helper.
    /// </summary>
    public interface IWmiHelper
    {
        /// <summary>
        /// Get managment object collection based on property.
        /// </summary>
        /// <param name="propertyClass">Property class.</param>
        /// <returns>Managment object collection.</returns>
        ManagementObjectCollection GetManagementObjectCollection(string propertyClass);

        /// <summary>
        /// Get managment object collection based on property.
        /// </summary>
        /// <param name="scope">Search domain.</param>
        /// <param name="propertyClass">Property class.</param>
        /// <returns>Managment object collection.</returns>
        ManagementObjectCollection GetManagementObjectCollection(string scope, string propertyClass);

        /// <summary>
        /// Get managment object collection based on property team.
        /// </summary>
        /// <param name="propertyClass">Property class.</param>
        /// <param name="clauseColumn">Column name.</param>
        /// <param name="clauseValue">Column value.</param>
        /// <returns>Managment object collection.</returns>
        ManagementObjectCollection GetManagementObjectCollection(string propertyClass, string clauseColumn, string clauseValue);

        /// <summary>
        /// Gets a ManagementObjectCollection that contains e ach instance of the class referred to by the parameters specified in the constructor.
        /// </summary>
        /// <param name="scope">Scope in which to search for the class and its instances.</param>
        /// <param name="path">Name of the class for which instances are retrieved.</param>
        /// <param name="options">Options to use when retrieving the collection.</param>
        /// <returns>Management object collection.</returns>
        ManagementObjectCollection GetManagementObjectCollection(string scope, string path, ObjectGetOptions options);

        /// <summary>
        /// Get list with management object based on property.
        /// </summary>
        /// <param name="scope">Search domain.</param>
        /// <param name="propertyClass">Class Property.</param>
        /// <returns>List with management objects.</returns>
        List<ManagementBaseObject> GetManagementObjectList(string scope, string propertyClass);

        /// <summary>
        /// Get list with management object based on property.
        /// </summary>
        /// <param name="scope">Search domain.</param>
        /// <param name="propertyClass">Class Property.</param>
        /// <param name="attributeName">Attribute name.</param>
        /// <returns>List with management objects.</returns>
        List<ManagementBaseObject> GetManagementObjectList(string scope, string propertyClass, string attributeName);

        /// <summary>
        /// Runs the specified query.
        /// </summary>
        /// <param name="scope">sScope in which to search for the class and its instances.</param>
        /// <param name="query">WMI query.</param>
        /// <returns>The resultant managment object collection.</returns>
        ManagementObjectCollection RunQuery(string scope, string query);

        /// <summary>
        /// Gets a management object that contains the class referred to by the parameters specified in the constructor.
        /// </summary>
        /// <param name="scope">Scope in which to search for the class and its instances.</param>
        /// <param name="path">Name of the class for which instances are retrieved.</param>
        /// <param name="options">Options to use when retrieving the collection.</param>
        /// <returns>Management object.</returns>
        ManagementObject GetManagementObject(string scope, string path, ObjectGetOptions options);

        /// <summary>
        /// Determines if model object present in WMI object collection.
        /// </summary>
        /// <param name="scope">Scope in which to search for the class and its instances.</param>
        /// <param name="path">The path to the ObjectQuery.</param>
        /// <param name="options">Get options.</param>
        /// <returns>Returns true if ManagementObject present otherwise false.</returns>
        bool IsManagementObjectsPresent(string scope, string path, ObjectGetOptions options);

        /// <summary>
        /// Gets management object collection.
        /// </summary>
        /// <param name="managementObjectSearcher">Management object searcher.</param>
        /// <returns>Management object collection.</returns>
        ManagementObjectCollection GetManagementObjectCollection(ManagementObjectSearcher managementObjectSearcher);

        /// <summary>
        /// Invoke with parameters.
        /// </summary>
        /// <param name="managementObject">Get WMI registry.</param>
        /// <param name="operationName">Operation name.</param>
        /// <param name="wmiParams">Parameters sent to the invoked methods.</param>
        /// <returns>True if successful.</returns>
        bool Invoke(ManagementObject managementObject, string operationName, object[] wmiParams);

        /// <summary>
        /// Invoke with parameters.
        /// </summary>
        /// <param name="managementObject">Get WMI registry.</param>
        /// <param name="operationName">Operation name.</param>
        /// <param name="wmiParams">Parameters sent to the invoked methods.</param>
        /// <param name="statusCode">Status code.</param>
        /// <returns>True if successful and sets StatusCode.</returns>
        bool Invoke(ManagementObject managementObject, string operationName, object[] wmiParams, out uint statusCode);

        /// <summary>
        /// Invokes a specified method of the WMI instance.
        /// </summary>
        /// <param name="scope">Scope in which to search for the class and its instances.</param>
        /// <param name="path">Name of the class for which instances are retrieved.</param>
        /// <param name="options">Options to use when retrieving the collection.</param>
        /// <param name="operationName">Name of the method to be invoked.</param>
        /// <param name="wmiParams">Set of the parameters to be used to invoke the method.</param>
        /// <param name="outParamName">If the WMI method returns an object as an out parameter, specify the name of the out parameter.</param>
        /// <param name="outObject">object returned by the out parameter.</param>
        void Invoke(string scope, string path, ObjectGetOptions options, string operationName, Dictionary<string, object> wmiParams, string outParamName, out object outObject);

        /// <summary>
        /// Gets properties of ManagementObject.
        /// </summary>
        /// <param name="mgmtObj">Object details.</param>
        /// <param name="propertyName">property name.</param>
        /// <returns>Value returned.</returns>
        object GetProperty(ManagementObject mgmtObj, string propertyName);
    }
}
