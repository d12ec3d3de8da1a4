/*
 * Paging metadata: total count, page size limit, current page and page count.
 */
namespace ELNERA.XRPlatform {
    public interface IPageInfo {
        int Total { get; set; }
        int Limit { get; set; }
        int Page { get; set; }
        int Pages { get; set; }
    }
}
