using System.Collections.Generic;
using System.Linq;
using ELNERA.Localization;
using ELNERA.XRPlatform;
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
                ["inspector properties"] = Keys("{{Text.Property.{0}}}", "FocusDistance", "Zero", "IsInteractable", "Sop", "ArrowData", "PreExtrapolate"),
                // EnumPropertyDrawer: the members of the enums that the inspectors' drop-downs show.
                ["inspector choices"] = new System.Enum[] { ELNERA.XRProj.LayoutMode.Custom, ELNERA.XRProjBase.SkyboxMode.SingleColor, TextAnchor.LowerRight, ELNERA.XRProjBase.LoopMode.PingPong }
                    .Select(value => value.LocalizationId()),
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
