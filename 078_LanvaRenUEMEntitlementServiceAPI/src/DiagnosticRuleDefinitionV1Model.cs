namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{
    /// <summary>
    /// DiagnosticRuleDefinitionV1Model
    /// </summary>
    public class DiagnosticRuleDefinitionV1Model : ExtensionDataModel
    {
    }
}
