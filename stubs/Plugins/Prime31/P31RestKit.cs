// Stands in for Prime31's P31RestKit: the REST client base of FacebookRestClient. Requests are
// real HTTP through the engine's WWW, run as coroutines on the surrogate MonoBehaviour; the
// answer goes to the completion handler as (error, result): the result is the decoded body when
// JSON is expected (forceJsonResponse, or a JSON content type) and the body is a JSON object or
// array, otherwise the body text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace Prime31
{
    public class P31RestKit
    {
        /// <summary>Relative paths are appended to this.</summary>
        protected string _baseUrl;
        protected bool forceJsonResponse;
        protected GameObject surrogateGameObject;
        private MonoBehaviour surrogate;

        /// <summary>The behaviour the requests run on as coroutines: the one attached, or else, as
        /// the library does, a surrogate object made on first use.</summary>
        protected MonoBehaviour surrogateMonobehaviour
        {
            get
            {
                if (surrogate == null)
                {
                    surrogateGameObject = new GameObject("P31CoroutineSurrogate");
                    surrogate = surrogateGameObject.AddComponent<Surrogate>();
                }
                return surrogate;
            }
            set { surrogate = value; }
        }

        /// <summary>Sends the request and waits for the answer. GET puts the parameters in the
        /// query string; the other verbs post them as a form, multipart when a value is a
        /// byte[].</summary>
        protected virtual IEnumerator send(string path, HTTPVerb httpVerb, Dictionary<string, object> parameters, Action<string, object> onComplete)
        {
            string url = path.StartsWith("http://") || path.StartsWith("https://") ? path : _baseUrl + path;
            WWW www;
            if (httpVerb == HTTPVerb.GET)
            {
                StringBuilder query = new StringBuilder();
                if (parameters != null)
                    foreach (KeyValuePair<string, object> p in parameters)
                        query.Append(query.Length == 0 && !url.Contains("?") ? "?" : "&")
                             .Append(Uri.EscapeDataString(p.Key)).Append('=').Append(Uri.EscapeDataString(Text(p.Value)));
                www = new WWW(url + query);
            }
            else
            {
                HttpContent form = Form(parameters);
                Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", form.Headers.ContentType.ToString() } };
                www = new WWW(url, form.ReadAsByteArrayAsync().Result, headers);
            }
            yield return www;

            object result = Result(www);
            if (onComplete != null)
                onComplete(string.IsNullOrEmpty(www.error) ? null : www.error, result);
        }

        public void get(string path, Action<string, object> completionHandler)
        {
            get(path, null, completionHandler);
        }

        public void get(string path, Dictionary<string, object> parameters, Action<string, object> completionHandler)
        {
            surrogateMonobehaviour.StartCoroutine(send(path, HTTPVerb.GET, parameters, completionHandler));
        }

        public void post(string path, Dictionary<string, object> parameters, Action<string, object> completionHandler)
        {
            surrogateMonobehaviour.StartCoroutine(send(path, HTTPVerb.POST, parameters, completionHandler));
        }

        private static HttpContent Form(Dictionary<string, object> parameters)
        {
            bool binary = false;
            if (parameters != null)
                foreach (object value in parameters.Values) binary |= value is byte[];
            if (!binary)
            {
                List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
                if (parameters != null)
                    foreach (KeyValuePair<string, object> p in parameters) fields.Add(new KeyValuePair<string, string>(p.Key, Text(p.Value)));
                return new FormUrlEncodedContent(fields);
            }
            MultipartFormDataContent multipart = new MultipartFormDataContent();
            foreach (KeyValuePair<string, object> p in parameters)
            {
                if (p.Value is byte[]) multipart.Add(new ByteArrayContent((byte[])p.Value), p.Key, p.Key);
                else multipart.Add(new StringContent(Text(p.Value)), p.Key);
            }
            return multipart;
        }

        private static string Text(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

        private object Result(WWW www)
        {
            string text = www.text;
            if (string.IsNullOrEmpty(text)) return null;
            string contentType;
            bool json = forceJsonResponse || (www.responseHeaders.TryGetValue("CONTENT-TYPE", out contentType) && contentType.Contains("json"));
            string start = text.TrimStart();
            if (json && (start.StartsWith("{") || start.StartsWith("[")))
                return Json.decode(text) ?? text;
            return text;
        }

        private sealed class Surrogate : MonoBehaviour
        {
        }
    }
}
