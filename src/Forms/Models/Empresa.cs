/*
 * Enumerates Empresa values; the converter attribute makes System.Text.Json read and write them as
 * member names.
 */
using System.Text.Json.Serialization;

namespace Antenas.Forms.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum Empresa
{
	/// <summary>
	/// Numbering starts at 1, so default(Empresa), which is 0, matches no member.
	/// </summary>
	Claro = 1,
	Movistar = 2,
	Entel = 3,
	Vtr = 4,
	Telecom = 5,
	TelefonicaCelular = 6,
	Nextel = 7,
	CellId = 8,
}
