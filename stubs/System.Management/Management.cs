// Stand-in for WMI's System.Management, which Linux lacks: only what Hotfix calls. The query on
// Win32_QuickFixEngineering answers one object for each ID in the environment variable HOTFIX_IDS
// (comma-separated); any other class, or no HOTFIX_IDS, answers none.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : Component
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var objects = new List<ManagementObject>();
            // Only the FROM class is read; a WHERE clause is ignored, whereas WMI would filter by
            // it.
            var match = Regex.Match(_query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);

            if (match.Success && match.Groups[1].Value.Equals("Win32_QuickFixEngineering", StringComparison.OrdinalIgnoreCase))
            {
                var ids = Environment.GetEnvironmentVariable("HOTFIX_IDS") ?? "";
                foreach (var id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var quickFix = new ManagementObject();
                    quickFix.properties["HotFixID"] = id.Trim();
                    objects.Add(quickFix);
                }
            }
            return new ManagementObjectCollection(objects);
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }

        // Holds no handle to release.
        public void Dispose()
        {
        }
    }

    public class ManagementObject : Component
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            // A property that is not set gives KeyNotFoundException here, unlike WMI, which throws
            // ManagementException.
            get { return properties[propertyName]; }
        }
    }
}
