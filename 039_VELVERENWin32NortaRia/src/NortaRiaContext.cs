/*
 * Holds the parsed options for one command-processor run, which NortaRiaRunner reads to
 * pick a single action. Enroll and Unenroll are not stored; they are derived from whether their
 * argument dictionaries are non-null and non-empty.
 */
namespace VELVEREN.Win32.NortaRia
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Implements the <see cref="AW.Win32.NortaRia.NortaRiaContext" />
    /// </summary>
    public class NortaRiaContext
    {
        /// <summary>
        /// Gets a value indicating whether [unenroll].
        /// </summary>
        public bool Unenroll
        {
            get
            {
                // An empty dictionary counts as no unenroll request, the same as null, so the run
                // falls through to queue processing.
                return this.UnEnrollmentArguments != null && this.UnEnrollmentArguments.Any();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [synch].
        /// </summary>
        public bool Synch
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Is Repair Deem.
        /// </summary>
        public bool RepairDeem
        {
            get; 
            set;
        }

        /// <summary>Gets or sets the log collection path.</summary>
        public string LogCollectionPath
        {
            // Only a non-whitespace value makes the runner collect logs instead of processing
            // commands.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the enrollment arguments.
        /// </summary>
        public IDictionary<string, string>? EnrollmentArguments
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the un enrollment arguments.
        /// </summary>
        public IDictionary<string, string>? UnEnrollmentArguments
        {
            get; set;
        }

        /// <summary>
        /// Gets a value indicating whether [enroll].
        /// </summary>
        public bool Enroll
        {
            get
            {
                // Derived the same way as Unenroll. If both dictionaries are non-empty, the runner
                // performs enrollment because it checks Enroll first.
                return this.EnrollmentArguments != null && this.EnrollmentArguments.Any();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show help].
        /// </summary>
        public bool ShowHelp { get; set; }
    }
}
