/*
 * Origin values numbered 0 to 4 in order; with no converter attribute, System.Text.Json writes
 * them as numbers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;

namespace Antenas.Model.Models;

public enum Origen
{
	Chile = 0,
	OpenCellId,
	FCC,
	FCC_ASR,
	Anatel
}
