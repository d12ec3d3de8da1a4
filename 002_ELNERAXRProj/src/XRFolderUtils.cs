/*
 * Builds, once when the class is first used, a map from XRNode subtypes to their DefaultFolder
 * attribute. It then turns a node type's inheritance chain into an ordered list of folder tokens,
 * each carrying its attribute's Order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProj
{
	public struct FolderToken
	{
		public string Id { get; set; }
		public int Order { get; set; }
	}
	
	public static class XRFolderUtils
	{
		private static readonly Dictionary<Type, DefaultFolderAttribute> _pathMap;

		static XRFolderUtils()
		{
			_pathMap = GeneratePathMap();
		}

		public static bool IsValidFolderParent(Transform target)
		{
			return target.TryGetComponent<XRFolder>(out _);
		}


		public static List<FolderToken> GetObjectPath(this XRNode node)
		{
			return GetFolderPath(node.GetType());
		}

		public static List<FolderToken> GetFolderPath(this Type nodeType)
		{
			var result = new List<FolderToken>();
			// Walks from the given type up to XRNode, which must be one of its ancestors or the
			// type itself. Each ancestor's segments are inserted at the front, so a base "A/B" and
			// a derived "C" give A, B, C.
			while (nodeType != typeof(XRNode))
			{
				if (_pathMap.TryGetValue(nodeType, out var attr))
				{
					var folderArray = attr.FolderPath.Split('/');
					for (var i = 0; i < folderArray.Length; i++)
						result.Insert(
							i,
							new FolderToken
							{
								Id = folderArray[i],
								Order = attr.Order
							}
						);
				}

				nodeType = nodeType.BaseType;
			}

			return result;
		}

		private static Dictionary<Type, DefaultFolderAttribute> GeneratePathMap()
		{
			// Only types that carry the attribute enter the map.
			return TypeUtils
				.GetAllTypes(typeof(XRNode), true)
				.Select(type => (type, type.GetCustomAttribute<DefaultFolderAttribute>()))
				.Where(tuple => tuple.Item2 != null)
				.ToDictionary(
					tuple => tuple.type,
					tuple => tuple.Item2
				);
		}
	}
}
