/*
 * Helpers for BestHTTP REST calls: one writes an object as a UTF-8 JSON request body, one appends
 * query parameters to the request URI, and one turns a missing or non-2xx response into a
 * RestException built from the server's JSON error body.
 */
using System;
using System.Text;
using Cysharp.Threading.Tasks;
using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// Replaces any earlier raw body and marks it as JSON so the server reads the serialized
        /// bytes correctly.
        /// </summary>
        public static void AddJsonBody(this HTTPRequest request, object data)
        {
            request.SetHeader("content-type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
        }

        public static bool IsError(this HTTPResponse response, out RestException exception)
        {
            exception = null;

            // A null response is treated as a connection failure and reported with status 0.
            if (response == null)
            {
                exception = new RestException(0, "ConnectionError", "error connecting");
                return true;
            }

            var statusCode = response.StatusCode;
            if (statusCode < 200 || statusCode >= 300)
            {
                JObject data;
                try
                {
                    data = JObject.Parse(response.DataAsText);
                }
                catch (Exception)
                {
                    // A body that isn't valid JSON falls back to the HTTP status, an empty error
                    // code and the response's status message.
                    exception = new RestException(statusCode, "", response.Message ?? "");
                    return true;
                }

                // A StatusCode field in the body overrides the HTTP status; a JSON body without it
                // yields 400, even for a 500 response.
                statusCode = data.TryGetValue("StatusCode", out var jsonStatusCode) ? jsonStatusCode.ToObject<int>() : 400;
                var errorCode = data.TryGetValue("ErrorCode", out var jsonErrorCode) ? jsonErrorCode.ToString() : "";
                var errorMessage = data.TryGetValue("ErrorMessage", out var jsonMessage) ? jsonMessage.ToString() : "";

                exception = new RestException(statusCode, errorCode, errorMessage);
                return true;
            }

            return false;
        }

        public static void AddQueryParams(this HTTPRequest request, params QueryParam[] query)
        {
            var uriBuilder = new UriBuilder(request.Uri);
            var queryParams = uriBuilder.Query;
            // With an empty existing query and parameters a=1 and b=2, the string built here
            // becomes "?a=1&b=2"; names and values are inserted unescaped.
            queryParams += string.IsNullOrEmpty(queryParams) ? "?" : "&";
            for (int i = 0; i < query.Length; i++)
            {
                if (i > 0) queryParams += "&";
                queryParams += $"{query[i].Name}={query[i].Value}";
            }
            uriBuilder.Query = queryParams;
            request.Uri = uriBuilder.Uri;
        }
    }
}
