/*
 * Builds the create menu of the animation editor: a new-animation entry, a Group entry, one entry
 * per injected track template, and a Template submenu with view-all, save-selection and the
 * presets returned by GetLastPresetTemplates. Every entry hands its work to the injected
 * AnimationUIManager, which also supplies the enable checks.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRProj
{
    public class AnimationContextMenuCreateOptions : ContextMenuBuilder
    {
        [Inject] private AnimationUIManager _uiManager;
        [Inject] private List<ITrackTemplate> _templates;

        public override void AddOptions()
        {
            AddOption("NewAnimation", _uiManager.CreateAnimation);
            AddOption("Group", CreateGroup, CanCreateGroup);
            // A template with a Group is nested one level, e.g. Group "Physics" and Name "Force"
            // give "Physics/Force". Every template entry shares the parameterless CanAddNewTrack
            // check, whichever template it adds.
            foreach (ITrackTemplate template in _templates)
            {
                string category = template.Name;
                if (!string.IsNullOrEmpty(template.Group))
                {
                    category = template.Group + "/" + category;
                }
                AddOption(category, () =>
                {
                    _uiManager.AddNewTrack(template);
                }, _uiManager.CanAddNewTrack);
            }

            AddOption("Template/ViewAll", _uiManager.LoadGroup, _uiManager.CanLoadGroup);
            AddOption("Template/SaveSelection", _uiManager.SaveTemplate, _uiManager.CanSaveTemplate);
            foreach (GroupPresetTemplate presetTemplate in _uiManager.GetLastPresetTemplates())
            {
                AddOption($"Template/{presetTemplate.Name}", () => _uiManager.AddNewTrack(presetTemplate), _uiManager.CanLoadGroup, false);
            }
        }

        private bool CanCreateGroup()
        {
            // Group is enabled when the selection can be wrapped in a group or a bare TrackGroup
            // track can be added.
            return _uiManager.CanCreateGroupForSelection() || _uiManager.CanAddNewTrack(typeof(TrackGroup));
        }

        private void CreateGroup()
        {
            _uiManager.AddNewTrack(TrackTemplates.CreateGroup());
        }
    }
}
