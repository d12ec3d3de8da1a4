/*
 * Project library list keyed by project Id, with the tag collection named Projects and sorting
 * taken from ProjectSortingUtils. Start registers the load, VR preview, export and archive actions
 * before the base start runs.
 */
using System.Linq;
using ELNERA.XRProjBase;
using ELNERA.XRPlatform;


namespace ELNERA.XRProj {

    public class ProjectsLibraryListView : LibraryListView<PhysicalXRFileProject, SceneFileItem, ProjectSortMode> {
        public override string TagCollectionName => "Projects";
        private bool CanArchive(SceneFileItem items) => items.CanDelete();

        protected override void Start() {

            // Hook up actions
            var iconLoad = _iconService.GetNamedIcon("Load");
            var iconVR = _iconService.GetNamedIcon("VRPreview");
            var iconExport = _iconService.GetNamedIcon("Export");
            var iconArchive = _iconService.GetNamedIcon("Archive");

            // The builder gets a delegate, so the selection is read whenever the builder asks for
            // it, not once here. Archiving is offered only when CanArchive, which is the item's
            // CanDelete, allows it.
            _bulkActions.GetBuilder(() => SelectedItems.ToArray())
                .AddSingle("Load", iconLoad, item => item.LoadScene())
                .AddSingle("VRPreview", iconVR, item => item.PreviewInVR())
                .AddSingle("ExportFile", iconExport, item => item.ExportFile())
                .AddSingle("ArchiveFile", iconArchive, item => item.ArchiveFile(), CanArchive);

            base.Start();
        }

        protected override void SortKeyChanged(ProjectSortMode key) {
            SetSorter(ProjectSortingUtils.GetSortFunction(key));
        }

        protected override string GetId(PhysicalXRFileProject data) {
            return data.Id;
        }
    }
}
