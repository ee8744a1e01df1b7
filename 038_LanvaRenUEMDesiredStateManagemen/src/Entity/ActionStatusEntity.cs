/*
 * Maps a row of the action_status table, which records a status, a reason and a modification time
 * for one action row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [Table("action_status")]
    [ExcludeFromCodeCoverage]
    public class ActionStatusEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("action_status_id")]
        public long ActionStatusId { get; set; }

        [Column("status")]
        public ActionStatus Status { get; set; }

        /// <summary>
        /// Holds ActionEntity.ActionId, and the ForeignKey attribute binds it to the Action
        /// navigation property below.
        /// </summary>
        [Column("action_id")]
        [ForeignKey("Action")]
        public long ActionId { get; set; }

        [Column("last_modified_time")]
        public System.DateTime LastModifiedTime { get; set; }

        [Column("status_reason")]
        public ActionStatusReason StatusReason { get; set; }

        public ActionEntity Action { get; set; }
    }
}
