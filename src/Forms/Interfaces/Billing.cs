/*
 * Enumerates purchase states and the two billing kinds, subscription and durable.
 */
namespace Antenas.Forms.Interfaces
{
	public enum TipoEstado
	{
		Ninguno,
		Pendiente,
		Cancelado,
		Comprado
	}

	public enum TipoBilling
	{
		Suscripcion,
		Durable
	}
}
