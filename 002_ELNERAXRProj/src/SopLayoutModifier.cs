/*
 * Handles the Sop layout by building SopTemplateFile objects from bytes and by reading or writing
 * the project's custom Sop template.
 */
using ELNERA.XRProjBase;
using ELNERA.XRProjBase.Layout;

namespace ELNERA.XRProj
{
	public class SopLayoutModifier : BaseLayoutModifier
	{
		public SopLayoutModifier(AutoInspector inspector) : base(inspector) { }

		public override string LayoutName => "Sop";
		public override string LayoutExtension => "xrsop";
		public override ProjectLayout Layout => ProjectLayout.Sop;

		public override ILayoutTemplateFile BuildFile(byte[] bytes)
		{
			return new SopTemplateFile(bytes);
		}

		public override ILayoutTemplateFile Get()
		{
			return Project.CustomSopTemplate;
		}

		public override void Set(ILayoutTemplateFile file)
		{
			// The as cast stores null for a file that is not a SopTemplateFile.
			Project.CustomSopTemplate = file as SopTemplateFile;
		}
	}
}
