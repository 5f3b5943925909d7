// Part of the shared source that generated Azure clients carry: the typed query values the API client writes.
using System.Globalization;

namespace Azure.Core
{
    internal class RawRequestUriBuilder : RequestUriBuilder
    {
        public void AppendQuery(string name, int value, bool escape) => AppendQuery(name, value.ToString(CultureInfo.InvariantCulture), escape);

        public void AppendQuery(string name, long value, bool escape) => AppendQuery(name, value.ToString(CultureInfo.InvariantCulture), escape);

        public void AppendQuery(string name, double value, bool escape) => AppendQuery(name, value.ToString(CultureInfo.InvariantCulture), escape);
    }
}
