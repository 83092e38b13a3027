/*
 * Compares an S3 bucket's JSON file listing with files stored locally, and downloads the ones that
 * changed. Both coroutines fetch the listing at bucket plus jsonURL. They match each entry against
 * the previous listing cached under inStoreDir and against the file on disk, by key, LastModified
 * and size. LoadCheck reports per-file up-to-date flags once. LoadFileList downloads entries that
 * differ, reports progress from 0 to 1, and then overwrites the cached listing, which is what lets
 * later checks treat those files as current.
 */
using BestHTTP;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UniRx;
using Utf8Json;

namespace awsS3
{
    public class S3Loader
    {
        /// <summary>
        /// Unanchored, so IsMatch finds "Sound/ADV_" anywhere in a key.
        /// </summary>
        public static System.Text.RegularExpressions.Regex SOUND_ADVENTURE = new Regex(@"Sound/ADV_.*");
        /// <summary>
        /// The negative lookahead matches Sound/ entries whose name does not begin with ADV_.
        /// </summary>
        public static System.Text.RegularExpressions.Regex SOUND_NOT_ADVENTURE = new Regex(@"Sound/(?!ADV_).*");
        /// <summary>
        /// Matches every non-digit character, for stripping.
        /// </summary>
        private static System.Text.RegularExpressions.Regex RegexOnlyNumber = new System.Text.RegularExpressions.Regex("[^0-9]");

        /// <summary>
        /// AWSS3上のデータ存在チェック
        /// AWS上に存在しており、ホスト内に格納もされているとき
        /// 値にtrueを返す
        /// IEnumerator に変更しロード画面に入るとCheckアセットバンドルの描画が止まる対策
        /// hasConnection : サーバと接続できない場合（オフライン）はFalse 時が返る
        /// </summary>
        /// <param name="inS3Bucket"></param>
        /// <param name="inJsonURL"></param>
        /// <param name="inStoreDir"></param>
        /// <param name="filter"></param>
        /// <param name="observer"></param>
        /// <returns></returns>
        public static IEnumerator LoadCheck(string inS3Bucket, string inJsonURL, string inStoreDir, Regex filter, IObserver<SortedDictionary<string, bool>> observer)
        {
            string[] token = inJsonURL.Split('/');
            // The cached listing takes the last URL segment as its name, so "list/files.json"
            // becomes inStoreDir/files.json.
            string localJsonPath = Path.Combine(inStoreDir, token[token.Length - 1]);

            var req = new HTTPRequest(new System.Uri(inS3Bucket + inJsonURL));
            req.Send();

            // The request is sent first, so reading the local cache overlaps the network wait.
            var oldfiles = loadLocalFileToDictionary(localJsonPath);

            yield return req;

            // A null Response means the server was not reached; otherwise the status code is
            // reported. After an error, OnNext and OnCompleted are not called.
            if (!HTTPUtil.StatusCheck(req, req.Response))
            {
                if (req.Response == null)
                {
                    observer.OnError(new IOException("サーバー接続エラー"));
                }
                else
                {
                    observer.OnError(new IOException("ロードエラー code:" + req.Response.StatusCode));
                }

                yield break;
            }

            SortedDictionary<string, bool> currentByName = new SortedDictionary<string, bool>();
            S3Object s3obj = JsonSerializer.Deserialize<S3Object>(req.Response.Data);



            foreach (S3Content c in s3obj.Contents)
            {
                if (!filter.IsMatch(c.Key))
                {
                    continue;
                }

                var fileNumber = TakeOnlyNumFromPathEnd(c.Key);

                // The file is looked for under Application.persistentDataPath, not inStoreDir.
                string storeFile = Path.Combine(UnityEngine.Application.persistentDataPath, c.Key);
                // True only when all four hold: the key is in the old listing, LastModified is
                // unchanged, the file exists, and its length equals the listed size.
                if (oldfiles.ContainsKey(c.Key) &&
                    oldfiles[c.Key].LastModified.Equals(c.LastModified) &&
                    File.Exists(storeFile) &&
                    new FileInfo(storeFile).Length == c.Size)
                {
                    //古い情報を比較し、古いものと新規のものが一緒だったときにtrueを返す
                    currentByName.Add(Path.GetFileNameWithoutExtension(c.Key), true);
                }
                else
                {
                    // File names without folder or extension must be unique among matched keys,
                    // because SortedDictionary.Add throws on a repeat.
                    currentByName.Add(Path.GetFileNameWithoutExtension(c.Key), false);
                }
            }

            // Emits the whole map once and then completes.
            observer.OnNext(currentByName);
            observer.OnCompleted();
        }



        /// <summary>
        /// AWS上のファイルリスト、ディレクトリを更新する
        /// </summary>
        /// <param name="inJsonURL"></param>
        /// <param name="inS3Bucket"></param>
        /// <param name="inStoreDir"></param>
        /// <param name="filter"></param>
        /// <param name="observer"></param>
        /// <returns></returns>
        public static IEnumerator LoadFileList(string inS3Bucket, string inJsonURL, string inStoreDir, Regex filter,
            IObserver<float> observer)
        {
            var token = inJsonURL.Split('/');
            var localJsonPath = Path.Combine(inStoreDir, token[token.Length - 1]);

            var req = new HTTPRequest(new System.Uri(inS3Bucket + inJsonURL));
            req.Send();
            yield return req;

            if (!HTTPUtil.StatusCheck(req, req.Response))
            {
                if (req.Response == null)
                {
                    observer.OnError(new IOException("サーバー接続エラー"));
                }
                else
                {
                    observer.OnError(new IOException("ロードエラー code:" + req.Response.StatusCode));
                }

                yield break;
            }

            S3Object s3obj = null;

            //古い情報を格納
            var oldfiles = loadLocalFileToDictionary(localJsonPath);
            s3obj = JsonSerializer.Deserialize<S3Object>(req.Response.Data);
            // Floats, so that nowcount / allcount gives a fraction instead of integer division.
            float allcount = s3obj.Contents.Length;
            float nowcount = 0;

            foreach (S3Content c in s3obj.Contents)
            {
                var storeFile = Path.Combine(inStoreDir, c.Key);
                var last = storeFile[storeFile.Length - 1];
                // Keys ending in '/' are folder markers and carry no data.
                if (last == '/')
                {
                    //ディレクトリ生成はPreLoadで行っている。始めておいた方がよい処理
                    continue;
                }

                if (!filter.IsMatch(c.Key))
                {
                    continue;
                }

                // Skips keys that resolve outside inStoreDir, such as ones containing "..".
                if (!IsInsideDirectory(inStoreDir, storeFile))
                {
                    continue;
                }

                var fileinfo = new FileInfo(storeFile);
                if (Debug.isDebugBuild && fileinfo.Exists)
                {
                    Debug.Log($"## {c.Key} 更新 元の長さ{fileinfo.Length} " +
                                  $"サーバーのサイズ{c.Size}");
                }

                // A key missing from the old listing is always downloaded, so on the first run
                // every matched file is fetched.
                if (
                    !oldfiles.ContainsKey(c.Key) ||
                    !fileinfo.Exists ||
                    fileinfo.Length != c.Size ||
                    c.LastModified != oldfiles[c.Key].LastModified)

                {
                    Debug.Log($"{c.Key} 更新 ##");
                    int retryCount = 5;
                    // Up to 5 attempts, waiting 2 seconds after each failed request. On the fifth
                    // failure a dialog is shown and the game returns to the title.
                    for (int i = 0; i < retryCount; i++)
                    {
                        // Each attempt builds a new request for the file's URL.
                        var file_req = new HTTPRequest(new System.Uri(Path.Combine(inS3Bucket, c.Key)));
                        file_req.Send();
                        yield return file_req;

                        if (!HTTPUtil.StatusCheck(file_req, file_req.Response))
                        {
                            // The dialog and the return to the title happen only after the last
                            // attempt.
                            if (i == retryCount -1)
                            {
                                var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Single, new SingleDialogData { text = "ダウンロードに失敗しました。", errorCode = 0 }, false);
                                yield return dialog.WaitForDecide();
                                yield return new WaitWhile(() => dialog.decisionType == DecisionType.Yes);
                                SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

                                UnityEngine.SceneManagement.SceneManager.LoadScene(Scene.Title.ToString());

                                yield break;
                            }
                            else
                            {
                                yield return new WaitForSeconds(2);
                            }
                        }
                        else
                        {
                            var data = file_req.Response.Data;
                            try
                            {
                                // A failed write is passed to OnError. The break below still ends
                                // the retries, because the request itself succeeded.
                                File.WriteAllBytes(storeFile, data);
                            }
                            catch (System.Exception e)
                            {
                                observer.OnError(e);
                            }

                            break;
                        }
                    }

                }

                // Progress is sent before incrementing, and skipped entries send nothing. With 4
                // entries that all pass, the values are 0, 0.25, 0.5, 0.75, and then 1 below.
                // allcount includes skipped entries, so progress can jump straight to 1.
                observer.OnNext(nowcount / allcount);
                nowcount++;
            }

            //サーバーで取得したS3オブジェクトをローカル上に格納しておく
            File.WriteAllBytes(localJsonPath, req.Response.Data);
            req = null;

            // Sent after the listing is saved. The extra frame before OnCompleted lets subscribers
            // react to the value 1 first.
            observer.OnNext(1);
            yield return null;
            observer.OnCompleted();
        }


        /// <summary>
        /// パスが格納ディレクトリ配下に収まっているか判定する
        /// </summary>
        /// <param name="baseDir"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            try
            {
                // An empty baseDir means the current directory.
                var root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
                // The trailing separator keeps "/data/store2" from passing as inside
                // "/data/store".
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                var full = Path.GetFullPath(path);
                return full.StartsWith(root, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                // Any path that cannot be resolved is treated as outside.
                return false;
            }
        }

        /// <summary>
        /// 読み込んだファイルが存在すればディクショナリに変換する
        /// </summary>
        /// <param name="inLocalPath"></param>
        /// <returns></returns>
        private static Dictionary<string, S3Content> loadLocalFileToDictionary(string inLocalPath)
        {
            Dictionary<string, S3Content> data = new Dictionary<string, S3Content>();
            if (File.Exists(inLocalPath))
            {
                byte[] bytes = File.ReadAllBytes(inLocalPath);
                // Files of 10 bytes or fewer are treated as an empty listing.
                if (bytes.Length > 10)
                {
                    S3Object s3obj = JsonSerializer.Deserialize<S3Object>(bytes);
                    foreach (S3Content cont in s3obj.Contents)
                    {
                        // A key that appears twice in the cached listing makes Add throw.
                        data.Add(cont.Key, cont);
                    }
                }
            }
            return data;
        }
        
        /// <summary>
        /// 最後に空欄のパスに数値しかないのを取得する,
        /// hash_000.unity3d  の　000を戻り値に入れる
        /// </summary>
        /// <param name="inStr"></param>
        /// <returns></returns>
        private static int TakeOnlyNumFromPathEnd(string inStr)
        {
            var paths = inStr.Split('/');
            //見てるのは最後だけ
            var fileName =  paths[paths.Length - 1];
            int num = -1;
            // Every digit in the name is kept, not only the end: "hash_000.unity3d" becomes
            // "0003", which parses to 3.
            var endNum = RegexOnlyNumber.Replace(fileName, "");
            if (!string.IsNullOrEmpty(endNum))
            {
                // Returns -1 when the name has no digits or the digits overflow an int.
                if (int.TryParse(endNum, out num))
                {
                    return num;
                }
            }
            return -1;
        }

    }
}
