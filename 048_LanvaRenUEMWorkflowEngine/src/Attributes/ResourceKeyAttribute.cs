/*
 * Marks one field with a string key, readable inside this assembly through the internal Key
 * property.
 */
using System;

namespace LanvaRen.UEM.WorkflowEngine.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    internal class ResourceKeyAttribute : Attribute
    {
        public ResourceKeyAttribute(string key)
        {
            Key = key;
        }

        internal string Key { get; }
    }
}
