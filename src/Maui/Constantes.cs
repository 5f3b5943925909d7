namespace Antenas.Maui;

public static class Constantes
{
    public static readonly TimeSpan DURACION_CACHE = TimeSpan.FromDays(7);

    public const string URL_TERMINOS_DE_USO = "https://antenas.example/terminos";
    public const string URL_POLITICA_PRIVACIDAD = "https://antenas.example/privacidad";

    /// <summary>
    /// La variable de entorno ANTENAS_API, cuando existe, reemplaza la dirección escrita del servidor.
    /// </summary>
    public static string Servidor(string direccion) => Environment.GetEnvironmentVariable("ANTENAS_API")?.TrimEnd('/') ?? direccion;
}
