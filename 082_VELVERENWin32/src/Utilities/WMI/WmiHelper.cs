/*
 * Wraps System.Management queries and method calls for the rest of the agent. The query overloads
 * build WQL SELECT statements by appending the class name and, for filtered queries, a value
 * passed through EscapeWqlValue. The list overloads copy results and dispose the searcher, while
 * the collection overloads return live collections the caller must dispose. GetManagementObject
 * and the dictionary-based Invoke rely on the instance overload of GetManagementObjectCollection,
 * and each Invoke treats a status of 0 as success.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security;
using System.Security.Permissions;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.WMI
{
    public class WmiHelper : IWmiHelper
    {
        private readonly ILogger<WmiHelper> logger;

        public WmiHelper() : this(Log.CreateLogger<WmiHelper>())
        {
        }

        public WmiHelper(ILogger<WmiHelper> logger)
        {
            this.logger = logger;
        }

        public ManagementObjectCollection GetManagementObjectCollection(string propertyClass)
        {
            // Uses the default WMI scope because none is given; for example, propertyClass
            // Win32_BIOS yields SELECT * FROM Win32_BIOS.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM " + propertyClass);
            ManagementObjectCollection propertyObject = searcher.Get();
            return propertyObject;
        }

        public ManagementObjectCollection GetManagementObjectCollection(string scope, string propertyClass)
        {
            var permissionSet = new PermissionSet(PermissionState.Unrestricted);
            permissionSet.Demand();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, "SELECT * FROM " + propertyClass);
            ManagementObjectCollection propertyObject = searcher.Get();
            return propertyObject;
        }

        public ManagementObjectCollection GetManagementObjectCollection(string propertyClass, string clauseColumn, string clauseValue)
        {
            // Matches clauseValue anywhere in the column; for example, Name and abc give SELECT *
            // FROM class where Name like '%abc%'.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM " + propertyClass + " where " + clauseColumn + " like '%" + EscapeWqlValue(clauseValue) + "%'");
            ManagementObjectCollection propertyObject = searcher.Get();
            return propertyObject;
        }

        public ManagementObjectCollection GetManagementObjectCollection(string scope, string path, ObjectGetOptions options)
        {
            // Enumerates all instances of the class at path in the given scope instead of running
            // a WQL query.
            ManagementClass managementClass = new ManagementClass(scope, path, options);
            return managementClass.GetInstances();
        }

        /// <summary>
        /// This method to be used for the WMI queries that returns more than one wmi objects exisitng.
        /// </summary>
        public List<ManagementBaseObject> GetManagementObjectList(string scope, string propertyClass)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, "SELECT * FROM " + propertyClass))
            using (var propertyObject = searcher.Get())
            {
                // The instances are gathered into a list before the collection is disposed, so the
                // returned objects outlive the searcher.
                return propertyObject == null ? null : propertyObject.OfType<ManagementBaseObject>().ToList();
            }
        }

        /// <summary>
        /// This method to be used for the WMI queries that returns more than one wmi objects exisitng.
        /// </summary>
        public List<ManagementBaseObject> GetManagementObjectList(string scope, string propertyClass, string attributeName)
        {
            // The filter compares the AttributeName column exactly, not with LIKE.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, "SELECT * FROM " + propertyClass + " WHERE AttributeName ='" + EscapeWqlValue(attributeName) + "'"))
            using (var propertyObject = searcher.Get())
            {
                return propertyObject == null ? null : propertyObject.OfType<ManagementBaseObject>().ToList();
            }
        }

        public ManagementObject GetManagementObject(string scope, string path, ObjectGetOptions options)
        {
            ManagementObjectCollection.ManagementObjectEnumerator oDisks =
                this.GetManagementObjectCollection(scope, path, options).GetEnumerator();
            // An empty class raises a ManagementException naming the path instead of returning
            // null.
            if (!oDisks.MoveNext())
            {
                throw new ManagementException("No instances found for " + path);
            }

            return (ManagementObject)oDisks.Current;
        }

        /// <summary>
        /// Disposes the collection after reading Count, so only the answer leaves the method.
        /// </summary>
        public bool IsManagementObjectsPresent(string scope, string path, ObjectGetOptions options)
        {
            using (ManagementObjectCollection collection = this.GetManagementObjectCollection(scope, path, options))
            {
                return collection.Count > 0;
            }
        }

        public ManagementObjectCollection GetManagementObjectCollection(ManagementObjectSearcher managementObjectSearcher)
        {
            return managementObjectSearcher.Get();
        }

        /// <summary>
        /// Runs a caller-written query as is; the returned collection is not disposed here.
        /// </summary>
        public ManagementObjectCollection RunQuery(string scope, string query)
        {
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(scope, query);
            var queryCollection = managementObjectSearcher.Get();
            return queryCollection;
        }

        public bool Invoke(ManagementObject managementObject, string operationName, object[] wmiParams)
        {
            uint statucCode;
            return this.Invoke(managementObject, operationName, wmiParams, out statucCode);
        }

        /// <summary>
        /// The return value of InvokeMethod is cast to uint, so this fits WMI methods whose
        /// ReturnValue is a uint; the status is logged and reported through statusCode, and the
        /// result is true only for 0.
        /// </summary>
        public bool Invoke(ManagementObject managementObject, string operationName, object[] wmiParams, out uint statusCode)
        {
            statusCode = (uint)managementObject.InvokeMethod(operationName, wmiParams);
            if (statusCode != 0)
            {
                logger.LogError("InvokeMethod for {operationName} failed with error code = {statusCode}", operationName, statusCode);
            }
            else
            {
                logger.LogDebug("Invocation of {operationName} method succeeded", operationName);
            }

            return statusCode == 0;
        }

        /// <summary>
        /// Looks up the single instance through GetManagementObject, copies each dictionary entry
        /// into the method's input parameters by name, invokes the method and returns the named
        /// output property. A ManagementException, including the one thrown when no instance
        /// exists, is logged and sets outObject to null instead of being rethrown.
        /// </summary>
        public void Invoke(
            string scope,
            string path,
            ObjectGetOptions options,
            string operationName,
            Dictionary<string, object> wmiParams,
            string outParamName,
            out object outObject)
        {
            try
            {
                using (ManagementObject obj = this.GetManagementObject(scope, path, options))
                {
                    ManagementBaseObject inParams = obj.GetMethodParameters(operationName);
                    foreach (KeyValuePair<string, object> keyValuePair in wmiParams)
                    {
                        inParams.SetPropertyValue(keyValuePair.Key, keyValuePair.Value);
                    }

                    ManagementBaseObject outParams = obj.InvokeMethod(operationName, inParams, null);
                    // Logs the whole output object in MOF text form.
                    logger.LogDebug("Invocation of {operationName} method succeeded, output: {Mof}", operationName, outParams.GetText(TextFormat.Mof));
                    outObject = outParams.GetPropertyValue(outParamName);
                }
            }
            catch (ManagementException e)
            {
                logger.LogError(e, "InvokeMethod for {operationName} failed", operationName);
                outObject = null;
            }
        }

        /// <summary>
        /// Returns null for an empty or whitespace name and when the property read throws, so null
        /// also covers a missing property.
        /// </summary>
        public object GetProperty(ManagementObject mgmtObj, string propertyName)
        {
            object property = null;
            if (!string.IsNullOrWhiteSpace(propertyName))
            {
                try
                {
                    property = mgmtObj.GetPropertyValue(propertyName);
                }
                catch (Exception _)
                {
                    logger.LogWarning("Property {propertyName} not found in WMI object", propertyName);
                }
            }

            return property;
        }

        /// <summary>
        /// Escapes backslashes before quotes so the backslash added for a quote is not doubled; for
        /// example, it's becomes it\'s, and null stays null.
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
