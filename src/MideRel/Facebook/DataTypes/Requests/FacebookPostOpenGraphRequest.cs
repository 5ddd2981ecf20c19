/*
 * Describes an Open Graph action to post for the current user: a namespace, an action name and
 * string parameters. QueryBase builds the graph path the post is sent to.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using PirateKings.Json;

namespace MideRel.Facebook.DataTypes.Requests {
    public class FacebookPostOpenGraphRequest {
        private const string QUERY_BASE_FORMAT_TEMPLATE = @"me/{0}:{1}";

        public FacebookPostOpenGraphRequest(string graphNamespace, string action, IDictionary<string, string> parameters) {
            Namespace = graphNamespace;
            Action = action;
            Parameters = parameters;
        }

        /// <summary>
        /// Built again on every read from the current values. Example: Namespace "mygame" and
        /// Action "sail" give "me/mygame:sail".
        /// </summary>
        public string QueryBase {
            get {
                return string.Format(QUERY_BASE_FORMAT_TEMPLATE, Namespace, Action);
            }
        }

        public string Namespace { get; private set; }
        public string Action { get; private set; }
        public IDictionary<string, string> Parameters { get; private set; }
    }
}
