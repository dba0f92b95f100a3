/*
 * Builds a Firebase Storage reference for the named file under the bucket's Config folder and
 * starts downloading it into an OnlineConfig folder under the save path. The method returns as
 * soon as the download task is started, without waiting for it.
 */
using UnityEngine;
using RalraLia; 
using System.IO;
using Firebase.Storage;
using Firebase.Unity.Editor;

public class CloudConfig : Singleton<CloudConfig>
{
	public CloudConfig ()
	{
	}

	public void LoadCloudConfig(string filename)
	{
    #region ANDROID_MOD_LOAD_FROM_CLOUD


				FirebaseStorage storage = FirebaseStorage.DefaultInstance;

				// Create a storage reference from your storage service
				StorageReference storage_ref = storage.GetReferenceFromUrl(string.Format("gs://config-bucket.example/Config/{0}", filename));

				// Download to the local filesystem
				string path = Utility.GetSavePath();
				string fileDownloadPath = path + "/OnlineConfig";
				string fileLocalPath = fileDownloadPath + "/" + filename; 

				// The download target sits inside this folder, so the folder must exist before
				// GetFileAsync is called.
				if (!Directory.Exists(fileDownloadPath))
				{
					Directory.CreateDirectory(fileDownloadPath);
				}

				var task = storage_ref.GetFileAsync(fileLocalPath,
					new StorageProgress<DownloadState>(
						(DownloadState state) => {
						}), System.Threading.CancellationToken.None);
				task.ContinueWith(resultTask => {
				});
				 
	#endregion
	}
 
}
