using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of starting the program: opens the License scene (or BaseVR's Connection scene,
    /// when the second argument is "Connection"; never a scene behind the licence) and runs the
    /// player loop, one frame per frame time, until Application.Quit or the frame limit (the first
    /// argument, default 300). The REST address (RestInstaller._apiUrl) is set to the refusing
    /// stand-in of the licence service on this machine, whose storage path the project storage's
    /// replacement answers.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var frameLimit = args.Length > 0 && int.TryParse(args[0], out var limit) ? limit : 300;

            StandInEngine.UseCurrentThread();
            using var licenseService = new RefusingLicenseService();
            Console.WriteLine($"[host] licence service stand-in at {licenseService.ApiUrl} (refuses every request); running up to {frameLimit} frames");
            using var storage = new ProjectStorage.ProjectStorageService(licenseService.ApiUrl + "/v1/storage", System.IO.Path.Combine(Application.persistentDataPath, "ProjectStorage"));
            storage.AddStorage("projects", "Projects");
            Console.WriteLine($"[host] project storage at {storage.Url}, its files in {storage.Folder}");
            LicenseScene.Open(licenseService.ApiUrl, args.Length > 1 && args[1] == ConnectionScene.Name ? ConnectionScene.Name : null);

            var clock = Stopwatch.StartNew();
            var frames = 0;
            while (!StandInEngine.QuitRequested && frames < frameLimit)
            {
                StandInEngine.Step();
                frames++;
                var ahead = TimeSpan.FromSeconds(frames * StandInEngine.FrameDuration) - clock.Elapsed;
                if (ahead > TimeSpan.Zero)
                {
                    Thread.Sleep(ahead);
                }
            }

            Console.WriteLine($"[host] ended after {frames} frames" + (StandInEngine.QuitRequested ? " (Application.Quit)" : ""));
            return 0;
        }
    }
}
