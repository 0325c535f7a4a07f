/*
 * Hands out one shared image object per address and fills its bitmap on the first BeginLoading
 * call: an absolute address is given to the bitmap to fetch itself, a relative one is read from
 * the app's isolated storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;

namespace TELDERIA.Data.ViewModel
{
	/// <summary>
	/// Картинка по адресу: одна на адрес, загружается по первому требованию. Относительный адрес -
	/// файл в хранилище приложения, абсолютный - из сети.
	/// </summary>
	public class ImageViewModel
	{
		private static readonly Dictionary<Uri, ImageViewModel> _cache = new Dictionary<Uri, ImageViewModel>();

		private bool _loading;

		private ImageViewModel(Uri uri)
		{
			OriginalUri = uri;
			Bitmap = new BitmapImage();
		}

		public Uri OriginalUri { get; private set; }

		public BitmapImage Bitmap { get; private set; }

		public static ImageViewModel ImageByUriCache(Uri uri)
		{
			lock (_cache)
			{
				ImageViewModel image;
				// The lock makes concurrent callers for one address get the same object. Entries
				// are never removed, so the cache grows with each new address.
				if (!_cache.TryGetValue(uri, out image))
					_cache[uri] = image = new ImageViewModel(uri);
				return image;
			}
		}

		public void BeginLoading()
		{
			// The flag is set before the file check, so a file that is missing now is not looked
			// for again on later calls.
			if (_loading)
				return;
			_loading = true;
			if (OriginalUri.IsAbsoluteUri)
			{
				Bitmap.UriSource = OriginalUri;
				return;
			}
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (!store.FileExists(OriginalUri.OriginalString))
					return;
				using (Stream stream = store.OpenFile(OriginalUri.OriginalString, FileMode.Open, FileAccess.Read))
					Bitmap.SetSource(stream);
			}
		}
	}
}
