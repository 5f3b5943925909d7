/*
 * Metric or imperial choice, which System.Text.Json reads and writes as the member name.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;

namespace Antenas.Forms.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum SistemaDeMedida
{
	Metrico,
	Imperial
}
