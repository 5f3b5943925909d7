/*
 * Declares async retrieval of a MAUI Location and a boolean prerequisites check.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Devices.Sensors;

namespace Antenas.Forms.Interfaces
{
    public interface ILocationService
    {
        Task<Location> ObtenerUbicacion();

        Task<bool> CheckPrerequisites();
    }
}
