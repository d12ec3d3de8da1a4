/*
 * RestAPI holds the base URL, the API version and the current access token. It builds each request
 * as {url}/{version}/{controller}[/{action}] wrapped in a RequestBuilder that carries the token.
 * AccessTokenData is read from JSON and written to requests as an Authorization header.
 * RestException carries the status and error code from the server, or status 0 for a failed
 * connection.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BestHTTP;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    public struct AccessTokenData
    {
        [JsonProperty("access_token")]
        public string AcessToken;

        [JsonProperty("token_type")]
        public string TokenType;

        [JsonProperty("expires_in")]
        public int ExpiresIn;
        /// <summary>
        /// Produces, for example, "Bearer abc" from token_type Bearer and access_token abc.
        /// </summary>
        public string GetAuthenticationString()
        {
            return $"{TokenType} {AcessToken}";
        }

        public void AddToRequest(HTTPRequest request)
        {
            request.AddHeader("Authorization", GetAuthenticationString());
        }

        public override string ToString()
        {
            return GetAuthenticationString();
        }
        /// <summary>
        /// Checks only that an access token is present; ExpiresIn is not consulted.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(AcessToken);
        }
    }

    public class RestException : Exception
    {
        public int StatusCode;
        public string ErrorCode;
        public string ErrorMessage;

        /// <summary>
        /// The error code also becomes the exception's Message.
        /// </summary>
        public RestException(int statusCode, string errorCode, string errorMessage) : base(errorCode)
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public override string ToString()
        {
            return $"{nameof(StatusCode)}: {StatusCode}, {nameof(ErrorCode)}: {ErrorCode}, {nameof(ErrorMessage)}: {ErrorMessage}";
        }

        /// <summary>
        /// The bounds are inclusive, so 404 is a client error and 500 a server error; 0 matches
        /// neither range and counts as a connection error.
        /// </summary>
        bool InRange(int min, int max) => StatusCode >= min && StatusCode <= max;
        public bool IsServerError() => InRange(500, 599);
        public bool IsClientError() => InRange(400, 499);
        public bool IsConnectionError() => StatusCode == 0;
    }

    public class RestAPI
    {
        private readonly string _apiVersion;
        private readonly string _apiUrl;
        private AccessTokenData _token;

        /// <summary>
        /// Same test as AccessTokenData.IsValid.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrEmpty(_token.AcessToken);

        public void SetAccessToken(AccessTokenData token)
        {
            _token = token;
        }

        /// <summary>
        /// Resets the token to default; builders already created keep their own copy.
        /// </summary>
        public void RevokeToken() => _token = default;

        public RestAPI(string apiUrl, string apiVersion)
        {
            _apiUrl = apiUrl;
            _apiVersion = apiVersion;
        }

        public RequestBuilder CreateRequest(string controller, string action, HTTPMethods method)
        {
            return new RequestBuilder(new HTTPRequest(GetUri(controller, action), method), _token);
        }

        /// <summary>
        /// A null or empty action adds no segment, so base with version v1 and controller licenses
        /// gives base/v1/licenses.
        /// </summary>
        private string GetUrl(string controller, string action = null)
        {
            string url = $"{_apiUrl}/{_apiVersion}/{controller}";

            if (!string.IsNullOrEmpty(action))
            {
                url += $"/{action}";
            }
            return url;
        }
        private Uri GetUri(string controller, string action)
        {
            return new Uri(GetUrl(controller, action));
        }
    }
}
