/*
 * User and company records deserialized from the users API profile request. HasCompany checks
 * Company.Id, and IsAdmin accepts both the ADMIN and MANAGER roles.
 */
namespace ELNERA.XRPlatform
{

    public struct UserData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Role { get; set; }
        public string Auth0Id { get; set; }
        public CompanyData Company { get; set; }

        public bool HasCompany => !string.IsNullOrEmpty(Company.Id);

        private const string ADMIN = "ADMIN";
        private const string MANAGER = "MANAGER";

        public bool IsAdmin()
        {
            return Role == ADMIN || Role == MANAGER;
        }

        public override string ToString()
        {
            // Company is left out of this text.
            return
                $"Id: {Id}, Name: {Name}, Email: {Email}, Role: {Role}, Auth0Id: {Auth0Id}";
        }
    }

    public struct CompanyData
    {
        public string Id;
        public string Name;

        public override string ToString()
        {
            return $"Id: {Id}, Name: {Name}";
        }
    }

}
