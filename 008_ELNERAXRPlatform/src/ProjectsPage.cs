/*
 * Holds one page of a project listing: the file metadata plus the total, the limit, the page
 * number and the page count.
 */
using Newtonsoft.Json;

namespace ELNERA.XRPlatform
{
    public struct ProjectsPage : IPageInfo
    {
        public XRProjectServerMeta[] Files { get; set; }
        public int Total { get; set; }
        public int Limit { get; set; }
        public int Page { get; set; }
        public int Pages { get; set; }
    }
}
