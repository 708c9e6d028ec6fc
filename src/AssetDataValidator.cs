/*
 * Keeps a local copy of asset files under the app's persistent data folder in step with a remote
 * JSON manifest. A coroutine wraps an async task. When the network reports a connection, the task
 * downloads the manifest to a temporary name, moves it over the local copy and parses it into a
 * Storage tree of folders and files. It then counts missing files and walks the folders
 * recursively, fetching files that are missing or whose MD5 differs and deleting files the
 * manifest does not list. Awake must run first because it sets the root paths, and results reach
 * the caller only through the Boolean callback and the error event channel.
 */
#define IV_DEBUG_ON

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using IV_Debug = UnityEngine.Debug;
using System.Net.Http;
using VELSALIO.AssetData;
using Newtonsoft.Json;
using System.Net;
using System.ComponentModel;
using File = System.IO.File;

public class AssetDataValidator : MonoBehaviour
{
    /// <summary>
    /// Raised with a distinct code at each failing stage: manifest download, manifest replace,
    /// parse, per-file download and stray-file cleanup.
    /// </summary>
    [SerializeField]
    IVErrorEventChannelSO _validatorErrorChannel;
	/// <summary>
	/// Written from the download progress callback with the running count of completed downloads,
	/// so a UI can read it while validation runs.
	/// </summary>
	[HideInInspector]
	public string s_progressMessage;

    /// <summary>
    /// Inner class for FileInfo comparison
    /// </summary>
    public class FileInfoComparer : IEqualityComparer<FileInfo>
    {
        /// <summary>
        /// Two FileInfo objects are equal when their full path strings match exactly. Without this,
        /// Contains would compare FileInfo objects by reference and never match a directory listing
        /// entry.
        /// </summary>
        public bool Equals(FileInfo x, FileInfo y)
        {
            return x.FullName == y.FullName;
        }

        public int GetHashCode(FileInfo obj)
        {
            // Hashes the same full path that Equals compares, so equal objects always produce
            // equal hashes.
            return obj.FullName.GetHashCode();
        }
    }

    /// <summary>
    /// AssetData Parameters
    /// </summary>
    const string AssetDataMetaFilename = "assets_meta_v1.4.json";
    /// <summary>
    /// Ends with a directory separator, so ResolveLocalPath can append a relative path by plain
    /// concatenation.
    /// </summary>
    string s_localRootPath;
    string s_assetDataMetaFilePath;
    /// <summary>
    /// Counts successful downloads only and is guarded by s_lockSafetyObject.
    /// </summary>
    private int s_totalDownloadCompletedCounter = 0;
    /// <summary>
    /// Holds the number of manifest files missing on disk, computed before the folder walk.
    /// </summary>
    private int s_totalDownloadCount = 0;
    /// <summary>
    /// Its token is shared by every download task and by CheckFolderForLostFiles. It is created
    /// once per component, so a cancellation applies to every later use of this token.
    /// </summary>
    private CancellationTokenSource s_cancellationTokenSource = new CancellationTokenSource();
    private UnityEngine.Object s_lockSafetyObject = new UnityEngine.Object();

    private void Awake()
    {
        // For example, a data path of /data/app becomes /data/app/, and a relative path a/b.png
        // then resolves to /data/app/a/b.png.
        s_localRootPath = Application.persistentDataPath + Path.DirectorySeparatorChar.ToString();
		// Points at the same file that ValidateAssetDataAsync builds from s_localRootPath and
		// AssetDataMetaFilename.
		s_assetDataMetaFilePath = Path.Combine(Application.persistentDataPath, AssetDataMetaFilename);
	}

    /// <summary>
    /// This function synchronizes data with the help of MD5 hashes and the HTTP URL faceted at the request link point.
    /// </summary>
	/// <remarks>
    /// <example>
    /// <code>
    /// void Start() 
    /// {
    ///		StartCoroutine(m_AssetDataValidator.ValidateAssetData((success) => OnValidationVELSALIOAssetDataComplete(success, OnFinished)));
    /// }
    /// </code>
    /// </example>
	/// </remarks>
    /// <param name="onFinishedCallback">call_back_function(IsSuccess) Invoke if Validation success[online] or skipped update if offline[local cached]</param>
    public IEnumerator ValidateAssetData(Action<bool> onFinishedCallback)
    {
        // Calling the async method starts it immediately. The loop then yields one frame at a
        // time, so the coroutine finishes when the task does. An exception inside the task stays
        // in the task and is not rethrown here.
        var worker = ValidateAssetDataAsync(onFinishedCallback);
        while (!worker.IsCompleted)
        {
            yield return null;
        }
    }

    public void CancelDownload() 
    {
        // Cancels the shared token. This stops queuing of new file downloads and aborts in-flight
        // HTTP transfers that observe it.
        s_cancellationTokenSource?.Cancel();
    }
    
    /// <summary>
    /// <para>
    /// Load AssetDataStroage from <c>.json file.</c> serialized on the file path.
    /// </para>
    ///<code>
    /// void LoadData()
    /// {
    ///     AssetDataStorage parsedData = LoadFromFile(TargetPath);
    /// }
    ///</code>
    /// </summary>
    private Storage LoadFromFile(string fileAbsolutionPath)
    {
        // ReadFromFIle throws when the file is missing or unreadable. That exception leaves this
        // method before the try, and the caller turns it into a parse error.
        string jsonContent = ReadFromFIle(fileAbsolutionPath);
        try
        {
            // Any JSON failure is logged and rethrown as a generic exception, which
            // ValidateAssetDataAsync maps to E301.
            return JsonConvert.DeserializeObject<Storage>(jsonContent);
        }
        catch (Exception ex) // json parsed error 
        {
            Debug.LogError($"JsonUtility.FromJsonOverwrite failed: {ex.Message}");
            throw new Exception("JsonUtility.FromJsonOverwrite failed.");
        }
    }
    /// <summary>
    /// Returns the whole file text only when the file exists. A missing file and a read error,
    /// which is logged first, both end at the final throw.
    /// </summary>
    private string ReadFromFIle(string fileAbsolutionPath)
    {
        try
        {
            if (File.Exists(fileAbsolutionPath))
            {
                using (StreamReader reader = new StreamReader(fileAbsolutionPath))
                {
                    return reader.ReadToEnd();
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"ReadFromFIle failed. {ex.Message}");
        }
        throw new Exception("ReadFromFIle failed.");
    }

    /// <summary>
    /// Attached to the WebClient in DownloadAndSaveAsync and does nothing.
    /// </summary>
    private void DownloadFileCompletedCallback(object sender, AsyncCompletedEventArgs e)
    {
    }

    private void DownloadProgressChangedCallback(object sender, System.Net.DownloadProgressChangedEventArgs e)
    {
    }

    /// <summary>
    /// Start async task for data validation
    /// </summary>
    private async Task ValidateAssetDataAsync(Action<bool> onFinishedCallback)
    {
        // When offline, the else branch reports success so the cached assets are used without any
        // check.
        if (IVManagers.Network.IsConnected())
        {
            // Stays 0 when the manifest download fails, which sends the next step down the
            // keep-the-old-manifest branch.
            long size = 0;
            FileInfo temporaryDownloadLocalFilePath = null;
            FileInfo absoluteLocalFilePath = null;
            try
            {
                string filename = AssetDataMetaFilename;
                absoluteLocalFilePath = new FileInfo(Path.Combine(s_localRootPath, filename));
                string absolutionRemoteFilepath = IVConfig.IV_ASSET_DATA_DOWNLOAD_URL_ROOT + filename;
                // Downloads into a sibling file first, for example assets_meta_v1.4_download.json,
                // so a failed transfer never damages the existing manifest.
                temporaryDownloadLocalFilePath = ModifyFilename(absoluteLocalFilePath);
                size = await DownloadAndGetSizeAsync(temporaryDownloadLocalFilePath, absolutionRemoteFilepath);
            }
            catch (Exception ex)
            {
                // This catch does not return, so execution continues to the replace step with size
                // still 0.
                onFinishedCallback(false);
                _validatorErrorChannel.RaiseEvent(IVErrorCode.E101);
                Debug.LogError($"Asset meta file donwload error [Online]: {ex.Message}");
            }

            try
            {
                // A nonzero size means a fresh manifest arrived. The old file is deleted before
                // the move because File.Move throws when the destination exists.
                if (size != 0)
                {
                    if (temporaryDownloadLocalFilePath.Exists)
                    {
                        if (absoluteLocalFilePath.Exists)
                        {
                            File.Delete(absoluteLocalFilePath.FullName);
                            File.Move(temporaryDownloadLocalFilePath.FullName, absoluteLocalFilePath.FullName);
                        }
                        else
                        {
                            File.Move(temporaryDownloadLocalFilePath.FullName, absoluteLocalFilePath.FullName);
                        }
                    }
                    else
                    {
                        _validatorErrorChannel.RaiseEvent(IVErrorCode.E201);
                        throw new FileNotFoundException($"Downloaded file not found at {temporaryDownloadLocalFilePath}");
                    }
                }
                else
                {
                    // No new manifest: any leftover temporary file is removed and the cached
                    // manifest stays in place.
                    if (temporaryDownloadLocalFilePath.Exists)
                        File.Delete(temporaryDownloadLocalFilePath.FullName);
                }

                // Whether the manifest is fresh or cached, validation cannot continue without it.
                if (!File.Exists(s_assetDataMetaFilePath))
                {
                    Debug.LogError("Downloaded file not found at " + s_assetDataMetaFilePath);
                    throw new Exception($"Unable to download AssetDataMetaFilename.");
                }
            }catch (Exception ex)
            {
                // After reporting false, the throw ends the task as faulted. The coroutine does
                // not surface that exception.
                onFinishedCallback(false);
                _validatorErrorChannel.RaiseEvent(IVErrorCode.E201);
                throw new FileNotFoundException($"Asset meta file replace error [Online]: {ex.Message}");
            }

            Storage storage;
            try
            {
                storage = LoadFromFile(s_assetDataMetaFilePath);
            }
            catch (Exception ex)
            {
                onFinishedCallback(false);
                _validatorErrorChannel.RaiseEvent(IVErrorCode.E301);
                throw new FileNotFoundException($"Asset meta file parse error [Online]: {ex.Message}");
            }

			try
            {
                // Counts missing files before any download, so the number reflects the starting
                // state.
                s_totalDownloadCount = await CalculateTotalDownloadCount(storage.folder);
				await ValidateFolderAsync(storage.folder);
				Debug.Log("Asset Validate Complete!!");
                onFinishedCallback(true);
			}
            catch
            {
                onFinishedCallback(false);
			}
        }
        else
        {
            onFinishedCallback(true);
        }
    }

    /// <summary>
    /// Recusion function that traverses down to the subfolders of a file meta data by following the folder list contained in the file meta data.
    /// </summary>
    /// <param name="folder">file meta data</param>
    private async Task ValidateFolderAsync(Folder folder)
    {
        // Normalises backslashes to forward slashes before resolving. ResolveLocalPath throws if
        // the result leaves the local root.
        string path = ResolveLocalPath(folder.location.Replace("\\", "/"));
        if (Directory.Exists(path))
        {
            long folderSize = Helper.GetDirectorySize(new DirectoryInfo(path));
            
            // The total size works as a quick check. When it equals the manifest size, neither
            // this folder's files nor its subfolders are examined.
            if (folderSize != folder.size)
            {
                // Downloads come first, then files the manifest does not list are deleted, and
                // only then are subfolders processed.
                await DownloadMultipleFilesAsync(folder.files);
                await CheckFolderForLostFiles(folder); 
                foreach (var subFolder in folder.folders)
                {
                    await ValidateFolderAsync(subFolder);
                }
            }
            else
            {
                return;
            }

        }
        else
        {
            // A missing folder is created and filled. It has no stray files, so the lost-file
            // check is skipped.
            Directory.CreateDirectory(path);
            await DownloadMultipleFilesAsync(folder.files);
            foreach (var subFolder in folder.folders)
            {
                await ValidateFolderAsync(subFolder);
            }
        }
    }

    /// <summary>
    /// <para>
    /// Try to download the File by the file meta data hash if needed.
    /// </para>
    /// <para>
    /// The file downloaded and saved sequentially only when it is not matched.
    /// </para>
    /// </summary>
    private async Task DownloadFileAsync(VELSALIO.AssetData.File _file)
    {

        // Paths are normalised the same way as in DownloadMultipleFilesAsync, and the file is
        // fetched from the same remote base.
        string localRelativeFilePath = _file.location.Replace("\\", "/");
        string accMd5 = _file.hash;
        FileInfo absoluteLocalFilePath = new FileInfo(ResolveLocalPath(localRelativeFilePath)); // absoulte file path as local parse
        string absoluteRemoteFilePath =
            "https://assets.cdn.example/live/"
            + localRelativeFilePath; // absoluteFilePath as web api

        if (absoluteLocalFilePath.Exists)
        {
            // On a mismatch, the file is downloaded and the method calls itself again. The hash is
            // therefore rechecked and the download repeated until the local MD5 equals the
            // manifest hash.
            if (Helper.CalculateMD5Hash(absoluteLocalFilePath.FullName) != accMd5)
            {
                await DownloadAndSaveAsync(absoluteLocalFilePath, absoluteRemoteFilePath);
                await DownloadFileAsync(_file);
            }
            else
            {
                Debug.Log("Already exists:" + _file.location + " hash: " + accMd5);
            }
        }
        else
        {
            // A missing file is downloaded, then the recursive call verifies its hash.
            await DownloadAndSaveAsync(absoluteLocalFilePath, absoluteRemoteFilePath);

            await DownloadFileAsync(_file);
        }
    }


    private async Task DownloadMultipleFilesAsync(List<VELSALIO.AssetData.File> files)
    {
        // Allows at most two downloads in this batch to run at once. The rest wait inside
        // CreateDownloadTask.
        SemaphoreSlim semaphore = new SemaphoreSlim(2); // allow concurrent 2 requests to active
        List<Task> tasks = new List<Task>();
        List<IProgress<int>> progressList = new List<IProgress<int>>(); // progress provdier when task is completed

        foreach (var file in files)
        {
            // Cancellation stops queuing further files. Tasks already created continue until they
            // observe the token.
            if (s_cancellationTokenSource.IsCancellationRequested) break;
            string localRelativeFilePath = file.location.Replace("\\", "/");
            string accMd5 = file.hash;
            FileInfo absoluteLocalFilePath = new FileInfo(ResolveLocalPath(localRelativeFilePath)); // absoulte file path
            string absoluteRemoteFilePath = "https://assets.cdn.example/live/" + localRelativeFilePath; // uri as web api 
            // Progress<int> runs this handler on the synchronization context captured at creation.
            // A report of 1 means success and increments the counter, while 0 means failure and
            // changes nothing.
            IProgress<int> progress = new Progress<int>(downloadResult =>
            {
                if(downloadResult == 1)
                {
                    lock (s_lockSafetyObject)
                    {
                        s_totalDownloadCompletedCounter++;
                        s_progressMessage = "Downloading AssetData " + s_totalDownloadCompletedCounter;
                    }
                }
            });

            // Uses the same rule as DownloadFileAsync: a file is queued when it is missing or its
            // MD5 differs from the manifest hash.
            if (absoluteLocalFilePath.Exists)
            {
                if (Helper.CalculateMD5Hash(absoluteLocalFilePath.FullName) != accMd5)
                {
                    progressList.Add(progress);
                    tasks.Add(CreateDownloadTask(semaphore, absoluteLocalFilePath, absoluteRemoteFilePath, s_cancellationTokenSource.Token, progress));
                }
            }
            else
            {
                progressList.Add(progress);
                tasks.Add(CreateDownloadTask(semaphore, absoluteLocalFilePath, absoluteRemoteFilePath, s_cancellationTokenSource.Token, progress));
            }
        }

        try
        {
            // Waits for every task. A task cancelled while waiting on the semaphore surfaces as
            // OperationCanceledException. A failure or cancellation during a transfer is rethrown
            // by CreateDownloadTask as a plain Exception and lands in the second catch.
            await Task.WhenAll(tasks); // Wait for all tasks to complete
        }
        catch (OperationCanceledException)
        {
            Debug.Log("DownloadMultipleFilesAsync was canceled.");
            _validatorErrorChannel.RaiseEvent(IVErrorCode.E102);
            throw new Exception("Unable to finished validation. [OperationCanceledException]");
        }
        catch (Exception ex)
        {
            Debug.LogError($"Validation failed: {ex.Message}");
            _validatorErrorChannel.RaiseEvent(IVErrorCode.E102);
            throw new Exception("Unable to download files [Task.WhenAll]");
        }
    }

    /// <summary>
    /// Errors are logged and swallowed, so callers continue even if nothing was written.
    /// DownloadFileAsync's hash recheck then decides what happens next.
    /// </summary>
    private async Task DownloadAndSaveAsync(FileInfo absoluteLocalFilePath, string absolutionRemoteFilePath)
    {
        try
        {
            using (WebClient webClient = new WebClient())
            {

                webClient.DownloadProgressChanged += DownloadProgressChangedCallback;
                webClient.DownloadFileCompleted += DownloadFileCompletedCallback;

                webClient.Credentials = CredentialCache.DefaultNetworkCredentials;
                webClient.Proxy = WebRequest.DefaultWebProxy;

                await webClient.DownloadFileTaskAsync(new Uri(absolutionRemoteFilePath), absoluteLocalFilePath.FullName);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"Exception while downloading file: {ex.Message}");
        }
    }
    /// <summary>
    /// Returns the downloaded file's length, or 0 on any failure. ValidateAssetDataAsync treats 0
    /// as meaning no new manifest.
    /// </summary>
    private async Task<long> DownloadAndGetSizeAsync(FileInfo absoluteLocalFilePath, string absolutionRemoteFilePath)
    {
        long size = 0;

        try
        {
            using (WebClient webClient = new WebClient())
            {
                // Records the size only when the download completed without error or cancellation
                // and the file exists on disk.
                webClient.DownloadFileCompleted += (sender, e) => {

                    if (e.Error == null && !e.Cancelled && absoluteLocalFilePath.Exists)
                    {
                        size = absoluteLocalFilePath.Length;
                    }
                    else
                    {
                        Debug.LogError("Download Failed: " + (e.Error != null ? e.Error.ToString() : "Unknown issue."));
                    }
                };
                await webClient.DownloadFileTaskAsync(new Uri(absolutionRemoteFilePath), absoluteLocalFilePath.FullName);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"Exception while getting file size: {ex.Message} [ alp: {absoluteLocalFilePath?.ToString()}  ]|| [arp: {absolutionRemoteFilePath}]");
        }

        return size;
    }

    /// <summary>
    /// Counts only manifest files absent from disk; an existing file with a wrong hash is not
    /// counted. For example, a folder with one of three files missing and a subfolder with two
    /// missing gives 1 + 2 = 3.
    /// </summary>
    private async Task<int> CalculateTotalDownloadCount(Folder folder)
    {
        string path = ResolveLocalPath(folder.location.Replace("\\", "/"));
        int count = 0;

        if (Directory.Exists(path))
        {
            foreach (var f in folder.files)
            {
                string fPath = f.location.Replace("\\", "/");
                if (!File.Exists(ResolveLocalPath(fPath))) count++;
            }
            foreach (var subFolder in folder.folders)
            {
                count += await CalculateTotalDownloadCount(subFolder);
            }
        }
        else
        {
            foreach (var f in folder.files)
            {
                string fPath = f.location.Replace("\\", "/");
                if (!new FileInfo(ResolveLocalPath(fPath)).Exists) count++;
            }
            foreach (var subFolder in folder.folders)
            {
                count += await CalculateTotalDownloadCount(subFolder);
            }
        }

        return count;
    }

    /// <summary>
    /// Deletes every file directly inside the folder that the manifest does not list for that
    /// folder.
    /// </summary>
    private async Task CheckFolderForLostFiles(Folder folder)
    {
        string path = ResolveLocalPath(folder.location.Replace("\\", "/"));
        var workingDirectoryInfo = new DirectoryInfo(path);
        List<FileInfo> remoteFiles = new List<FileInfo>();
        // The list is filled from several tasks and List<T> is not thread-safe, so each add
        // happens under this local lock.
        UnityEngine.Object lockSafety = new UnityEngine.Object();
        // Allows at most five of the path-resolving tasks to run at once.
        SemaphoreSlim semaphore = new SemaphoreSlim(5); // allow concurrent 5 requests to active
        List<Task> tasks = new List<Task>();

        // Collect local files in parallel
        foreach (var file in folder.files)
        {
            // The token passed to Task.Run only prevents a task from starting if cancellation is
            // already requested. In that case the WhenAll below throws and cleanup is skipped.
            tasks.Add(Task.Run(() =>
            {
                semaphore.Wait();
                try
                {
                    lock (lockSafety)
                    {
                        remoteFiles.Add(new FileInfo(ResolveLocalPath(file.location.Replace("\\", "/"))));
                    }
                }
                catch (Exception ex)
                {
                    _validatorErrorChannel.RaiseEvent(IVErrorCode.E202);
                    Debug.LogError("Unknown Error: " + ex.Message);
                }
                finally
                {
                    semaphore.Release();
                }
            }, s_cancellationTokenSource.Token));
        }

        await Task.WhenAll(tasks.ToArray());

        // GetFiles lists only top-level files, so each subfolder is cleaned by its own recursive
        // call.
        foreach (var localFile in workingDirectoryInfo.GetFiles())
        {
            try
            {
                // An empty file list in the manifest means every local file in this folder is
                // deleted.
                if (remoteFiles.Count == 0)
                {
                    if (localFile.Exists) File.Delete(localFile.FullName);
                }
                else if (!remoteFiles.Contains(localFile, new FileInfoComparer()))
                {
                    File.Delete(localFile.FullName);
                }
            }catch (Exception ex)
            {
				_validatorErrorChannel.RaiseEvent(IVErrorCode.E202);
				Debug.LogError("Unknown Error: " + ex.Message);
			}
        }
    }

    /// <summary>
    /// Each task waits for a semaphore slot, streams the HTTP body into the file and reports 1 on
    /// success or 0 on failure. WaitAsync sits outside the try, so the finally releases only a slot
    /// that was actually acquired.
    /// </summary>
    private Task CreateDownloadTask(SemaphoreSlim semaphore, FileInfo absoluteLocalFilePath, string absolutionRemoteFilePath, CancellationToken cancellationToken, IProgress<int> progress)
    {
        return Task.Run(async () =>
        {
            await semaphore.WaitAsync(cancellationToken);
            Debug.Log("Downloading File: " + absolutionRemoteFilePath);
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    using (HttpResponseMessage response = await client.GetAsync(absolutionRemoteFilePath, cancellationToken))
                    {
                        // A non-success status throws here. The general catch then raises E102 and
                        // rethrows.
                        response.EnsureSuccessStatusCode();

                        using (var contentStream = await response.Content.ReadAsStreamAsync())
                        using (var fileStream = new FileStream(absoluteLocalFilePath.FullName, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
                        {
                            await contentStream.CopyToAsync(fileStream, 4096, cancellationToken);
                        }
                    }
                }
                progress.Report(1);
            }
            catch (OperationCanceledException)
            {
                Debug.LogError("Download task was canceled.");
                progress.Report(0);
                throw new Exception("Download task was canceled for File: " + absolutionRemoteFilePath);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Failed to download file: {ex.Message}");
                progress.Report(0);
                _validatorErrorChannel.RaiseEvent(IVErrorCode.E102);
                throw new Exception("Failed to download File: " + absolutionRemoteFilePath);
            }
            finally
            {
                semaphore.Release();
            }
        });
    }

    /// <summary>
    /// Rejects relative paths that escape the root, using an ordinal prefix check on the full
    /// paths. For example, with root /data/app/, the path ../x resolves to /data/x, which does not
    /// start with the root, so an InvalidDataException is thrown.
    /// </summary>
    private string ResolveLocalPath(string relativePath)
    {
        string root = Path.GetFullPath(s_localRootPath);
        string full = Path.GetFullPath(s_localRootPath + relativePath);
        if (!full.StartsWith(root, StringComparison.Ordinal))
        {
            throw new InvalidDataException("Asset path is outside the local root: " + relativePath);
        }
        return full;
    }

    /// <summary>
    /// Inserts the suffix before the extension in the same directory. For example, /d/meta.json
    /// becomes /d/meta_download.json.
    /// </summary>
    private FileInfo ModifyFilename(FileInfo file, string suffix = "_download")
    {
        return new FileInfo(Path.Combine(Path.GetDirectoryName(file.FullName), Path.GetFileNameWithoutExtension(file.FullName) + suffix + Path.GetExtension(file.FullName)));
    }
}
