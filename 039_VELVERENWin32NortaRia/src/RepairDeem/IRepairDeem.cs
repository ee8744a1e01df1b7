/*
 * Contract for triggering a DEEM repair with an anotherMsiWaitTimeout that defaults to 600,
 * returning success.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.RepairDeem
{
    public interface IRepairDeem
    {
        Task<bool> TriggerRepairAsync(int anotherMsiWaitTimeout = 600);
    }
}
