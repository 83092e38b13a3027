/*
 * Keeps master data cached as files under persistentDataPath/Master and loads it into one
 * MasterModel. MasterDataLoadAll asks the server for version numbers and compares them with the
 * saved Versions file. It downloads only new or newer tables through GetMasterDataFromServer, then
 * fills each MasterModel field from the file of the same name and saves the server's version list.
 * The master version is then stored in ObservableClient.headers.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UniRx;
using BestHTTP;

public class MasterDataRepository : SingletonMonoBehaviour<MasterDataRepository>
{
    public MasterModel master = new MasterModel();

    private bool _isInit;
    public const string MasterDirName = "Master/";

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(this.gameObject);

    }

    // Use this for initialization
    private void Start()
    {
    }

    private string GetDirectory()
    {
        return Path.Combine(Application.persistentDataPath, MasterDirName);
    }


    private string GetPath(string fileName)
    {
        // Plain concatenation works because the directory ends with the slash from MasterDirName.
        return GetDirectory() + fileName;
    }

    public IEnumerator MasterDataLoadAll(UniRx.IProgress<float> inProgress = null)
    {
        SafeReport(inProgress, 0f);
        if (!Directory.Exists(GetDirectory()))
        {
            Directory.CreateDirectory(GetDirectory());
        }
        var versionRequest = ObservableClient.Get<VersionResponse>("versions", false);
        yield return versionRequest;
        // Logged and shown, and a failed version request returns to the title scene.
        if (versionRequest.Error != null)
        {
            Debug.LogError(versionRequest.Error.ToString());
            yield return ObservableClient.DialogHandler(versionRequest);
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scene.Title.ToString());
            yield break;
        }

        // A missing Versions file, as on first run, fetches every table the server lists.
        var localV = BinaryUtil.Read<VersionModel[]>(GetPath("Versions"));
        if (localV == null)
        {
            yield return GetMasterDataFromServer(versionRequest.Result.Versions.Select(x => x.Name).ToArray(), inProgress);
        }
        else
        {
            var diff = GetVersionDiff(localV, versionRequest.Result.Versions).Select(x => x.Name).ToArray();
            if (diff.Length > 0)
            {
                yield return GetMasterDataFromServer(diff, inProgress);
            }
        }

        // Reflection maps each public field of MasterModel to a file of the same name; a field
        // with no file keeps its current value.
        foreach (var field in master.GetType().GetFields())
        {
            object obj = BinaryUtil.Read(GetPath(field.Name));
            if (obj == null)
            {
                continue;
            }
            field.SetValue(master, Convert.ChangeType(obj, field.FieldType));
        }
        // Versions is written only after the tables are fetched and read, so the next run compares
        // against this list.
        BinaryUtil.Write(GetPath("Versions"), versionRequest.Result.Versions);

        // First needs an entry named "versions" and throws if there is none.
        ObservableClient.headers["X-Master-Version"] = versionRequest.Result.Versions.First(x => x.Name == "versions").Version.ToString();

        SafeReport(inProgress, 1f);
        _isInit = true;
    }

    /// <summary>
    /// サーバーから必要なファイルを取得して保存する
    /// </summary>
    /// <param name="list">差分リスト</param>
    /// <returns>The master data from server.</returns>
    private IEnumerator GetMasterDataFromServer(string[] list, UniRx.IProgress<float> inProgress = null)
    {
        // All names go in one request, e.g. ["A","B"] becomes "masters/A,B".
        var masterRequest = ObservableClient.Get<MatersResponse>("masters/" + string.Join(",", list), false);

        yield return masterRequest;

        if (masterRequest.Error != null)
        {
            Debug.LogError(masterRequest.Error.ToString());

            // マスタ取得 失敗
            var dialog = SingletonMonoBehaviour<UIManager>.Instance
                        .ShowDialog(Dialog.Single, new SingleDialogData
                    {
                        text = "マスターデータの取得に失敗しました。",
                        errorCode = 0
                    }, false);

            yield return dialog.WaitForDecide();

            // Waits while the decision is Yes, then returns to the title scene and stops here.
            yield return new WaitWhile(() => dialog.decisionType == DecisionType.Yes);
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scene.Title.ToString());
            yield break;
        }

        // Each field of the response's Masters object is saved to a file named after it, and null
        // fields are skipped.
        var fieldList = masterRequest.Result.Masters.GetType().GetFields();
        for (int i = 0; i < fieldList.Length; i++)
        {
            var masterField = fieldList[i];
            var masterRows = masterRequest.Result.Masters.GetType().GetField(masterField.Name).GetValue(masterRequest.Result.Masters);

            if (masterRows != null)
            {
                BinaryUtil.Write(GetPath(masterField.Name), masterRows);
            }
            // Progress counts fields, e.g. with 4 fields it reports 0.25, 0.5, 0.75 and 1.
            SafeReport(inProgress, (float)(i + 1) / fieldList.Length);
        }
    }

    /// <summary>
    /// 新しいバージョンのみ取得
    /// </summary>
    /// <returns>The version diff.</returns>
    /// <param name="vOld">V old.</param>
    /// <param name="vNew">V new.</param>
    private VersionModel[] GetVersionDiff(VersionModel[] vOld, VersionModel[] vNew)
    {
        // An entry is kept if its name is new or its version is higher; e.g. old A:3 against new
        // A:4 and B:1 keeps both, an equal version is dropped, and names only in the old list are
        // ignored.
        var list = new List<VersionModel>();
        foreach (var v in vNew)
        {
            if (!vOld.Any(x => x.Name == v.Name))
            {
                list.Add(v);
            }
            else if (v.Version > vOld.First(x => x.Name == v.Name).Version)
            {
                list.Add(v);
            }
        }

        return list.ToArray();
    }

    private void SafeReport(UniRx.IProgress<float> inProgress, float progress)
    {
        if (inProgress != null)
        {
            inProgress.Report(progress);
        }
    }

}
