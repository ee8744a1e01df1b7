/*
 * One MSI deployment criterion: a CriteriaType plus fields for file version checks and registry
 * checks, with byte codes for operator, phase, logical condition and its sequence.
 */
using System;
using LanvaRen.UEM.SyncML.Generator.Enum;

namespace LanvaRen.UEM.SyncML.Generator.Model
{
    public class MsiDeploymentOptionsCriteria
    {
        public CriteriaType CriteriaType { get; set; }

        public string Identifier { get; set; }

        public string FilePath { get; set; }

        public byte CriteriaOperator { get; set; }

        #region File Version Attributes

        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }

        public int RevisionNumber { get; set; }

        public int BuildNumber { get; set; }

        /// <summary>
        /// Non-nullable DateTime, so an unset value stays DateTime.MinValue.
        /// </summary>
        public DateTime ModifiedOn { get; set; }

        #endregion

        #region Registry Criteria Attributes

        public string KeyPath { get; set; }

        public string SubKeyName { get; set; }

        public byte SubKeyType { get; set; }

        public string SubKeyValue { get; set; }

        #endregion

        public byte Phase { get; set; }

        public byte LogicalCondition { get; set; }

        public byte LogicalConditionSequence { get; set; }

        public bool ConfigureRegistryData { get; set; }

        /// <summary>
        /// Plain int, so an unset dependency link reads as 0.
        /// </summary>
        public int WindowsAppDependencyID { get; set; }
    }
}
