/*
 * Returns an enrollment step's enum member name, which is used as the step name.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity
{
    public static class EnumExtensions
    {
        public static string GetName(this EnrollmentStep enrollmentStep)
        {
            return enrollmentStep.ToString();
        }
    }
}
