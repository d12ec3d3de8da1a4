/*
 * Holds one custom layout template for each ProjectLayout in a static map shared by every
 * instance, loaded once when the type is first used. Catalog and Sop are read from the file whose
 * path is stored in PlayerPrefs under "Custom" plus the layout name. Set stores a file and its
 * path; Delete clears both, so the next load gives null.
 */
using System.Collections.Generic;
using System.IO;
using ELNERA.XRProjBase;
using ELNERA.XRProjBase.Layout;
using UnityEngine;

namespace ELNERA.XRProj
{
	public static class TemplateSettingsExtensions
	{
		/// <summary>
		/// Returns null when no template is stored or the stored one is not a TTemplate.
		/// </summary>
		public static TTemplate GetTemplate<TTemplate>(this IProjectTemplateSettings settings, ProjectLayout layout)
				where TTemplate : class, ILayoutTemplateFile
			=> settings.Get(layout) as TTemplate;
	}

	public class ProjectTemplateSettings : IProjectTemplateSettings
	{
		private static readonly Dictionary<ProjectLayout, ILayoutTemplateFile> Files = new()
		{
		};

		static ProjectTemplateSettings()
		{
			LoadFromPlayerPrefs(ProjectLayout.Catalog, bytes => new CatalogTemplateFile(bytes));
			LoadFromPlayerPrefs(ProjectLayout.Sop, bytes => new SopTemplateFile(bytes));
		}

		/// <summary>
		/// Only the layouts seeded by the static constructor are in the map; any other layout makes
		/// the indexer throw.
		/// </summary>
		public ILayoutTemplateFile Get(ProjectLayout layout)                    => Files[layout];
		public void                Set(ProjectLayout layout, ILayoutTemplateFile file, string path)
		{
			Files[layout] = file;
			SaveToPlayerPrefs(layout, path);
		}

		public void Delete(ProjectLayout layout)
		{
			Files[layout] = null;
			SaveToPlayerPrefs(layout, string.Empty);
		}

		private static void LoadFromPlayerPrefs(ProjectLayout layout, System.Func<byte[], ILayoutTemplateFile> build)
		{
			Files[layout] = GetFromPlayerPrefs(layout, build);
		}

		private static ILayoutTemplateFile GetFromPlayerPrefs(ProjectLayout layout, System.Func<byte[], ILayoutTemplateFile> build)
		{
			string id = PlayerPrefs.GetString("Custom" + layout);

			// An empty stored path or a missing file leaves the layout's entry null.
			if (!string.IsNullOrEmpty(id) && File.Exists(id))
			{
				var bytes = File.ReadAllBytes(id);
				return build(bytes);
			}

			return null;
		}

		private void SaveToPlayerPrefs(ProjectLayout layout, string path)
		{
			PlayerPrefs.SetString("Custom" + layout, path);
		}
	}
}
