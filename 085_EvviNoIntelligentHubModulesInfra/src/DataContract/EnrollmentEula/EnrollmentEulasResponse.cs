using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula
{
    /// <summary>
    /// The enrollment EULAs of one device; Eulas stays null when the JSON omits it.
    /// </summary>
    public class EnrollmentEulasResponse
    {
        public List<EnrollmentEulaContent> Eulas { get; set; }
    }
}
