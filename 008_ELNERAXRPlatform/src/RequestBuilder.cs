/*
 * Fluent wrapper around one BestHTTP request created by RestAPI. The With* methods change the
 * request immediately, while authentication and progress callbacks are only recorded and are
 * attached in Send. Send adds the Authorization header, wires the callbacks, awaits the request
 * and turns a failure into a RestException. SendFor and Download call Send and then read the
 * response as JSON or as raw bytes.
 */
using System;
using System.IO;
using BestHTTP;
using BestHTTP.Forms;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    public class RequestBuilder
    {
        private readonly HTTPRequest _request;
        /// <summary>
        /// A struct copy of the token RestAPI held when this builder was made, so a later
        /// SetAccessToken does not reach this builder.
        /// </summary>
        private AccessTokenData _token;
        private OnProgressCallback _onUploadProgress;
        private OnProgressCallback _onDownloadProgress;
        private OnDownloadUpdate _onDataDownloaded;
        private bool _authenticate;
        public HTTPRequest Request => _request;

        private HTTPResponse Response => _request.Response;

        public RequestBuilder(HTTPRequest request, AccessTokenData token)
        {
            _request = request;
            _token = token;
        }

        /// <summary>
        /// Only sets a flag; the token is checked when Send runs, not here.
        /// </summary>
        public RequestBuilder Authenticated()
        {
            _authenticate = true;
            return this;
        }

        public RequestBuilder WithJsonBody(object data)
        {
            _request.AddJsonBody(data);
            return this;
        }

        public RequestBuilder WithHeader(string name, string value)
        {
            _request.SetHeader(name, value);
            return this;
        }

        public RequestBuilder WithCache(bool cache)
        {
            _request.DisableCache = !cache;
            return this;
        }

        /// <summary>
        /// Each call appends to the current URI, so repeated calls accumulate parameters in call
        /// order.
        /// </summary>
        public RequestBuilder WithQueryParam(string name, object value)
        {
            _request.AddQueryParams(new QueryParam(name, value));
            return this;
        }

        public RequestBuilder WithBinaryData(string fieldName, byte[] content)
        {
            _request.AddBinaryData(fieldName, content);
            return this;
        }

        public RequestBuilder WithField(string fieldName, string content)
        {
            _request.AddField(fieldName, content);
            return this;
        }

        public RequestBuilder WithTimeout(TimeSpan timeout)
        {
            _request.Timeout = timeout;
            return this;
        }

        public RequestBuilder WithConnectTimeout(TimeSpan timeout)
        {
            _request.ConnectTimeout = timeout;
            return this;
        }

        public RequestBuilder Multipart()
        {
            _request.FormUsage = HTTPFormUsage.Multipart;
            _request.SetHeader("Content-Type", "multipart/form-data");
            return this;
        }

        public RequestBuilder WithUploadStream(Stream stream)
        {
            _request.UploadStream = stream;
            return this;
        }

        /// <summary>
        /// Abort is hooked to the operation's cancellation event, and a null operation is ignored.
        /// </summary>
        public RequestBuilder WithCancellation(ICancelableOperation cancelableOperation)
        {
            if (cancelableOperation != null)
                cancelableOperation.OnCancellationRequested += () => _request.Abort();
            return this;
        }

        /// <summary>
        /// Runs the callback on the raw request immediately, for settings that have no With*
        /// method.
        /// </summary>
        public RequestBuilder Configure(ConfigRequestCallback configRequest)
        {
            configRequest(_request);
            return this;
        }

        public RequestBuilder OnUploadProgress(OnProgressCallback onProgress)
        {
            _onUploadProgress = onProgress;
            return this;
        }

        public RequestBuilder OnDownloadProgress(OnProgressCallback onProgress)
        {
            _onDownloadProgress = onProgress;
            return this;
        }

        public RequestBuilder OnDownloadUpdate(OnDownloadUpdate onDownloadUpdate)
        {
            _onDataDownloaded = onDownloadUpdate;
            return this;
        }

        public async UniTask<byte[]> Download()
        {
            await Send();
            return Response.Data;
        }

        public async UniTask<T> SendFor<T>()
        {
            await Send();
            return JsonConvert.DeserializeObject<T>(
                Response.DataAsText);
        }

        /// <summary>
        /// When authentication was requested and the token is invalid, a 401 RestException is
        /// thrown before anything is sent.
        /// </summary>
        public async UniTask Send()
        {
            if (_authenticate) {
                if (_token.IsValid()) {
                    _token.AddToRequest(_request);
                }
                else {
                    throw new RestException(401, "UserNotLoggedIn", "This is not a valid access token, you are not Logged in");
                }
            }

            // Callbacks are attached only at this point, so any set after Send starts are not
            // used.
            if (_onUploadProgress != null)
                _request.OnUploadProgress += (c, done, total) => Internal_HandleProgress(done, total, _onUploadProgress);
            if (_onDownloadProgress != null)
                _request.OnDownloadProgress += (c, done, total) => Internal_HandleProgress(done, total, _onDownloadProgress);
            // This handler passes on only the total length, not the amount received so far.
            if (_onDataDownloaded != null)
                _request.OnDownloadProgress += (c, downloaded, length) => _onDataDownloaded?.Invoke(length);
            
            await _request.Send();
            // Errors are logged and then rethrown, so SendFor and Download also surface them as
            // RestException.
            if (Response.IsError(out var exception))
            {
                Debug.LogError(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Converts byte counts to a fraction from 0 to 1, so 512 of 2048 gives 0.25. With a total
        /// of 0 the float division yields NaN or infinity rather than throwing.
        /// </summary>
        private void Internal_HandleProgress(long done, long total, OnProgressCallback onProgress)
        {
            float progress = (float)done / total;
            onProgress(progress);
        }
    }
}
