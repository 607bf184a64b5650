// Stand-in for WMI (System.Management): Mono's ManagementObjectSearcher.Get() throws, so this
// answers a win32_OperatingSystem query with Caption and Version from this machine's own OS.
using System;
using System.Collections.Generic;

namespace System.Management
{
    public class SelectQuery
    {
        public SelectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; private set; }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(Dictionary<string, object> properties)
        {
            foreach (var p in properties)
                _properties[p.Key] = p.Value;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                return _properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly SelectQuery _query;

        public ManagementObjectSearcher(SelectQuery query)
        {
            _query = query;
        }

        public IEnumerable<ManagementObject> Get()
        {
            // Only a query that names win32_OperatingSystem yields an object, and that object
            // holds just Caption and Version. The real searcher runs any WMI query.
            if (_query.QueryString.IndexOf("win32_OperatingSystem", StringComparison.OrdinalIgnoreCase) < 0)
                yield break;
            OperatingSystem os = Environment.OSVersion;
            yield return new ManagementObject(new Dictionary<string, object>
            {
                { "Caption", os.Platform == PlatformID.Unix ? "Linux " : os.Platform + " " },
                { "Version", os.Version.ToString() },
            });
        }
    }
}
