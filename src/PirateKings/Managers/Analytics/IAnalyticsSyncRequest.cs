/*
 * Add and AddRange return the request itself, so parameters can be added in one chained
 * expression.
 */
using System.Collections.Generic;

namespace PirateKings.Managers.Analytics
{
    public interface IAnalyticsSyncRequest
    {
        AnalyticsManager.PlayerDataAction Action { get; }
        IDictionary<string, object> Parameters { get; }

        IAnalyticsSyncRequest Add(string key, object parameter);
        IAnalyticsSyncRequest AddRange(IDictionary<string, object> parameters);
    }
}
