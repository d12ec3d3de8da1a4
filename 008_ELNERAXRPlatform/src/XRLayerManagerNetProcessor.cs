using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// In the multi-user presentation, gives each scene's layer manager its networked access and
    /// its reset to the loaded state, which the presentation's layers panel uses.
    /// </summary>
    public class XRLayerManagerNetProcessor : ObjectProcessor<XRLayerManager>
    {
        public override XRSceneContext Context => XRSceneContext.MultiUser;

        protected override void Internal_Process(XRLayerManager manager)
        {
            if (!manager.TryGetComponent<NetLayerManager>(out _))
                manager.gameObject.AddComponent<NetLayerManager>();
            if (!manager.TryGetComponent<XRLayerManagerResetter>(out _))
                manager.gameObject.AddComponent<XRLayerManagerResetter>();
        }
    }
}
