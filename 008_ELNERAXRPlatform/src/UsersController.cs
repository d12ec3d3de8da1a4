/*
 * Builds requests under the "users" API controller for login, registration, profile and password
 * reset. Login, Register and RecoverPassword each call TimeoutBugFixer first, which adds a
 * two-second wait before their real request.
 */
using System;
using Cysharp.Threading.Tasks;
using Method = BestHTTP.HTTPMethods;

namespace ELNERA.XRPlatform
{
    public class UsersController : APIController
    {
        public override string Name => "users";

        public async UniTask<AccessTokenData> Login(string email, string password)
        {
            await TimeoutBugFixer();

            return await CreateLoginRequest(email, password).SendFor<AccessTokenData>();
        }

        private async UniTask TimeoutBugFixer()
        {
            // Fires a login request with fixed literal credentials without awaiting it, then waits
            // two seconds.
            CreateLoginRequest("email", "password").Request.Send();

            await UniTask.Delay(TimeSpan.FromSeconds(2));
        }

        private RequestBuilder CreateLoginRequest(string email, string password)
        {
            return CreateRequest("login", Method.Post).WithJsonBody(new {email, password});
        }

        public async UniTask Register(string email, string name, string password)
        {
            await TimeoutBugFixer();

            // Posts to the controller's root path.
            await CreateRequest("", Method.Post).WithJsonBody(new {email, password, name}).Send();
        }

        public async UniTask<UserData> GetUserInfo()
        {
            // Authenticated, so this needs the token that UserManager.Login sets on RestAPI first.
            return await CreateRequest("me", Method.Get).Authenticated().SendFor<UserData>();
        }

        public async UniTask RecoverPassword(string email)
        {
            await TimeoutBugFixer();

            // The email is sent as a query parameter, not in a body.
            await CreateRequest("password/reset", Method.Post).WithQueryParam("email", email).Send();
        }
    }
}
