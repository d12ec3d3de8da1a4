/*
 * Checks the lobby's project library using local files only. WriteProject places zipped projects
 * in the local Scenes folder, and OpenLobby then starts the app, loads the Lobby and pumps until
 * the library exists. The library should list each local file as up to date with no cloud status,
 * while its refresh against the storage service ends in the not-signed-in dialog. Local deletes
 * remove both file and item, uploads are refused without write access, and a single item compares
 * its local and cloud dates to tell which side is outdated.
 */
using System;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using Ionic.Zip;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using XRProj.Project;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The lobby's project library behind the licence: the Lobby scene as the host builds it, with
    /// its SceneLibraryInstaller. The storage service is reached only by a signed-in user, and no one
    /// can sign in.
    /// </summary>
    public class ProjectLibraryTests : LicenseSceneTest
    {
        /// <summary>
        /// A fixed save time is written into each meta, so LocalDate can be compared exactly and a
        /// newer cloud date can be derived from it.
        /// </summary>
        private static readonly DateTime Saved = new DateTime(2024, 5, 6, 7, 8, 9);

        /// <summary>A project file as the editor saves it into the library's folder.</summary>
        private static string WriteProject(string id, string name)
        {
            var path = Path.Combine(FileUtils.GetLocalFolder("Scenes"), id + ".xrf");
            using var zip = new ZipFile();
            zip.AddEntry(XRFileProject.PROJ_META_ENTRY, JsonConvert.SerializeObject(new XRProjectMeta { Id = id, Name = name, DateModified = Saved }));
            // A 4 by 2 preview, so its width shows that the library read this image.
            zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, new Texture2D(4, 2).EncodeToPNG());
            zip.Save(path);
            return path;
        }

        /// <summary>The Lobby scene as the host builds it, loaded as after an activation; its project library.</summary>
        private XRCachedProjectLibrary OpenLobby()
        {
            StartScene();
            App.LoadScene(XRAppScene.Lobby);
            // The library exists only once the Lobby scene is up, which takes frames.
            Assert.True(Pump(() => Object.FindObjectOfType<XRCachedProjectLibrary>() != null));
            return Object.FindObjectOfType<XRCachedProjectLibrary>();
        }

        [Fact]
        public void TheLobbyListsTheLocalProjectsAndReportsThatTheStorageNeedsASignedInUser()
        {
            WriteProject("p1", "Pump station");
            WriteProject("p2", "Boiler");

            var library = OpenLobby();

            // The names are sorted, since the library's order is not checked.
            Assert.Equal(new[] { "Boiler", "Pump station" }, library.Select(item => item.Name).OrderBy(n => n));
            var item = library["p1"];
            Assert.Equal(Saved, item.LocalDate);
            Assert.Equal(XRFileStatus.UpToDate, item.LocalStatus);
            Assert.Equal(XRFileStatus.None, item.CloudStatus);
            Assert.Equal(4, item.Preview.width);
            Assert.True(library.TryGetFile("p2", out var file));
            Assert.Equal("Boiler", file.Name);

            // The storage service wants a signed-in user, so the refresh ends at once in the error dialog.
            Assert.Equal("{Text.Rest.Error.UserNotLoggedIn}".GetLocalizedText(), Dialog.Content);
            // The failed refresh loads no repositories, yet the local items stay listed.
            Assert.Null(library.Repositories);
            Assert.Equal(2, library.Items.Count);
        }

        [Fact]
        public void ALocalDeleteRemovesTheFileAndAnItemWithoutCloudCopy()
        {
            var path = WriteProject("p1", "Pump station");
            var library = OpenLobby();
            string removed = null;
            library.OnRemove.AddListener(id => removed = id);

            // The item has no cloud copy, so deleting the file removes the item as well.
            library.LocalDelete("p1");

            Assert.False(File.Exists(path));
            Assert.Equal("p1", removed);
            Assert.Null(library["p1"]);
            Assert.False(library.TryGetFile("p1", out _));
        }

        [Fact]
        public void WithoutASignedInUserTheCloudCannotBeWritten()
        {
            WriteProject("p1", "Pump station");
            var library = OpenLobby();

            Assert.False(library.HasWriteAccess);
            // Upload throws at once and leaves no operation running on the item.
            Assert.Throws<UnauthorizedAccessException>(() => library.Upload("p1"));
            Assert.Null(library["p1"].OnGoingOperation);
        }

        [Fact]
        public void AnItemIsOutdatedOnTheSideWhoseCopyIsOlder()
        {
            var item = new XRProjectLibraryItem();
            var updates = 0;
            item.OnDataUpdate.AddListener(() => updates++);
            item.LocalFile = new PhysicalXRFileProject(WriteProject("p1", "Local"));
            // The cloud copy is dated one day after the local one.
            var meta = new XRProjectServerMeta { Id = "p1", Name = "Cloud", DateModified = Saved.AddDays(1), Extension = "xrf" };
            item.ServerMeta = meta;
            // The same meta is assigned a second time: three assignments in all yield two updates.
            item.ServerMeta = meta;

            Assert.Equal(2, updates);
            // The name comes from the cloud meta.
            Assert.Equal("Cloud", item.Name);
            Assert.Equal(XRFileStatus.Outdated, item.LocalStatus);
            Assert.Equal(XRFileStatus.UpToDate, item.CloudStatus);

            // The statuses are worked out when read, so changing the date on the same meta object
            // changes LocalStatus without any reassignment.
            meta.DateModified = Saved;
            Assert.Equal(XRFileStatus.UpToDate, item.LocalStatus);
            item.LocalFile = null;
            Assert.Equal(XRFileStatus.None, item.LocalStatus);
            // The id is still known from the server meta.
            Assert.Equal("p1", item.Id);
        }
    }
}
