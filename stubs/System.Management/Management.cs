// Stand-in for WMI (System.Management), used by non-Windows builds only; Windows builds reference
// the real framework assembly. It holds only the members GALRERA Configure's CAL uses. This
// machine has no WMI and no GALRERA modem: a search finds no object and a watcher raises no event.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs()
        {
        }
    }

    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
            Options = new ConnectionOptions();
        }

        public ConnectionOptions Options { get; set; }
    }

    public class ObjectQuery
    {
        public ObjectQuery()
        {
        }

        public ObjectQuery(string queryString)
        {
        }
    }

    public class WqlEventQuery : ObjectQuery
    {
        public string EventClassName { get; set; }

        public TimeSpan WithinInterval { get; set; }

        public string Condition { get; set; }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        internal ManagementObject()
        {
        }

        public object GetPropertyValue(string propertyName)
        {
            return m_properties[propertyName];
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> m_objects;

        internal ManagementObjectCollection(List<ManagementObject> a_objects)
        {
            m_objects = a_objects;
        }

        public int Count
        {
            get { return m_objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
        }

        /// <summary>
        /// Runs the query. There is no WMI here, so no object answers it.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(new List<ManagementObject>());
        }

        public void Dispose()
        {
        }
    }

    public class ManagementEventWatcher : IDisposable
    {
        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
        {
        }

        public event EventArrivedEventHandler EventArrived;

        /// <summary>
        /// Starts watching. There is no WMI here, so no device event ever arrives.
        /// </summary>
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
            EventArrived = null;
        }
    }
}
