using System.Collections.Generic;
using System.Linq;
using System.Text;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProj
{
    public static class XRSceneEditorUtils
    {
        /// <summary>
        /// Activates an incoming XRObject, registers its layer items with the scene's LayerManager,
        /// then files it under its type folder unless it already sits inside the scene.
        /// </summary>
        public static void AddObject(this XRScene scene, XRNode node)
        {
            //Ativa objetos que estão entrando na cena, mas estão inativos.
            if (node is XRObject xrObject)
            {
                xrObject.IsActive = true;
            }

            RegisterLayerItems(scene, node);
            AddObjectToHierarchy(scene, node);
        }

        /// <summary>
        /// Only items without a LayerManager are registered, so objects nested in another scene
        /// keep their own manager.
        /// </summary>
        internal static void RegisterLayerItems(this XRScene scene, XRNode obj)
        {
            //Ignora a cena e filhos da cena, pois eles estarão fora de camadas
            if (obj is XRScene)
            {
                return;
            }

            var items = obj.transform.GetLayerItems();
            var manager = scene.LayerManager;

            foreach (var item in items)
            {
                manager.RegisterItem(item);
            }
        }

        internal static void UnregisterLayerItems(this XRScene scene, XRNode node)
        {
            //Ignora a cena e filhos da cena, pois eles estarão fora de camadas
            if (node is XRScene)
            {
                return;
            }

            var items = node.transform.GetComponentsInChildren<XRLayerItem>().Where((item) => item.LayerManager == scene.LayerManager).ToArray();

            // The index is unused; each item detaches itself from the scene's manager.
            items.IndexedForEach((item, index) => { item.UnregisterFromManager(); });
        }

        /// <summary>
        /// Filters on LayerManager == null, so an item already registered here is also skipped and
        /// registration does not repeat.
        /// </summary>
        public static XRLayerItem[] GetLayerItems(this Transform obj)
        {
            //Retorna todos os LayerItems que não estão em outra cena (que possuli outro LayerManager)
            return obj.GetComponentsInChildren<XRLayerItem>().Where((item) => item.LayerManager == null).ToArray();
        }

        /// <summary>
        /// Objects already under the scene keep their place, and folders are never moved, so the
        /// folder tree is only built for new outside nodes.
        /// </summary>
        private static void AddObjectToHierarchy(this XRScene scene, XRNode node)
        {
            //Se já for filho da cena, não é necessário adicionar pasta
            //Se ele for uma pasta, também não, pois nós não organizamos as pastas
            if (node.transform.IsChildOf(scene.transform) || node is XRFolder)
            {
                return;
            }

            //Identifica qual é o caminho da pasta que o objeto pertence
            var path = node.GetObjectPath();
            //Cria essa pasta e passa ela como pai do objeto
            //Cria pasta simplesmente retorna a pasta se ela já existir
            var parent = scene.GetNodeParent(path);
            node.transform.parent = parent;
        }

        public static Transform GetNodeParent(this XRScene scene, System.Type nodeType)
        {
            return scene.GetNodeParent(nodeType.GetFolderPath());
        }

        /// <summary>
        /// Walks the path from the scene root, reusing a folder found by FolderId anywhere in the
        /// scene and creating missing ones under the current target. An empty path returns the
        /// scene transform.
        /// </summary>
        private static Transform GetNodeParent(this XRScene scene, List<FolderToken> path)
        {
            //Busca no cache todas as pastas existentes nessa cena
            var currentFolders = scene.GetObjects<XRFolder>().ToDictionary((f) => f.FolderId);
            var target = scene.transform;

            foreach (var currentPath in path)
            {
                //Se estiver, apenas usa ela, se não estiver, cria
                if (!currentFolders.TryGetValue(currentPath.Id, out var folder))
                {
                    // The created folder is named after its id in brackets, for example id 3 gives
                    // "[3]".
                    folder = XRNode.New<XRFolder>(("[" + currentPath.Id + "]"));
                    folder.FolderId = currentPath.Id;
                    folder.Order = currentPath.Order;
                    AddFolder(target, folder);
                }

                target = folder.transform;
            }

            return target;
        }

        /// <summary>
        /// Parents the folder and moves it before the first sibling with a higher Order; non-folder
        /// children count as Order 1, so folders with Order 0 go before plain objects and folders
        /// with Order 1 or more go after them.
        /// </summary>
        private static void AddFolder(Transform target, XRFolder newFolder)
        {
            newFolder.transform.parent = target;

            //Move a pasta para a posição que indica sua ordem
            for (int i = 0; i < target.childCount; i++)
            {
                var child = target.GetChild(i);
                var childFolder = child.GetComponent<XRFolder>();
                var childOrder = childFolder != null ? childFolder.Order : 1;

                // Strict comparison keeps equal orders in insertion order; if nothing is higher
                // the folder stays last.
                if (newFolder.Order < childOrder)
                {
                    newFolder.transform.SetSiblingIndex(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Looks up the library prefab by the type's library id and adds the instance through
        /// AddObject, so layers and folders are applied.
        /// </summary>
        public static TObj AddLibraryObject<TObj>(this XRScene scene)
            where TObj : LibraryObject
        {
            var prefabAsset = XRAssetDatabase.FindAssetById<XRPrefabAsset>(LibraryObjectUtils.GetLibraryId<TObj>());
            var newObj = prefabAsset.CreateInstance<TObj>();
            scene.AddObject(newObj);
            return newObj;
        }
        
        /// <summary>
        /// Serializes the whole scene GameObject to UTF-8 bytes together with the set of
        /// dependencies reported by the serializer.
        /// </summary>
        public static SceneSaveData Save(this XRScene scene)
        {
            //Serializa a cena
            var serializer = new Serializer();
            var result
                = serializer.Serialize(scene.gameObject, out var dependencies);

            var data = new SceneSaveData
            {
                Content = Encoding.UTF8.GetBytes(result),
                Dependencies = dependencies
            };
            
            return data;
        }

        /// <summary>
        /// Media assets and prefab assets are the only supported kinds; any other asset throws.
        /// </summary>
        public static XRNode ToObject(this IXRAsset asset)
        {
            if (asset is MediaAsset m)
            {
                return MediaObjectUtils.Create(m);
            }

            if (asset is XRPrefabAsset p)
            {
                var newObj = p.CreateInstance<XRObject>();
                newObj.IsActive = true;
                return newObj;
            }

            throw new System.Exception("Eu não sei o que fazer com esse asset, sinceramente!");
        }

        public static string GetAssetId(this XRScene scene)
        {
            var serialization = scene.GetComponent<SerializationPrefab>();
            return serialization.AssetId;
        }

        /// <summary>
        /// A new scene always gets a layer manager before library objects are added, since
        /// AddObject registers layer items with scene.LayerManager.
        /// </summary>
        public static XRScene CreateEmptyScene(string name)
        {
            var newScene = XRNode.New<XRScene>(name);

            //Uma nova cena tem que ter camadas
            newScene.AddComponent<XRLayerManager>();

            //Uma nova cena tem que ter um plano de corte basico
            var cutPlane = newScene.AddLibraryObject<CutPlane>();

            //Uma nova cena tem que ter um hotspot home básico
            var home = newScene.AddLibraryObject<Hotspot>();
            var homeTransform = home.transform;
            // Home sits at (1,1,1) looking back toward the origin, with world up kept as up.
            homeTransform.position = Vector3.one;
            homeTransform.rotation =
                Quaternion.LookRotation(-Vector3.one.normalized, Vector3.up);
            home.name = "Home";

            // The cut plane is created active by AddObject and then disabled so it starts off.
            cutPlane.IsActive = false;

            newScene.LayerManager.CutPlane = cutPlane;
            newScene.Home = home;

            return newScene;
        }

        public static XRPrefabAsset CreateAndAddSceneAsset(XRScene scene, XRProjectEditor projEditor)
        {
            var project = projEditor.Project;
            var remoteAsset = new XRPrefabAsset(scene)
            {
                Name = project.Name + ".xrs",
                AssetId = project.Id
            };

            projEditor.AddAsset(remoteAsset, null);

            return remoteAsset;
        }

        /// <summary>
        /// Library objects are hidden during capture and their activeSelf states restored
        /// afterwards; a throw in between leaves them hidden.
        /// </summary>
        public static void TakeScreenshots(XRScene scene, XRProjectEditor projEditor)
        {
            var allObjects = scene.GetObjects<LibraryObject>().ToArray();

            //Desativa todos objetos da biblioteca pois eles não devem aparecer na captura da tela
            var states = new bool[allObjects.Length];
            for (int i = 0; i < allObjects.Length; i++)
            {
                states[i] = allObjects[i].gameObject.activeSelf;
                allObjects[i].IsActive = false;
            }

            //Calcula o screenshot
            var screenshot = ScreenshotHelper.TakeScreenShot(scene.transform, 512, 512);

            //Adiciona como imagem
            var screenshotAsset = MediaAsset.Create<ImageAsset>(screenshot, GuidUtils.NewGuid(), scene.name + "_Preview.png");

            scene.PreviewAsset = screenshotAsset;
            ((XRFileProject)projEditor.Project).PreviewImage = screenshot;
            
            projEditor.AddAsset(screenshotAsset, screenshot.EncodeToPNG());
            
            //Ativa todos objetos novamente
            for (int i = 0; i < allObjects.Length; i++)
            {
                allObjects[i].IsActive = states[i];
            }
        }
    }

    public struct SceneSaveData
    {
        public byte[] Content { get; set; }
        public HashSet<string> Dependencies { get; set; }
    }
}
