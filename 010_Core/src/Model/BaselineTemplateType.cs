/*
 * Kinds of baseline template, with NONE as the default zero value.
 */
namespace Core.Model
{
    public enum BaselineTemplateType
    {
        NONE,
        LGPOSEEDED,
        LGPOCUSTOM,
        GPOSEEDED,
        LGPO_GPDU
    }
}
