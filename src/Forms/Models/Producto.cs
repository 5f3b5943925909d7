/*
 * Store product: its identifier, purchase state and localised price text.
 */
using Antenas.Forms.Interfaces;

namespace Antenas.Forms.Models;

public class Producto
{
    public string ProductId { get; set; }
    public TipoEstado State { get; set; }
    public string? LocalizedPrice { get; set; }
}
