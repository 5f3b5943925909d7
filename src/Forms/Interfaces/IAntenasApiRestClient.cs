/*
 * Declares async REST calls that each return an Azure Response wrapping models: antenna lists,
 * countries, MccMnc entries, a Pais for a latitude and longitude, and antennas tagged with a
 * distance. Every parameter has a default, so callers pass only the filters they need.
 */
using Antenas.Maui.ApiClient.Models;
using Azure;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces
{
    public interface IAntenasApiRestClient
    {
        /// <summary>
        /// Takes two longitude/latitude pairs plus optional country, operator id, Enum0 origin and
        /// mcc/mnc string filters.
        /// </summary>
        Task<Response<IReadOnlyList<Antena>>> AntenasCercanasAsync(double? lng1 = null, double? lat1 = null, double? lng2 = null, double? lat2 = null, string countryCode = null, int? mccMncId = null, Enum0? origen = null, string mcc = null, string mnc = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Uses Enum3 for origen, unlike AntenasCercanasAsync, so the two origin arguments are not
        /// interchangeable.
        /// </summary>
        Task<Response<IReadOnlyList<Antena>>> ListaAntenasAsync(string countryCode = null, int? mccMncId = null, Enum3? origen = null, int? area = null, long? cell = null, CancellationToken cancellationToken = default);

        Task<Response<IReadOnlyList<Pais>>> PaisesAsync(CancellationToken cancellationToken = default);

        Task<Response<IReadOnlyList<MccMnc>>> MccmncAsync(string countryCode = null, CancellationToken cancellationToken = default);

        Task<Response<Pais>> GeocodeAsync(double? latitude = null, double? longitude = null, CancellationToken cancellationToken = default);

        Task<Response<IReadOnlyList<AntenaDistancia>>> AntenasDistanciaAsync(double? lat = null, double? lng = null, int? distancia = null, int? skip = null, string pais = null, int? origen = null, CancellationToken cancellationToken = default);
    }
}
