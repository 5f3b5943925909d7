/*
 * Declares reference-data access: async initialization with a float progress callback and a
 * cache-bypass flag, an offline variant, logo download, refresh, and synchronous MccMnc and Pais
 * lookups.
 */
using Antenas.Forms.Models;
using Antenas.Maui.ApiClient.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces
{
    public interface IDataService
    {
        Task InicializarOffline();

        Task Inicializar(Action<float> progreso, bool ignorarCache);

        /// <summary>
        /// GetMccMnc is overloaded: an int id or an mcc plus mnc pair returns one entry, while a
        /// country code returns many.
        /// </summary>
        MccMnc GetMccMnc(int id);

        IEnumerable<MccMnc> GetMccMnc(string countryCode);

        IEnumerable<MccMnc> GetMccMncByBrand(string countryCode, string brand);

        MccMnc GetMccMnc(string mcc, string mnc);

        IReadOnlyList<Pais> GetPaises();

        Pais GetPais(string countryCode);

        Task DescargarLogos(Action<float> progreso, bool ignorarCache);

        Task Refrescar(bool ignorarCache = false);
    }
}
