/*
 * Imports .glb files as model assets. Internal_Import parses the bytes into a GameObject and its
 * clips. Prepare then wraps the root in an inactive "_Model" parent that carries AxisTransform and
 * XRModel, and walks every descendant. Each descendant gets AxisTransform and XRModelPart, and
 * those with a Renderer also get a collider, XRRenderer, a glow tweener and XRLayerItem. Clips go
 * onto the glTF root as a legacy Animation that does not autoplay, and their metadata go onto an
 * ExternalAnimator on the XRModel.
 */
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.RuntimeUtilities;
using Siccity.GLTFUtility;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [ImportAsset(order: 0, Category.Model, ".glb")]
    public class XRModelImporter : AssetImporter<XRModelAsset>
    {
        public XRModelImporter(IFileReader reader, AssetMetadata meta) : base(reader, meta)
        {
        }

        /// <summary>
        /// Reads the whole .glb, wraps what it holds as an XRModel with its clips, and gives it the id
        /// and name of the metadata. Bytes that are not glTF throw to the caller.
        /// </summary>
        protected override async UniTask<XRModelAsset> Internal_Import(IFileReader reader)
        {
            var bytes = await reader.ReadBytesAsync(true);
            var root  = Importer.LoadFromBytes(bytes, out var anims);
            var model = Prepare(root);
            // Clips attach to the glTF root, but their metadata attach to the wrapper, so this
            // must run after Prepare has created it.
            AddAnimations(root, anims);
            PrepareAnimations(model, anims);

            return new XRModelAsset(model) { AssetId = Meta.Id, Name = Meta.Name };
        }

        private void AddAnimations(GameObject root, GLTFAnimation.ImportResult[] anims)
        {
            if (anims.IsNullOrEmpty())
            {
                return;
            }

            var animation = root.AddComponent<Animation>();
            animation.playAutomatically = false;
            foreach (var imp in anims)
            {
                // Each clip is registered under its own clip name.
                animation.AddClip(imp.clip, imp.clip.name);
            }
        }

        private void PrepareAnimations(XRModel model, GLTFAnimation.ImportResult[] anims)
        {
            if (anims.IsNullOrEmpty())
            {
                return;
            }

            var animator = model.AddComponent<ExternalAnimator>();
            foreach (var imp in anims)
            {
                animator.AddMeta(imp.meta);
            }
        }

        public static XRModel Prepare(GameObject obj, bool isPbr = false)
        {
            var xrModel = new GameObject(obj.name + "_Model");
            // The wrapper stays inactive, so the Awake of components added to it and its children
            // waits until a caller activates it.
            xrModel.SetActive(false);
            var modelAxis = xrModel.AddComponent<AxisTransform>();

            // The wrapper takes obj's place under obj's old parent. Then obj moves under the
            // wrapper and Zero is applied to its transform.
            xrModel.transform.parent = obj.transform.parent;
            obj.transform.parent     = xrModel.transform;
            obj.transform.Zero();

            // obj becomes active itself but stays inactive in the hierarchy because of its parent.
            obj.SetActive(true);
            var model = xrModel.AddComponent<XRModel>();
            model.UsePBR = isPbr;

            Internal_Prepare(obj.transform);

            return model;
        }

        private static void Internal_Prepare(Transform target)
        {
            var axis = target.AddComponent<AxisTransform>();
            // Recursion is depth-first, so each parent's UpdateWorld runs before those of its
            // children.
            axis.UpdateWorld();

            var rt = target.AddComponent<XRModelPart>();
            // Only objects with a Renderer get the collider, highlight and layer components. Group
            // nodes get just the axis and part.
            if (target.TryGetComponent(out Renderer _))
            {
                ConfigureRender(target);
            }

            var count = target.childCount;
            for (var i = 0; i < count; i++)
            {
                Internal_Prepare(target.GetChild(i));
            }
        }

        private static void ConfigureRender(Transform target)
        {
            // An existing MeshCollider is reused rather than added a second time.
            target.gameObject.GetOrCreateComponent<MeshCollider>();
            var c = target.AddComponent<XRRenderer>();
            AddMaterialTweener(target);
            var xrItem = target.AddComponent<XRLayerItem>();
            xrItem.GetSelfColliderAndRender();
        }

        private static void AddMaterialTweener(Transform target)
        {
            var materialTweener = target.AddComponent<MaterialTweener>();
            // The tweener animates the _Glow float between 0 and 0.65 with a 0.1 fade time and
            // keeps the renderer enabled at the minimum.
            materialTweener.MaterialProperty   = "_Glow";
            materialTweener.UseColorProperty   = false;
            materialTweener.UseSharedMaterial  = true;
            materialTweener.DisableRenderWhenMinState = false;
            materialTweener.MinValue           = 0;
            materialTweener.MaxValue           = 0.65f;
            materialTweener.FadeTime           = 0.1f;
        }
    }
}
