/*
 * Editor view that serves a chosen HTML5 export folder over a local HTTP server, lists its Home
 * page and procedure URLs, and opens Home in the browser. The folder is kept in PlayerPrefs, and
 * it counts as valid only when it contains project/web.json, which gates the start button and
 * Browse. UpdateStatus runs after each state change to match the buttons to the server's running
 * state. Hiding the view stops the server and clears the list.
 */
using System.IO;
using ELNERA.BaseUnity;
using Newtonsoft.Json;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class Html5RunnerWindow : EditorView
    {
        private const string Html5RunnerServerPrefs = "Html5Runner.Directory";

        [SerializeField]
        private Html5UrlList _urlList;

        [SerializeField] 
        private TMP_InputField _pathInput;

        [SerializeField]
        private Button _browseButton;

        [SerializeField]
        private Button _startButton;

        [SerializeField]
        private Button _stopButton;

        private SimpleHTTPServer _server;

        /// <summary>
        /// Backed by PlayerPrefs, so the last chosen folder persists between sessions.
        /// </summary>
        private static string ServerDirectory
        {
            get => PlayerPrefs.GetString(Html5RunnerServerPrefs);
            set => PlayerPrefs.SetString(Html5RunnerServerPrefs, value);
        }

        public override string Id => "Html5Runner";

        protected override void Awake()
        {
            base.Awake();

            _server = new SimpleHTTPServer();
            
            _startButton.onClick.AddListener(this.StartServer);
            _stopButton.onClick.AddListener(this.StopServer);
            _browseButton.onClick.AddListener(this.Browse);

            this.UpdateStatus();
        }

        /// <summary>
        /// Clicks while the server is running do nothing. Home points at home.html on the server
        /// root, and each procedure key is appended to the root as the procedureId query value,
        /// labelled with that procedure's value.
        /// </summary>
        private void StartServer()
        {
            if (_server.IsRunning)
            {
                return;
            }

            _server.Start(ServerDirectory);

            // web.json is read after the server has started, from the same folder the server
            // serves.
            var webData = JsonConvert.DeserializeObject<WebData>(File.ReadAllText(Path.Combine(ServerDirectory, "project", "web.json")));

            var address = $"http://localhost:{_server.Port}";
            var rootPath = address + "/home.html";
            _urlList.AddItem(rootPath, "Home");
            foreach (var (key, value) in webData.Procedures)
            {
                var proceduresPath = address + "/?procedureId=" + key;
                _urlList.AddItem(proceduresPath, value);
            }

            Application.OpenURL(rootPath);

            this.UpdateStatus();
        }

        private void StopServer()
        {
            if (_server.IsRunning)
            {
                _server.Stop(); 
                _urlList.Clear();
                this.UpdateStatus();
            }
        }

        private void Browse()
        {
            var path = StandaloneFileBrowser.OpenFolderPanel("Open", ServerDirectory, false);
            // Only a single selected folder that passes IsValidDirectory replaces the stored one;
            // cancelling or picking an invalid folder leaves it unchanged.
            if (path.Length == 1 && IsValidDirectory(path[0]))
            {
                ServerDirectory = path[0];
                _pathInput.SetTextWithoutNotify(ServerDirectory);
            }

            this.UpdateStatus();
        }

        /// <summary>
        /// The folder is stored here without validation; Show and UpdateStatus check it later.
        /// </summary>
        public void Show(string directory)
        {
            ServerDirectory = directory;
            this.Tab.Select();
        }

        public override void Show()
        {
            base.Show();

            if (IsValidDirectory(ServerDirectory))
            {
                _pathInput.SetTextWithoutNotify(ServerDirectory);
            }
            this.UpdateStatus();
        }

        public override void Hide()
        {
            base.Hide();

            // _server is created in Awake, so this check skips the cleanup when Hide runs before
            // that.
            if (_server != null)
            {
                if (_server.IsRunning)
                {
                    _server.Stop();
                }

                _urlList.Clear();
                this.UpdateStatus();
            }
        }

        private void UpdateStatus()
        {
            var isRunning = _server.IsRunning;

            _browseButton.interactable = !isRunning;
            // Start is clickable only while the stored folder is valid, and Start and Stop are
            // shown alternately according to the running state.
            _startButton.interactable = IsValidDirectory(ServerDirectory);
            _startButton.gameObject.SetActive(!isRunning);
            _stopButton.gameObject.SetActive(isRunning);
        }

        private bool IsValidDirectory(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return false;
            }

            var file = Path.Combine(dir, "project", "web.json");

            if (!File.Exists(file))
            {
                return false;
            }

            return true;
        }
    }
}
