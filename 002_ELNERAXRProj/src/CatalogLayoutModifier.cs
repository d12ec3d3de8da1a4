/*
 * Handles the Catalog layout by building CatalogTemplateFile objects from raw bytes and by reading
 * or writing the project's custom catalog template.
 */
using ELNERA.XRProjBase;
using ELNERA.XRProjBase.Layout;

namespace ELNERA.XRProj
{
	public class CatalogLayoutModifier : BaseLayoutModifier
	{
		public CatalogLayoutModifier(AutoInspector inspector) : base(inspector) { }

		public override string LayoutName => "Catalog";
		public override string LayoutExtension => "xrcatalog";
		public override ProjectLayout Layout => ProjectLayout.Catalog;
		public override ILayoutTemplateFile BuildFile(byte[] bytes)
		{
			return new CatalogTemplateFile(bytes);
		}

		public override ILayoutTemplateFile Get()
		{
			return Project.CustomCatalogTemplate;
		}

		public override void Set(ILayoutTemplateFile file)
		{
			// The as cast stores null when the file is not a CatalogTemplateFile.
			Project.CustomCatalogTemplate = file as CatalogTemplateFile;
		}
	}
}
