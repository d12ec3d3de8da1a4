// The namespaces ELNERA.Core and ELNERA.Core.VolEncryption are imported by files of this part
// (AssetMetadata, ObjectPool, the clip areas) that use none of their types; declaring them lets
// those using lines resolve.
namespace ELNERA.Core
{
}

namespace ELNERA.Core.VolEncryption
{
}
