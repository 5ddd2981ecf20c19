/*
 * Builds one player-data sync request: an action fixed at construction plus a key-to-value
 * dictionary filled through chainable Add calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PirateKings.Managers.Analytics
{
    public class AnalyticsSyncRequest : IAnalyticsSyncRequest
    {
        public AnalyticsSyncRequest(AnalyticsManager.PlayerDataAction action)
        {
            Action = action;
            Parameters = new Dictionary<string, object>();
        }
        public IAnalyticsSyncRequest Add(string key, object parameter)
        {
            if (Action == AnalyticsManager.PlayerDataAction.Union)
            {
                // For Union the value is wrapped in a one-element object array, so "sword" is
                // stored as ["sword"].
                parameter = new[] { parameter };
            }
            // Dictionary.Add throws ArgumentException when the key is already present.
            Parameters.Add(key, parameter);
            return this;
        }

        public IAnalyticsSyncRequest AddRange(IDictionary<string, object> parameters)
        {
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                // Going through Add applies the Union wrapping to every entry.
                Add(parameter.Key, parameter.Value);
            }
            return this;
        }

        public IDictionary<string, object> Parameters { get; private set; }
        public AnalyticsManager.PlayerDataAction Action { get; private set; }
    }
}
