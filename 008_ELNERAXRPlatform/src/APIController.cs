/*
 * Base for per-resource API clients: each subclass supplies a Name that becomes the controller
 * segment of its request URLs.
 */
using BestHTTP;
using Zenject;

namespace ELNERA.XRPlatform
{
    public abstract class APIController
    {
        public abstract string Name { get; }
        [Inject] private RestAPI _api;

        protected RequestBuilder CreateRequest(string action, HTTPMethods method = HTTPMethods.Get)
        {
            return _api.CreateRequest(Name, action, method);
        }
    }
}
