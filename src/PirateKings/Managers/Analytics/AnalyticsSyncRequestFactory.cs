/*
 * Creates sync requests for each player-data action, with no parameters, with one key and value,
 * or with a dictionary. Every overload ends in the dictionary form of CreateRequestInternal, which
 * creates the AnalyticsSyncRequest and copies entries in through AddRange. A Union request
 * therefore wraps each value in an array. For example, CreateUnion("items", "sword") yields
 * Parameters {"items": ["sword"]}. Invalid single parameters and empty dictionaries give a request
 * with no parameters rather than an error.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PirateKings.Managers.Analytics
{
    public static class AnalyticsSyncRequestFactory
    {
        #region Analytics Requests Creation

        public static IAnalyticsSyncRequest CreateSet()
        {
            // The cast routes to the dictionary overload, which returns a Set request with an
            // empty Parameters dictionary.
            return CreateSet((IDictionary<string, object>)null);
        }

        public static IAnalyticsSyncRequest CreateSet(string key, object parameter)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Set, key, parameter);
        }
        public static IAnalyticsSyncRequest CreateSet(IDictionary<string, object> parameters)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Set, parameters);
        }

        public static IAnalyticsSyncRequest CreateSetOnce()
        {
            // As with CreateSet(), the null dictionary produces an empty request.
            return CreateSetOnce((IDictionary<string, object>)null);
        }

        public static IAnalyticsSyncRequest CreateSetOnce(string key, object parameter)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Set_Once, key, parameter);
        }
        public static IAnalyticsSyncRequest CreateSetOnce(IDictionary<string, object> parameters)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Set_Once, parameters);
        }

        public static IAnalyticsSyncRequest CreateUnion()
        {
            // An empty Union request. Values added later are still wrapped, because the wrapping
            // lives in Add.
            return CreateUnion((IDictionary<string, object>)null);
        }

        public static IAnalyticsSyncRequest CreateUnion(string key, object parameter)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Union, key, parameter);
        }
        public static IAnalyticsSyncRequest CreateUnion(IDictionary<string, object> parameters)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Union, parameters);
        }

        public static IAnalyticsSyncRequest CreateAdd()
        {
            // An empty Add request, built the same way as the other no-argument overloads.
            return CreateAdd((IDictionary<string, object>)null);
        }

        public static IAnalyticsSyncRequest CreateAdd(string key, object parameter)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Add, key, parameter);
        }
        public static IAnalyticsSyncRequest CreateAdd(IDictionary<string, object> parameters)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Add, parameters);
        }

        public static IAnalyticsSyncRequest CreateAppend()
        {
            // An empty Append request, built the same way as the other no-argument overloads.
            return CreateAppend((IDictionary<string, object>)null);
        }

        public static IAnalyticsSyncRequest CreateAppend(string key, object parameter)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Append, key, parameter);
        }

        public static IAnalyticsSyncRequest CreateAppend(IDictionary<string, object> parameters)
        {
            return CreateRequestInternal(AnalyticsManager.PlayerDataAction.Append, parameters);
        }

        private static IAnalyticsSyncRequest CreateRequestInternal(AnalyticsManager.PlayerDataAction action, string key, object parameter)
        {
            // A key that is null or empty, or a null value, drops the pair, and the caller gets a
            // request with no parameters. For example, CreateAdd("", 5) returns an empty Add
            // request.
            if (string.IsNullOrEmpty(key) == false && parameter != null)
            {
                return CreateRequestInternal(action, new Dictionary<string, object> { { key, parameter } });
            }
            
            return CreateRequestInternal(action, (IDictionary<string, object>) null);
        }
        private static IAnalyticsSyncRequest CreateRequestInternal(AnalyticsManager.PlayerDataAction action,IDictionary<string, object> parameters)
        {
            AnalyticsSyncRequest request = new AnalyticsSyncRequest(action);
            // A null or empty dictionary skips the copy. Otherwise each entry passes through Add,
            // where duplicate keys throw.
            if (parameters != null && parameters.Count > 0)
            {
                request.AddRange(parameters);
            }
            return request;
        }
        #endregion
    }
}
