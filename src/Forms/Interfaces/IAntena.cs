/*
 * Declares one async query returning AntenaDistancia lists for a country code, origin and
 * coordinates.
 */
using Antenas.Maui.ApiClient.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces
{
    public interface IAntena
    {
        Task<List<AntenaDistancia>> ListarAntenasTest(string pais, int origen, double latitude, double longitude);
    }
}
