/*
 * Registers the scene's dialog box and loading screen with the Zenject container, so other classes
 * can have them injected: the dialog through the IDialogBox interface and the loading screen as
 * its concrete type.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    public class GlobalUIInstaller : MonoInstaller
    {
#pragma warning disable
        [SerializeField] private DialogBox _dialogBox;
        [SerializeField] private LoadingScreen _loadingScreen;
#pragma warning restore

        public override void InstallBindings()
        {
            Container.Bind<IDialogBox>().To<DialogBox>().FromInstance(_dialogBox);
            Container.Bind<LoadingScreen>().FromInstance(_loadingScreen);
        }
    }
}
