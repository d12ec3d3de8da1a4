/*
 * Name and value pair that AddQueryParams appends to a request URI as name=value.
 */
namespace ELNERA.XRPlatform
{
    public struct QueryParam
    {
        public string Name;
        public object Value;

        public QueryParam(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }
}
