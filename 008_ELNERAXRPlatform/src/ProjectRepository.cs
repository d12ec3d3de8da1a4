/*
 * Describes one storage returned by ListStorages: its id, its display name and its access level.
 */
namespace ELNERA.XRPlatform
{
    public class ProjectRepository
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public StorageAccessLevel AccessLevel { get; set; }
    }
}
