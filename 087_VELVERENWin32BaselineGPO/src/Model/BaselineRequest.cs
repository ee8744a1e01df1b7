/*
 * Groups in one object the baselines, their status models, the run configuration, the LGPO check
 * result and a zip-tamper flag.
 */
using Core.Model;
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class BaselineRequest
    {
        public List<PayloadResult> Baselines { get; set; }

        public List<BaselineStatusModel> BaselineStatusModels { get; set; }

        public BaselineConfiguration Configuration { get; set; }

        public LgpoCheckResult LgpoStatus { get; set; }

        public bool IsBaselineZipTampered { get; set; }
    }
}
