/*
 * One antenna marker's data: position, network codes, title, description and distance.
 */
using Antenas.Forms.Extensions;

namespace Antenas.Forms.Models;

public class Antena
{
    public LatLng Location { get; set; }
    public string? Mcc { get; set; }
    public string? Mnc { get; set; }
    public string? Titulo { get; set; }
    public string? Descripcion { get; set; }
    public int Distancia { get; set; }
}
