/*
 * Registers the networking and call services with the Zenject container, so everything in this
 * context shares one connection, one matchmaker and one call service. The serialized app id and
 * video flag are passed into the call service's constructor.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseNetworking.Internal;
using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
    public class ConnectionInstaller : MonoInstaller
    {
        [SerializeField] private string _agoraAppId = "YOUR_AGORA_APP_ID";
        [SerializeField] private bool _disableVideo;

        public override void InstallBindings()
        {
            Container.Bind<INetConnection>().To<NetConnection>().AsSingle();
            Container.Bind<NetMatchMaker>().AsSingle();
            Container.BindInterfacesTo<CallService>().AsSingle().WithArguments(_agoraAppId, _disableVideo);
            Container.BindInterfacesTo<CallServiceVideo>().AsSingle();

        }
    }
}
