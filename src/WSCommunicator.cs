/*
 * Wraps one HTTP request behind ICommunicationBus. At construction it picks a BestHTTP-based or a
 * Unity WWW-based implementation and forwards the four properties to it. Both implementations send
 * a POST when postData is given and a GET otherwise. Callers poll IsDone and then read Text or
 * Error. The BestHTTP variant fills its properties from a completion callback, while the WWW
 * variant reads them live from the WWW object.
 */
using MideRel;
using PirateKings.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using UnityEngine;
using BestHTTP;

public class WSCommunicator : ICommunicationBus
{
    private readonly ICommunicationBus _communicationBus;

    #region ICommunicationBus Properties

    public bool IsDone { get { return _communicationBus.IsDone; } }
    public string Text { get { return _communicationBus.Text; } }
    public string Error { get { return _communicationBus.Error; } }
    public string Url { get { return _communicationBus.Url; } }

    #endregion

    #region C-tor

    public WSCommunicator(string url, byte[] postData = null, float timeout = 10f)
    {
        var isBestHttpEnabled = IsBestHttpEnabled();
        if (isBestHttpEnabled)
        {
            _communicationBus = new BestHttpCommunicationBus(url, postData);
        }
        else
        {
            _communicationBus = new WwwCommunicationBus(url, postData);
        }
    }

    #endregion

    private bool IsBestHttpEnabled()
    {
        var data = JellyServiceLocator.PreloginManager.Data;
        if (data == null)
        {
            // Before prelogin data exists, requests default to BestHTTP.
            return true;
        }

        return data.IsBestHttpEnabled;
    }

    private class WwwCommunicationBus : ICommunicationBus
    {
        private WWW _www;

        public WwwCommunicationBus(string url, byte[] postData = null, float timeout = 10f)
        {
            _www = new WWW(url, postData);
        }

        public bool IsDone
        { get { return _www.isDone; } }
        public string Text
        { get { return _www.text; } }
        public string Error
        { get { return _www.error; } }
        public string Url
        { get { return _www.url; } }
    }

    private class BestHttpCommunicationBus : ICommunicationBus
    {
        private static bool _isInit;

        public BestHttpCommunicationBus(string url, byte[] postData = null, float timeout = 10f)
        {
            // The flag is static, so the global HTTPManager settings are applied once, before the
            // first request is sent.
            if (!_isInit)
            {
                Init();
            }

            // These start as empty strings rather than null until the callback fills them.
            Text = string.Empty;
            Error = string.Empty;
            Url = url;

            // Retries are off, so a failed request is reported once instead of being resent;
            // streaming is off, so the whole body is available as text.
            var httpRequest = new HTTPRequest(new System.Uri(url), postData == null ? HTTPMethods.Get : HTTPMethods.Post, HttpCallback)
            {
                Credentials = null,
                UseStreaming = false,
                DisableRetry = true
            };

            if (postData != null)
            {
                httpRequest.RawData = postData;
            }

            httpRequest.Send();
        }

        public bool IsDone { get; private set; }
        public string Text { get; private set; }
        public string Error { get; private set; }
        public string Url { get; private set; }

        private void Init()
        {
            HTTPManager.IsCachingDisabled = true;
            HTTPManager.KeepAliveDefaultValue = true;
            // Idle kept-alive connections are closed after two minutes.
            HTTPManager.MaxConnectionIdleTime = new System.TimeSpan(0, 2, 0);
            _isInit = true;
        }

        private void HttpCallback(HTTPRequest httpRequest, HTTPResponse httpResponse)
        {
            // A null response means no reply arrived; the error text comes from the request's
            // exception when there is one.
            if (httpResponse == null)
            {
                if (httpRequest.Exception != null)
                {
                    Error = httpRequest.Exception.Message;
                }
                else                   
                {
                    Error = "Failed to get web request. No error specified.";
                }
                IsDone = true;
                return;
            }

            // Any received response, whatever its status code, fills Text and leaves Error empty;
            // IsDone is set last, so a poller sees the final values.
            Text = httpResponse.DataAsText;
            IsDone = true;
        }
    }
}
