/*
 * Declares a callback type that takes a BestHTTP request and returns nothing.
 */
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using ModestTree;
using Newtonsoft.Json;

namespace ELNERA.XRPlatform {
    public delegate void ConfigRequestCallback(BestHTTP.HTTPRequest request);
}
