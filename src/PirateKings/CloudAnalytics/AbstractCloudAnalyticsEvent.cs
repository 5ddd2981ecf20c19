/*
 * Base for analytics events: a fixed name plus a property dictionary that subclasses fill through
 * AddProperty in their constructors.
 */
using System.Collections.Generic;

namespace PirateKings.CloudAnalytics
{
    public abstract class AbstractCloudAnalyticsEvent
    {
        protected AbstractCloudAnalyticsEvent(string eventName)
        {
            Properties = new Dictionary<string, object>();
            Name = eventName;
        }

        public string Name { get; private set; }

        public IDictionary<string, object> Properties { get; private set; }

        protected void AddProperty(string name, object value)
        {
            // Indexer assignment, so repeating a name overwrites the earlier value.
            Properties[name] = value;
        }
    }
}
