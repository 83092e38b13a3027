// Stand-in for Utage (the adventure-scenario engine), which is not available here: a plain host that fetches
// one tab-separated scenario file per label from the asset host and runs its rows as commands on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Utage
{
    /// <summary>
    /// This stub holds no setting data and ignores the argument it is given, unlike Utage, whose
    /// setting data manager carries the loaded scenario settings.
    /// </summary>
    public class AdvEngineStarter : MonoBehaviour
    {
        public string ServerUrl { get; set; }

        public IEnumerator LoadEngineAsync(Action onFailed)
        {
            var engine = FindObjectOfType<AdvEngine>();
            if (engine == null)
            {
                if (onFailed != null) onFailed();
                yield break;
            }
            engine.BootInit(ServerUrl);
        }
    }

    public class AdvEngine : MonoBehaviour
    {
        AdvDataManager dataManager;
        readonly AdvSettingDataManager settingData = new AdvSettingDataManager();

        public AdvConfig Config { get; } = new AdvConfig();
        public AdvParamManager Param { get; } = new AdvParamManager();
        public AdvUiManager UiManager { get; } = new AdvUiManager();
        public AdvDataManager DataManager { get { return dataManager ?? (dataManager = new AdvDataManager(this)); } }
        public bool IsWaitBootLoading { get; private set; } = true;
        public bool IsEndScenario { get; private set; }

        internal void BootInit(string serverUrl)
        {
            DataManager.ServerUrl = serverUrl;
            if (!IsWaitBootLoading) return;
            AdvCommandParser.OnCreateCustomCommandFromID = null;
            foreach (var manager in FindObjectsOfType<AdvCustomCommandManager>()) manager.OnBootInit();
            IsWaitBootLoading = false;
        }

        public void StartGame(string label)
        {
            IsEndScenario = false;
            foreach (var manager in FindObjectsOfType<AdvCustomCommandManager>()) manager.OnClear();
            StartCoroutine(Play(label ?? ""));
        }

        IEnumerator Play(string label)
        {
            while (!DataManager.IsLoadEndScenarioLabel(label)) yield return null;
            var commands = DataManager.CreateCommands(label, settingData);
            if (commands == null)
            {
                Debug.LogError("Utage: scenario label not found: " + label);
                IsEndScenario = true;
                yield break;
            }
            foreach (var command in commands)
            {
                if (command is AdvCommandEndScenario) break;
                try { command.DoCommand(this); }
                catch (Exception e) { Debug.LogError("Utage: command failed: " + e); }
                if (!command.WaitsForInput) continue;
                UiManager.IsInputTrig = false;
                do yield return null; while (!UiManager.IsInputTrig && !Config.IsSkip);
                UiManager.IsInputTrig = false;
            }
            IsEndScenario = true;
        }
    }

    public class AdvSettingDataManager
    {
    }

    public class AdvConfig
    {
        public bool IsSkip { get; set; }
    }

    public class AdvUiManager
    {
        public bool IsInputTrig { get; set; }
    }

    public class AdvParamManager
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        internal void SetParameterInt(string name, int value) { ints[name] = value; }

        public int GetParameterInt(string name)
        {
            int value;
            if (name != null && ints.TryGetValue(name, out value)) return value;
            Debug.LogError("Utage: parameter not found: " + name);
            return 0;
        }
    }

    // Scenario file: ServerUrl + "<label>.tsv"; the first row names the columns (Command, Arg1..Arg6, Text, ...).
    public class AdvDataManager
    {
        readonly AdvEngine engine;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        readonly HashSet<string> loading = new HashSet<string>();
        internal string ServerUrl;

        internal AdvDataManager(AdvEngine engine) { this.engine = engine; }

        public bool IsLoadEndScenarioLabel(string label)
        {
            label = label ?? "";
            if (texts.ContainsKey(label)) return true;
            if (label.Length == 0) { texts[label] = null; return true; }
            if (loading.Add(label)) engine.StartCoroutine(Load(label));
            return false;
        }

        IEnumerator Load(string label)
        {
            string url = (ServerUrl ?? "").TrimEnd('/') + "/" + label + ".tsv";
            using (var request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogError("Utage: failed to load " + url + ": " + request.error);
                    texts[label] = null;
                }
                else texts[label] = request.downloadHandler.text;
            }
            loading.Remove(label);
        }

        internal List<AdvCommand> CreateCommands(string label, AdvSettingDataManager settingData)
        {
            string text;
            if (!texts.TryGetValue(label, out text) || text == null) return null;
            var lines = text.Replace("\r", "").Split('\n');
            var columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            var header = lines[0].Split('\t');
            for (int i = 0; i < header.Length; i++) columns[header[i].Trim()] = i;
            var commands = new List<AdvCommand>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0) continue;
                var command = AdvCommandParser.CreateCommand(new StringGridRow(columns, lines[i].Split('\t'), i), settingData);
                if (command != null) commands.Add(command);
            }
            return commands;
        }
    }
}
