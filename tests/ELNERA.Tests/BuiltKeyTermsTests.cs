using System;
using System.Collections.Generic;
using System.Linq;
using Battlehub.RTCommon;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>
    /// The keys that the code builds at run time from closed sets it names itself have their terms in
    /// both languages, so none of their messages shows a raw key.
    /// </summary>
    public class BuiltKeyTermsTests : StandInTest
    {
        private static IEnumerable<string> Keys(string format, params string[] codes) => codes.Select(c => string.Format(format, c));

        // The key of each member of these enums, as EnumExtensions.LocalizationId builds it for a dropdown.
        private static IEnumerable<string> EnumKeys(params Type[] enums) => enums.SelectMany(e => Enum.GetValues(e).Cast<Enum>()).Select(v => v.LocalizationId());

        [Fact]
        public void EachKindOfBuiltKeyResolvesToItsTermInBothLanguages()
        {
            var kinds = new Dictionary<string, IEnumerable<string>>
            {
                // LicenseManagerUI and XRProjectLibrary: the codes named in the code and the one the licence service stand-in sends.
                ["rest errors"] = Keys("{{Text.Rest.Error.{0}}}", "ConnectionError", "InvalidGrant", "UserNotLoggedIn", "ServiceUnavailable", "NotFound", "BadRequest"),
                // InputErrorDisplay: the codes of the validators that the License scene's views give and that can refuse.
                ["validators"] = Keys("• {{Text.Validation.{0}}}", "EMAIL.NotEmpty", "PASS.NotEmpty", "NAME.NotEmpty", "PASS.Length", "PASS.MustContain", "CONFIRM_PASS.MustMatch"),
                // LicenseManagerUI.ShowProgress: the steps of the views and of the licence request.
                ["licence steps"] = Keys("{{Text.License.{0}}}", "Login", "Register", "GetLicense"),
                // PresentationLoader.SetStatus: the ids of the presentation's tasks.
                ["presentation tasks"] = new[] { PresentationTaskId.Connection, PresentationTaskId.JoinRoom, PresentationTaskId.LoadScene, PresentationTaskId.LoadAssemblies }
                    .Select(id => id.LocalizationId()),
                // MeetingLobbyView.SetStatus.
                ["lobby status"] = Keys("{{Text.Status.{0}}}", "Connecting", "Connected"),
                // ContextMenuButtton.ItemSetup: ids given to ContextMenuPanel.AddNewItem.
                ["context menu"] = Keys("{{Text.Context.{0}}}", "Rename", "Tags", "Delete", "Load", "VRPreview", "ExportFile", "ArchiveFile",
                    "MoveUp", "MoveDown", "GoToTop", "GoToBottom", "Timeline.AddNewClip", "CopyComponent", "PasteComponent", "RemoveComponent"),
                // InspectorPropertyDrawer: names of the inspectors' properties, buttons, labels and sub-inspectors.
                ["inspector properties"] = Keys("{{Text.Property.{0}}}", "FocusDistance", "Zero", "IsInteractable", "Sop", "ArrowData", "PreExtrapolate",
                    "Name", "Closed", "WidthMultiplier", "StopEdit", "Type", nameof(QrCodeLibObject.QrCodeData)),
                // ContextMenuBuilder.AddOption: each part of the paths that the menus add, and the track templates' groups and names.
                ["menu paths"] = Keys("{{Text.Context.{0}}}", "Save", "ExportHtml5", "Close", "Activate", "Deactivate", "Copy", "Paste", "Duplicate",
                        "Invert", "Target", "UseSelected", "Choose", "ReplaceModel", "NewAnimation", "Group", "Template", "ViewAll", "SaveSelection",
                        "Open", "Create", "Folder", "EmptyObject", "NewProcedure", "Task", "Step", "StaticStep", "Track")
                    .Concat(new[] { typeof(TransformTrack), typeof(LayerTrack), typeof(ColorTrack), typeof(UVTrack), typeof(SpinTrack), typeof(VisibilityTrack),
                        typeof(HighlightTrack), typeof(HotspotTrack), typeof(FrameTargetTrack), typeof(PopupTrack), typeof(AudioTrack), typeof(ExternalAnimationTrack) }
                        .Select(track => $"{{Text.Context.{track.Name}}}")),
                // LibraryMediaView: the reasons that MediaLibraryManager.AddMedia gives.
                ["file errors"] = Keys("{{Text.File.Error.{0}}}", "NotFound", "NotSupported"),
                // TransformTrackInspector's loop dropdowns.
                ["loop modes"] = Enum.GetValues(typeof(LoopMode)).Cast<LoopMode>().Select(mode => "{Text.Loop." + mode + "}"),
                // LibraryListView's sort dropdowns.
                ["sort keys"] = EnumKeys(typeof(ModelSortKey), typeof(MediaSortKey), typeof(ProjectSortMode)),
                // EnumPropertyDrawer: the enums of the inspectors' enum properties that localize their values.
                ["inspector enum values"] = EnumKeys(typeof(SkyboxMode), typeof(MatCapMode), typeof(SurfaceType), typeof(PrimitiveType),
                    typeof(LayerClipExtrapolation), typeof(ColorClipExtrapolation), typeof(TriggerAnimationExitBehaviour), typeof(TriggerMode),
                    typeof(AreaHighlightMode), typeof(PopupMediaType), typeof(MediaType), typeof(LoopMode), typeof(TransformAxis), typeof(CameraPoseMode),
                    typeof(SpinArrowMode), typeof(ActivationMode), typeof(LayoutMode), typeof(TextAnchor), typeof(PopupConnectionPoint)),
                // HotkeyCommandItem: the ids of the visible commands given to IHotkeyManager.RegisterCommand, the gizmo's among them
                // (its tool bindings, which the host's editor gives).
                ["hotkey commands"] = Keys("{{Text.Hotkey.{0}}}", "SaveScene", "Undo", "Redo", "FrameSelection", "Pan", "Zoom", "Orbit", "Drop",
                        "TogglePlay", "Isolate", "ToggleVisibility", "FrameAll", "Rename", "Delete", "Duplicate", "GroupSelection")
                    .Concat(new[] { RuntimeTool.Move, RuntimeTool.Rotate, RuntimeTool.Scale }.Select(tool => $"{{Text.Hotkey.{tool}}}")),
                // HotkeySectionItem: the commands' contexts (the views' ids, and Global for an empty one).
                ["hotkey sections"] = Keys("{{Text.Hotkey.Context.{0}}}", "Global", ViewportView.VIEW_ID, AnimationsView.ID, ProceduresView.ID, HierarchyView.ID),
                // CPToolItem: the tools that MeetingControlPanel and VRMonitorPanel list.
                ["control panel tools"] = Keys("{{Text.Tool.{0}}}", "user_menu", "teleporter", "laser", "snapshot", "paint3d"),
            };

            foreach (var language in new[] { "en-US", "pt-BR" })
            {
                LocalizationSource.Instance.SetActiveLanguage(language);
                foreach (var kind in kinds)
                {
                    foreach (var key in kind.Value)
                    {
                        var text = key.GetLocalizedText();
                        Assert.False(text.Contains("text."), $"{language}, {kind.Key}: {text}");
                    }
                }
            }

            Assert.Equal("• A senha deve ter pelo menos 8 caracteres", "• {Text.Validation.PASS.Length}".GetLocalizedText());
        }
    }
}
