/*
 * Brings the asset files under Application.persistentDataPath in line with a JSON meta file that
 * lists folders, files and their hashes. ValidateAssetData runs as a coroutine. It refreshes the
 * meta file when the network is connected and reads the local copy. It then walks the folder tree
 * to delete unlisted files and to queue missing or changed ones. Queued files download on worker
 * tasks with retries, and the coroutine waits on the shared counters before reporting through the
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class IVAssetDataValidator : MonoBehaviour
{
    private readonly string _metaFileName = "assets_meta_v1.5.json";
    [SerializeField] private IVErrorEventChannelSO _validatorErrorChannel;
    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    private string _metaFileData = string.Empty;
    [SerializeField] private TMP_Text _progressMessage;
    private List<string> _downloadList = new List<string>();
    private List<string> _removeList = new List<string>();
    /// <summary>
    /// Successful downloads and files that failed their last attempt; their sum reaching
    /// _downloadList.Count ends the wait in ValidateAssetData.
    /// </summary>
    private int _downloadCount;
    private int _failedCount;

    public IEnumerator ValidateAssetData(Action<bool> onFinishedCallback)
    {
        // Offline, the download is skipped and a meta file saved on an earlier run is used
        // instead.
        if (IVManagers.Network.IsConnected()) yield return StartCoroutine(DownloadAssetMetaFile());

        ReadAssetMetaFileFormLocal();

        // Empty here means no local meta file exists, because neither this run nor an earlier one
        // saved one.
        if (string.IsNullOrEmpty(_metaFileData))
        {
            onFinishedCallback(false);
            _validatorErrorChannel.RaiseEvent(IVErrorCode.E101);
            _progressMessage.GetComponent<IVLocalizedText>()
                .UpdateLocalizeKey("Network.AssetData.Validating.Failed");
            yield break;
        }

        var res = JsonConvert.DeserializeObject<VELSALIO.AssetData.Storage>(_metaFileData);

        // The task is polled each frame by WaitUntil, since a coroutine cannot await it.
        var validateFiles = ValidateFiles(res.folder);

        yield return new WaitUntil(() => validateFiles.IsCompleted);

        // A fault from any folder in the tree, rethrown by ValidateFiles, ends up here.
        if (!validateFiles.IsCompletedSuccessfully)
        {
            onFinishedCallback(false);
            _validatorErrorChannel.RaiseEvent(IVErrorCode.E203);
            _progressMessage.GetComponent<IVLocalizedText>()
                .UpdateLocalizeKey("Network.AssetData.Validating.Failed");
            yield break;
        }


        if (_downloadList.Count > 0)
        {
            _progressMessage.text = $"Downloading AssetData {_downloadCount}/{_downloadList.Count}";

            for (var i = 0; i < _downloadList.Count; i++)
            {
                var fileName = _downloadList[i];
                // fileName is declared inside the loop, so each closure captures its own name;
                // yield return null starts one download per frame.
                Task.Run(() => { DownloadAssetData(fileName); });
                yield return null;
            }

            // With three files, two succeeding and one failing all its attempts gives 2 + 1 == 3
            // and the wait ends; retries add nothing until their last attempt.
            yield return new WaitUntil(() => _downloadCount + _failedCount == _downloadList.Count);

            // A single failed file fails the whole validation, even if the others downloaded.
            if (_failedCount > 0)
            {
                onFinishedCallback(false);
                _validatorErrorChannel.RaiseEvent(IVErrorCode.E102);
                _progressMessage.GetComponent<IVLocalizedText>()
                    .UpdateLocalizeKey("Network.AssetData.Validating.Failed");
                yield break;
            }
        }

        onFinishedCallback(true);
    }

    private IEnumerator DownloadAssetMetaFile()
    {
        var path = Path.Combine(Application.persistentDataPath, _metaFileName);
        var url = Path.Combine(IVConfig.IV_ASSET_DATA_DOWNLOAD_URL_ROOT, "AssetData/" + _metaFileName);
        var localFile = new FileInfo(path);

        using var webRequest = UnityWebRequest.Get(url);
        // Request and wait for the desired page.
        yield return webRequest.SendWebRequest();
        // On failure the existing local meta file is left as is, so the earlier copy is read next.
        if (webRequest.result == UnityWebRequest.Result.Success)
        {
            var dir = new DirectoryInfo(localFile.DirectoryName);
            if (!dir.Exists) dir.Create();

            // CreateText replaces any previous contents of the file.
            using var writer = localFile.CreateText();
            writer.Write(webRequest.downloadHandler.text);
            writer.Close();
        }
    }

    /// <summary>
    /// Leaves _metaFileData unchanged when no local file exists.
    /// </summary>
    private void ReadAssetMetaFileFormLocal()
    {
        var path = Path.Combine(Application.persistentDataPath, _metaFileName);
        var localFile = new FileInfo(path);

        if (localFile.Exists)
        {
            Debug.Log("Use local asset meta file");
            _metaFileData = File.ReadAllText(localFile.FullName);
        }
    }

    /// <summary>
    /// Recursive: each call handles one folder's own files, then validates its subfolders
    /// concurrently, adding every outdated location to the shared _downloadList.
    /// </summary>
    private async Task ValidateFiles(VELSALIO.AssetData.Folder folder)
    {
        try
        {
            var path = Path.Combine(Application.persistentDataPath, folder.location.Replace("\\", "/"));
            var directoryInfo = new DirectoryInfo(path);
            if (directoryInfo.Exists && IsWithinDataPath(path))
            {
                var localFiles = directoryInfo.GetFiles();
                // Runs over the files directly in this directory only; Contain decides which are
                // listed, and unlisted ones are deleted, while subdirectories are handled by the
                // recursion.
                for (var i = localFiles.Length - 1; i >= 0; i--)
                    if (!folder.Contain(localFiles[i]))
                    {
                        localFiles[i].Delete();
                        Debug.Log($"Unused file '{localFiles[i].FullName}' Deleted.");
                    }
            }

            foreach (var file in folder.files)
            {
                // A file is queued when it is missing or its local MD5 differs from this hash.
                var remoteHash = file.hash;
                var localFilePath = Path.Combine(Application.persistentDataPath,
                    file.location.Replace("\\", "/"));
                if (!IsWithinDataPath(localFilePath))
                {
                    Debug.Log($"Skipped asset file outside data path: '{file.location}'");
                    continue;
                }

                var localFile = new FileInfo(localFilePath);

                if (localFile.Exists)
                {
                    var localHash = VELSALIO.AssetData.Helper.CalculateMD5Hash(localFile.FullName);

                    if (localHash != remoteHash)
                        _downloadList.Add(file.location);
                }
                else
                {
                    _downloadList.Add(file.location);
                }
            }

            var tasks = new List<Task>();
            foreach (var subFolder in folder.folders) tasks.Add(ValidateFiles(subFolder));

            // If any subfolder task faults, this task faults too.
            await Task.WhenAll(tasks);
        }
        catch (Exception e)
        {
            Debug.Log($"Fail to validate local files [Online]: {e.Message}");
            // Rethrowing passes the fault up to the parent call and finally to ValidateAssetData.
            throw e;
        }
    }

    /// <summary>
    /// attempt starts at 0 and a retry happens while it is below 2, so a file gets at most three
    /// tries: 0, 1 and 2.
    /// </summary>
    private void DownloadAssetData(string fileName, int attempt = 0)
    {
        var localFilePath = Path.Combine(Application.persistentDataPath, fileName.Replace("\\", "/"));
        if (!IsWithinDataPath(localFilePath))
        {
            Debug.Log($"Skipped asset file outside data path: '{fileName}'");
            return;
        }

        IVUtil.CleanURL(localFilePath);

        // Backslashes become forward slashes so the relative location also works as a URL path.
        var url = Path.Combine(IVConfig.IV_ASSET_DATA_DOWNLOAD_URL_ROOT, fileName.Replace("\\", "/"));
        Debug.Log($"Download Asset Data file [Online]: {url}");
        var request = new HTTPRequest(new Uri(url), true, true,
            (request, response) =>
            {
                switch (request.State)
                {
                    case HTTPRequestStates.Finished:
                        // A finished request with an unsuccessful status is retried the same way
                        // as a transport failure.
                        if (request.Response.IsSuccess)
                        {
                            var data = response.Data;
                            // A zero-length body writes no file but still counts as a success.
                            if (data.Length > 0)
                            {
                                var localFile = new FileInfo(localFilePath);

                                var dir = new DirectoryInfo(localFile.DirectoryName);
                                if (!dir.Exists) dir.Create();

                                // Create overwrites any existing file at this path.
                                using (var fs = localFile.Create())
                                {
                                    fs.Write(data);
                                    fs.Close();
                                }
                            }

                            _downloadCount++;
                            _progressMessage.text = $"Downloading AssetData {_downloadCount}/{_downloadList.Count}";
                        }
                        else
                        {
                            Debug.Log(
                                $"Fail to Download {fileName} with status code : {response?.StatusCode}");
                            if (attempt < 2) Task.Run(() => { DownloadAssetData(fileName, attempt + 1); });
                            else Interlocked.Increment(ref _failedCount);
                        }

                        break;
                    // Any state other than Finished, such as an error or timeout, takes the retry
                    // path.
                    default:

                        Debug.Log($"Fail to Download {fileName} with status code : {request.State}");
                        if (attempt < 2) Task.Run(() => { DownloadAssetData(fileName, attempt + 1); });
                        else Interlocked.Increment(ref _failedCount);

                        break;
                }
            });
        request.Send();
    }

    /// <summary>
    /// Resolves both paths to absolute form without trailing separators, then accepts the path if
    /// it equals the root or starts with the root followed by a separator; with root /data/app,
    /// /data/app/x.bin passes, /data/app2/x.bin fails, and a location using ../ to climb out fails
    /// once resolved.
    /// </summary>
    private static bool IsWithinDataPath(string path)
    {
        var root = Path.GetFullPath(Application.persistentDataPath)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        var full = Path.GetFullPath(path)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        return full == root || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
    }
}
