/*
 * Registers the REST API, user services and license services as single shared instances in the
 * container. WithArguments passes the configured URL, version and editor-license flag to their
 * constructors.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class RestInstaller : MonoInstaller
    {
        [SerializeField] private string _apiUrl = "https://license.example/api/license-services";
        [SerializeField] private string _apiVersion = "v1";
        [SerializeField] private bool _requestEditorLicense = false;

        public override void InstallBindings()
        {
            Container.Bind<RestAPI>().AsSingle().WithArguments(_apiUrl, _apiVersion);
            Container.Bind<UserManager>().AsSingle();
            Container.Bind<UsersController>().AsSingle();
            Container.Bind<LicenseManager>().AsSingle().WithArguments(_requestEditorLicense);
            Container.Bind<ILicensesController>().To<LicensesController>().AsSingle();
        }
    }
}
