// Stand-in for GLTFUtility's (Siccity) Importer: reads a .glb through SharpGLTF.Core into stand-in
// objects: the default scene's node tree with its transforms, each mesh's triangles (vertices, normals,
// UVs) on a MeshFilter and MeshRenderer with a material per glTF material (its base colour), and its
// animations (GLTFAnimation). glTF's right-handed axes become Unity's left-handed ones (X mirrored).
using System;
using System.Collections.Generic;
using System.Linq;
using SharpGLTF.Schema2;
using UnityEngine;
using GltfMaterial = SharpGLTF.Schema2.Material;
using GltfMesh = SharpGLTF.Schema2.Mesh;
using Material = UnityEngine.Material;
using Mesh = UnityEngine.Mesh;

namespace Siccity.GLTFUtility
{
    public static class Importer
    {
        private const string LitShader = "Universal Render Pipeline/Lit";
        private static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");

        /// <summary>
        /// The root object, named after the scene, holds the scene's root nodes. Bytes that are not a
        /// glTF binary throw.
        /// </summary>
        public static GameObject LoadFromBytes(byte[] bytes, out GLTFAnimation.ImportResult[] animations)
        {
            var model = ModelRoot.ParseGLB(new ArraySegment<byte>(bytes));
            var scene = model.DefaultScene ?? model.LogicalScenes.FirstOrDefault();
            var root = new GameObject(string.IsNullOrEmpty(scene?.Name) ? "Scene" : scene.Name);
            var nodes = new Dictionary<Node, Transform>();
            var meshes = new Dictionary<GltfMesh, (Mesh mesh, Material[] materials)>();
            var materials = new Dictionary<int, Material>();
            foreach (var node in scene?.VisualChildren ?? Enumerable.Empty<Node>())
            {
                CreateNode(node, root.transform, nodes, meshes, materials);
            }

            animations = GLTFAnimation.Import(model, nodes);
            return root;
        }

        private static void CreateNode(Node node, Transform parent, Dictionary<Node, Transform> nodes,
            Dictionary<GltfMesh, (Mesh, Material[])> meshes, Dictionary<int, Material> materials)
        {
            var go = new GameObject(string.IsNullOrEmpty(node.Name) ? "Node " + node.LogicalIndex : node.Name);
            var t = go.transform;
            t.SetParent(parent, false);
            var local = node.LocalTransform.GetDecomposed();
            t.localPosition = Position(local.Translation);
            t.localRotation = new Quaternion(local.Rotation.X, -local.Rotation.Y, -local.Rotation.Z, local.Rotation.W);
            t.localScale = new Vector3(local.Scale.X, local.Scale.Y, local.Scale.Z);
            nodes[node] = t;

            if (node.Mesh != null)
            {
                if (!meshes.TryGetValue(node.Mesh, out var built))
                {
                    meshes[node.Mesh] = built = CreateMesh(node.Mesh, materials);
                }

                go.AddComponent<MeshFilter>().sharedMesh = built.Item1;
                go.AddComponent<MeshRenderer>().sharedMaterials = built.Item2;
            }

            foreach (var child in node.VisualChildren)
            {
                CreateNode(child, t, nodes, meshes, materials);
            }
        }

        /// <summary>
        /// The triangle primitives of a glTF mesh, one after another in one mesh, and one material for
        /// each. Without normals in the file, they are worked out from the triangles.
        /// </summary>
        private static (Mesh, Material[]) CreateMesh(GltfMesh gltf, Dictionary<int, Material> materials)
        {
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            var used = new List<Material>();
            var hasNormals = true;
            foreach (var prim in gltf.Primitives.Where(p => p.DrawPrimitiveType == SharpGLTF.Schema2.PrimitiveType.TRIANGLES))
            {
                var positions = prim.GetVertexAccessor("POSITION")?.AsVector3Array();
                if (positions == null) continue;
                var offset = vertices.Count;
                vertices.AddRange(positions.Select(Position));

                var normal = prim.GetVertexAccessor("NORMAL")?.AsVector3Array();
                hasNormals &= normal != null;
                normals.AddRange(normal?.Select(Position) ?? positions.Select(_ => Vector3.zero));

                var uv = prim.GetVertexAccessor("TEXCOORD_0")?.AsVector2Array();
                uvs.AddRange(uv?.Select(v => new Vector2(v.X, 1 - v.Y)) ?? positions.Select(_ => Vector2.zero));

                // Mirroring X turns the winding round, so each triangle is written backwards.
                foreach (var (a, b, c) in prim.GetTriangleIndices())
                {
                    triangles.AddRange(new[] { offset + a, offset + c, offset + b });
                }

                used.Add(GetMaterial(prim.Material, materials));
            }

            var mesh = new Mesh
            {
                name = string.IsNullOrEmpty(gltf.Name) ? "Mesh " + gltf.LogicalIndex : gltf.Name,
                vertices = vertices.ToArray(),
                triangles = triangles.ToArray(),
                normals = normals.ToArray(),
                uv = uvs.ToArray()
            };
            if (!hasNormals) mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return (mesh, used.ToArray());
        }

        /// <summary>
        /// One material for each glTF material, shared by the primitives that use it; primitives
        /// without one share a white default.
        /// </summary>
        private static Material GetMaterial(GltfMaterial gltf, Dictionary<int, Material> materials)
        {
            var key = gltf?.LogicalIndex ?? -1;
            if (materials.TryGetValue(key, out var material)) return material;

            var color = gltf?.FindChannel("BaseColor")?.Color ?? System.Numerics.Vector4.One;
            material = new Material(Shader.Find(LitShader)) { name = gltf?.Name ?? "Default" };
            material.SetColor(BaseColorId, new Color(color.X, color.Y, color.Z, color.W));
            return materials[key] = material;
        }

        private static Vector3 Position(System.Numerics.Vector3 v) => new Vector3(-v.X, v.Y, v.Z);
    }
}
