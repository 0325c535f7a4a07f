// Job that trims the image cache (missing from the tree; scheduled by AppData.AfterLoading).
using System;
using System.IO.IsolatedStorage;

namespace TELDERIA
{
	/// <summary>
	/// Removes cached images (ImageCache files) that have not been refreshed for a month. A removed
	/// image is downloaded again the next time it is shown.
	/// </summary>
	internal static class MediaCacheCleaner
	{
		internal const string JobName = "MediaCacheCleaner";
		static readonly TimeSpan MaxAge = TimeSpan.FromDays(30);

		internal static void Run()
		{
			using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (!storage.DirectoryExists(ImageCache.PATH))
					return;

				// Only the "<hash>.jpg" files of ImageCache; other files in the folder (its table,
				// file-transfer previews) are kept.
				foreach (var name in storage.GetFileNames(ImageCache.PATH + "/*.jpg"))
				{
					var path = ImageCache.PATH + "/" + name;
					try
					{
						if (DateTimeOffset.Now - storage.GetLastWriteTime(path) > MaxAge)
							storage.DeleteFile(path);
					}
					catch (Exception)
					{
						// A file in use stays until the next run.
					}
				}
			}
		}
	}
}
