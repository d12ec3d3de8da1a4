/*
 * Imports .xrs files by decoding the bytes as UTF-8 JSON, deserializing them into an XRScene, and
 * wrapping the scene as a prefab asset that carries the metadata's name and id.
 */
using System.Text;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;

namespace ELNERA.XRProjBase
{
	[ImportAsset(order: 8, Category.Model, ".xrs")]
	public class XRSceneImporter : AssetImporter<XRPrefabAsset>
	{
		public XRSceneImporter(IFileReader reader, AssetMetadata meta) : base(reader, meta)
		{
		}

		protected override async UniTask<XRPrefabAsset> Internal_Import(IFileReader reader)
		{
			var bytes = await reader.ReadBytesAsync(true);
			var json  = Encoding.UTF8.GetString(bytes);
			var scene = new Deserializer().Deserialize<XRScene>(json);
			return new XRPrefabAsset(scene, Meta.Name, Meta.Id);
		}
	}
}
