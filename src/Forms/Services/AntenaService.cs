/*
 * Fetches from a web API the antennas and their distances for a country, an origin and a
 * coordinate, and returns an empty list when the response status is not a success.
 */
using Antenas.Forms.Interfaces;
using Antenas.Maui;
using Antenas.Maui.ApiClient.Models;
using MonkeyCache.FileStore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.Json;

namespace Antenas.Forms.Services
{
    public class AntenaService : IAntena
    {

        /// <summary>
        /// One client per service instance, reused by every call.
        /// </summary>
        HttpClient cl = new HttpClient();

        public async Task<List<AntenaDistancia>> ListarAntenasTest(string pais, int origen, double lat, double lon)
        {
            string server = Constantes.Servidor("https://antenas-api.example");

            // Invariant culture keeps the dot as the decimal separator, so a latitude of -34.6 is
            // sent as "-34.6" even where the device culture would write "-34,6".
            string path = $"{server}/api/antenas/antenasDistancia?lat={lat.ToString(CultureInfo.InvariantCulture)}&lng={lon.ToString(CultureInfo.InvariantCulture)}&origen={origen}&pais={pais}";

            var response = await cl.GetAsync(path);

            if (response.IsSuccessStatusCode)
            {
             using var stream = await response.Content.ReadAsStreamAsync();

                // Deserializes through the source-generated context instead of reflection.
                List<AntenaDistancia> antenas = await JsonSerializer.DeserializeAsync(stream,
                                                                       AntenasDistanciaSourceGenerationContext.Default.ListAntenaDistancia);

                return antenas;
            }

            // A failed status gives the same empty list as a query with no antennas.
            return new List<AntenaDistancia>();
        }
    }
}
