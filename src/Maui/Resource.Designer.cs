#pragma warning disable 1591

namespace Antenas.Maui
{
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
