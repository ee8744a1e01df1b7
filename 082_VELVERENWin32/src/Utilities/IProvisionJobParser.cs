using System.Collections.Generic;
using System.Xml.Linq;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Core.Model;

namespace VELVEREN.Win32.Utilities
{
    public interface IProvisionJobParser
    {
        ProvisionJobModel GetProvisionJob(string command);

        IList<BaseCondition> GetConditions(string payLoad, ConditionType conditionType);

        IList<BaseCondition> GetConditions(XElement conditionNode, ConditionType conditionType);

        int GetFrequncyInSeconds(FrequencyLimit frequencyLimit);
    }
}
