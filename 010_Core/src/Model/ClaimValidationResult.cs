/*
 * Holds a single flag saying whether a claim validation passed.
 */
namespace Core.Model
{
    public class ClaimValidationResult
    {
        public bool Valid { get; set; }
    }
}
