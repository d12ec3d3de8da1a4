/*
 * Holds the current user, keeps credentials and the nickname in PlayerPrefs, and runs login
 * through UsersController and RestAPI. Login obtains a token and installs it on the API, then
 * fetches the profile; assigning User raises OnChangeUser. LoginWithStoredUser decrypts the saved
 * credentials and logs in without storing them again. Logout revokes the token, deletes the stored
 * keys including the nickname, and resets User.
 */
using System;
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using Photon.Pun;
using UnityEngine;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class UserManager
    {
        [Inject] private UsersController _controller;
        [Inject] private RestAPI _api;

        private UserData _user;

        public UserData User
        {
            get => _user;
            private set
            {
                _user = value;

                OnChangeUser?.Invoke(_user);
            }
        }

        /// <summary>
        /// A default UserData has a null Id, so this is false before login and after Logout.
        /// </summary>
        public bool IsLoggedIn => !string.IsNullOrEmpty(_user.Id);

        public event Action<UserData> OnChangeUser;

        /// <summary>
        /// These are PlayerPrefs keys. Email and password values go through StringCipher with
        /// ENCRYPT_KEY; the nickname is stored as plain text.
        /// </summary>
        public const string EMAIL_KEY = "9f441e8b-9730-4eb9-9812-d22854a063dc";
        public const string PASS_KEY = "e3d55731-928e-44a9-a09d-98bb06f1fe4b";
        public const string ENCRYPT_KEY = "ENCRYPT_KEY_PLACEHOLDER";
        public const string NICKNAME_KEY = "PlayerNickName";

        private void StoreUserData(string email, string pass)
        {
            StoreEncryptedString(EMAIL_KEY, email);
            StoreEncryptedString(PASS_KEY, pass);
        }

        public void SetNickName(string nickName)
        {
            PlayerPrefs.SetString(NICKNAME_KEY, nickName);
            // Also sets the Photon local player's nickname, so the change applies to the network
            // session as well.
            PhotonNetwork.LocalPlayer.NickName = nickName;
        }

        public string GetNickName()
        {
            // PlayerPrefs returns an empty string when the key is absent.
            return PlayerPrefs.GetString(NICKNAME_KEY);
        }

        private void ClearUserData()
        {
            PlayerPrefs.DeleteKey(EMAIL_KEY);
            PlayerPrefs.DeleteKey(PASS_KEY);
            PlayerPrefs.DeleteKey(NICKNAME_KEY);
        }

        private void StoreEncryptedString(string key, string value)
        {
            PlayerPrefs.SetString(key, StringCipher.Encrypt(value, ENCRYPT_KEY));
        }

        private string ReadEncryptedString(string key)
        {
            return StringCipher.Decrypt(PlayerPrefs.GetString(key), ENCRYPT_KEY);
        }

        public bool HasStoredUserData()
        {
            return PlayerPrefs.HasKey(EMAIL_KEY) && PlayerPrefs.HasKey(PASS_KEY);
        }

        public async UniTask<UserData> LoginWithStoredUser()
        {
            if (HasStoredUserData())
            {
                return await Login(ReadEncryptedString(EMAIL_KEY), ReadEncryptedString(PASS_KEY), false);
            }

            // With nothing stored, the result is a default UserData, for which IsLoggedIn is
            // false.
            return default;
        }

        public async UniTask<UserData> Login(string email, string password, bool storeData)
        {
            var result = await _controller.Login(email, password);

            // The token must be set before GetUserInfo, because that request is authenticated.
            _api.SetAccessToken(result);

            User = await _controller.GetUserInfo();

            if (storeData)
                StoreUserData(User.Email, password);
            
            // The profile name is used as the nickname only when none is saved, so a nickname
            // chosen earlier survives later logins.
            if (!PlayerPrefs.HasKey(NICKNAME_KEY))
                SetNickName(User.Name);

            return User;
        }

        public void Logout()
        {
            _api.RevokeToken();
            ClearUserData();
            // Assigning the default raises OnChangeUser with an empty user.
            User = default;
        }

        public async UniTask RecoverPassword(string email)
        {
            await _controller.RecoverPassword(email);
        }
    }
}
