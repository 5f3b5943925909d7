/*
 * A purchase, recorded as its state and its token.
 */
using Antenas.Forms.Interfaces;

namespace Antenas.Forms.Models;

public class Compra
{
    public TipoEstado State { get; set; }
    public string Token { get; set; }
}
