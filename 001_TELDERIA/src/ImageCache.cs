/*
 * Loads images for URIs by returning a BitmapImage at once and filling it later through a request
 * queued at low priority. Each request first shows any copy cached in isolated storage. It then
 * sends an HTTP GET with If-Modified-Since, taken from a table of Last-Modified values keyed by
 * the URI hash. A fresh image response is written to the cache file and set on the same bitmap on
 * the UI dispatcher, while a non-image response leaves an empty file. The table is read once in
 * the static constructor and saved through the Scheduler after changes, with a lock around each
 * access.
 */
using System;
using System.Windows.Media.Imaging;
using System.Net;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using TELDERIA.Data;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using Microsoft.Phone.Info;

namespace TELDERIA
{
	public class ImageCache
	{
		public const string PATH = "ImagesCache";
		const string TABLE = "table.xml";
		/// <summary>
		/// Maps a URI hash code to the Last-Modified header of its last OK response; the queue
		/// thread and the response callbacks both use it, so each access locks it.
		/// </summary>
		static readonly Dictionary<int, string> lastModificationTable;
		/// <summary>
		/// Post-incremented on each Load, so the first request gets ID 0 and the next gets 1.
		/// </summary>
		static int __unique_identifier__ = 0;

		/// <summary>
		/// Runs once, before first use: it makes sure the cache directory exists and reads the
		/// saved table, falling back to an empty table when no file exists or the read yields null.
		/// </summary>
		static ImageCache ()
		{
			using (var __storage__ = IsolatedStorageFile.GetUserStoreForApplication ())
			{
				if (__storage__.DirectoryExists (PATH) == false)
					__storage__.CreateDirectory (PATH);

				var fileName = string.Format ("{0}/{1}", PATH, TABLE);

				if (__storage__.FileExists (fileName))
				{
					using (var reader = __storage__.SerializedReader (fileName, new DataContractSerializer (typeof (Dictionary<int, string>))))
						lastModificationTable = (Dictionary<int, string>)reader.Read ();
				}
			}

			if (lastModificationTable == null)
				lastModificationTable = new Dictionary<int, string> ();
		}

		/// <summary>
		/// The name comes only from the URI hash, with .jpg whatever the content type; a hash of
		/// 255 gives "ImagesCache/FF.jpg" and a hash of -1 gives "ImagesCache/FFFFFFFF.jpg".
		/// </summary>
		static string GetFileName (Uri uri)
		{
			var hash = uri.GetHashCode ();
			var filename = string.Format ("{0}/{1:X}.jpg", PATH, hash);

			return filename;
		}

		/// <summary>
		/// The bitmap is empty when returned; callers can bind it now and it fills once the queued
		/// request runs.
		/// </summary>
		public static BitmapImage Load (Uri uri, Action onloaded, Action onerror, Action oncancel)
		{
			var image = new BitmapImage ();

			SyncController.LowPriority.Enqueue (new AsyncRequest
				{
					BitmapImage = image,
					OnError = onerror,
					OnLoaded = onloaded,
					OnCancel = oncancel,
					Uri = uri,
					ID = __unique_identifier__++
				});

			return image;
		}

		private class AsyncRequest : ISyncAction
		{
			/// <summary>
			/// Holds Run until FillBitmap signals from the UI thread, so the cached file stream
			/// stays open while SetSource reads it.
			/// </summary>
			private AutoResetEvent _sync = new AutoResetEvent (false);

			public Uri Uri;
			public BitmapImage BitmapImage;
			public Action OnLoaded;
			public Action OnError;
			public Action OnCancel;

			public int ID;

			public AsyncRequest ()
			{
			}

			public void Run ()
			{
				try
				{
					string fileName = GetFileName (Uri);
					string lastModified;
					bool cached = false;

					using (var storage = IsolatedStorageFile.GetUserStoreForApplication ())
					{
						if (storage.FileExists (fileName))
						{
							try 
							{
								// A hash missing from the table makes the indexer throw, and the
								// file's creation time in RFC 1123 form ("r") is used instead.
								lock (ImageCache.lastModificationTable)
									lastModified = ImageCache.lastModificationTable[Uri.GetHashCode ()];
							} 
							catch (Exception exception)
							{
								lastModified = storage.GetCreationTime (fileName).ToString ("r");
							}

							try
							{
								using (var stream = storage.OpenFile (fileName, FileMode.Open, FileAccess.Read))
								{
									// A zero-length file is the marker left for a non-image
									// response, so it is reported as an error without decoding.
									if(stream.Length > 0)
									{
										Deployment.Current.Dispatcher.BeginInvoke (new Action<BitmapImage, Stream> (FillBitmap), BitmapImage, stream);
										_sync.WaitOne ();
									}
									else
									{
										if(OnError != null)
											Deployment.Current.Dispatcher.BeginInvoke (OnError);
									}

									// Marks that something was already shown or reported, which
									// later stops network failures from raising OnError again.
									cached = true;
								}
							}
							catch
							{
								lastModified = DateTimeOffset.MinValue.ToString ();
							}
						}
						else
							lastModified = DateTimeOffset.MinValue.ToString ();
					}


					var request = WebRequest.CreateHttp (Uri);

					request.Method = "GET";
					request.Headers[HttpRequestHeader.IfModifiedSince] = lastModified;
					// With redirects off, a 302 arrives as HttpStatusCode.Found and is handled in
					// the callback.
					request.AllowAutoRedirect = false;

					request.BeginGetResponse (GetResponseCallback, new State
						{
							Request = request, 
							BitmapImage = BitmapImage,
							Uri = Uri,
							OnLoaded = OnLoaded,
							OnError = OnError,
							Cached = cached
						});
				}
				catch
				{

				}

				// Paces the queue: 500 ms on devices with more than 256 MB (268,435,456 bytes),
				// otherwise 1000 ms.
				if(Microsoft.Phone.Info.DeviceStatus.DeviceTotalMemory > 1024*1024*256)
					Thread.Sleep (500);
				else
					Thread.Sleep (1000);
			}

			void FillBitmap (BitmapImage image, Stream stream)
			{
				try
				{
					image.SetSource (stream);

					OnLoaded ();
				}
				catch
				{

				}
				finally
				{
					// Set in finally so Run is released even when decoding or OnLoaded throws.
					_sync.Set ();
				}
			}
		}

		private class State
		{
			public Action OnLoaded;
			public Action OnError;
			public HttpWebRequest Request;
			public BitmapImage BitmapImage;
			public Uri Uri;
			public bool Cached;
		}

		private static void GetResponseCallback (IAsyncResult ar)
		{
			var state = (State)ar.AsyncState;

			try
			{
				var response = (HttpWebResponse)state.Request.EndGetResponse (ar);

				switch (response.StatusCode)
				{
					case HttpStatusCode.OK:

						lock (lastModificationTable)
							lastModificationTable[state.Uri.GetHashCode ()] = response.Headers[HttpRequestHeader.LastModified];

						// Replaces any pending save keyed by this table with a new one, so a run
						// of responses schedules a single save.
						Scheduler.Instance.Unschedule (lastModificationTable);
						Scheduler.Instance.Schedule (10000, SaveChangedTable, lastModificationTable);
					
						if (response.ContentType == "image/jpg" || response.ContentType == "image/jpeg" || response.ContentType == "image/png")
						{
							using (var stream = response.GetResponseStream ())
							{
								// Buffered in memory so the same bytes can be written to the file
								// and then decoded; GetBuffer with Length writes only the filled
								// part.
								var memory = new MemoryStream ();

								stream.CopyTo (memory);

								using (var storage = IsolatedStorageFile.GetUserStoreForApplication ())
								{
									using (var file = storage.OpenFile (GetFileName (state.Uri), FileMode.Create, FileAccess.Write))
									{
										file.Write (memory.GetBuffer (), 0, (int)memory.Length);
									}
								}

								// Rewinds after CopyTo, which left the position at the end, so
								// SetSource reads from the start.
								memory.Seek (0, SeekOrigin.Begin);

								Deployment.Current.Dispatcher.BeginInvoke (() =>
									{
										try
										{
											state.BitmapImage.SetSource (memory);

											if (state.OnLoaded != null)
												Deployment.Current.Dispatcher.BeginInvoke (state.OnLoaded);
										}
										catch
										{
											if(!state.Cached)
												if (state.OnError != null)
													Deployment.Current.Dispatcher.BeginInvoke (state.OnError);
										}
								});
							}
						}
						else
						{
							// Leaves an empty file as the marker that Run later reports as an
							// error.
							using (var storage = IsolatedStorageFile.GetUserStoreForApplication ())
							{
								using (var file = storage.OpenFile (GetFileName (state.Uri), FileMode.Create, FileAccess.Write))
								{}
							}

							if(!state.Cached && state.OnError != null)
								Deployment.Current.Dispatcher.BeginInvoke (state.OnError);
						}

						break;
					case HttpStatusCode.Found:

						if (!state.Cached && state.OnError != null)
							Deployment.Current.Dispatcher.BeginInvoke (state.OnError);

						break;

					// With NotModified, the cached copy already on screen stays as it is.
					case HttpStatusCode.SeeOther:
					case HttpStatusCode.NotModified:
						break;
				}
			}
			catch
			{
				if (!state.Cached && state.OnError != null)
					Deployment.Current.Dispatcher.BeginInvoke (state.OnError);
			}
		}

		/// <summary>
		/// Any failure is swallowed; the table stays in memory and is written again at the next
		/// scheduled save.
		/// </summary>
		private static void SaveChangedTable ()
		{
			try
			{
				var relativeUri = string.Format ("{0}/{1}", PATH, TABLE);

				using(var storage = IsolatedStorageFile.GetUserStoreForApplication ())
				{
					using(var writer = new AppDataWriter (storage, relativeUri))
					{
						lock (lastModificationTable)
							writer.Write (lastModificationTable);
					}
				}
			}
			catch{}
		}
	}
}
