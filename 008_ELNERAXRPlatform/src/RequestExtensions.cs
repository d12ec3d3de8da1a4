/*
 * Adds the paging query parameters Page and Size to a request, so page 2 with size 20 gives
 * Page=2&Size=20.
 */
using Cysharp.Threading.Tasks;
using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    public static class RequestExtensions
    {
        public static void AddPageParams(this HTTPRequest request, int page, int size)
        {
            request.AddQueryParams(
                new QueryParam("Page", page),
                new QueryParam("Size", size));
        }
    }
}
