/*
 * Reports usage analytics to the Flurry SDK. App launch and resume start a session and log an
 * activation event with version, device, language and theme details. Page navigation is logged as
 * timed events, and the remaining methods each log one named event with a few string parameters.
 * Exceptions from the SDK calls are caught and dropped, so analytics problems do not interrupt the
 * caller. Init also keeps colour-scheme change counters in the app settings and flushes them as
 * daily, 7-day and 30-day events once each period has passed. File sizes and durations are rounded
 * up into coarse buckets before they are logged.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Globalization;
using TELDERIA.Server.Torvono;
using static TELDERIA.Server.Statuses;
using FlurryWP7SDK;
using FlurryWP7SDK.Models;
using TELDERIA.Server.FilesTeldeRia;

namespace TELDERIA.Data
{
	partial class AppStatistics
	{
		public class Flurry
		{
			const string FlurryKey = "YOUR_FLURRY_API_KEY";

			/// <summary>
			/// Name of the timed event that is open for the current page. It is null until the
			/// first navigation. OnNavigate ends this event before it opens the next, so at most
			/// one page event is open at a time.
			/// </summary>
			private static string LastPage;

			/// <summary>
			/// Resume path. It does the same work as launch, but the activation event records
			/// isrestored as True.
			/// </summary>
			public static void OnAppActivated()
			{
				Flurry.Init(true);
			}
			public static void OnAppLaunching()
			{
				Flurry.Init();
			}
			/// <summary>
			/// Starts the Flurry session and logs the activation event, then updates the
			/// scheme-change counters. The two try blocks are independent, so a failed SDK call
			/// still lets the counter bookkeeping run.
			/// </summary>
			private static void Init(bool isRestored = false)
			{
				var settings = AppData.Instance.Settings;
				try
				{
					FlurryWP7SDK.Api.SetVersion(AppData.AppVersion.ToString());
					FlurryWP7SDK.Api.StartSession(FlurryKey);
					FlurryWP7SDK.Api.LogPageView();
					string eventName = "AppActivated";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("client", "Agent"));
					eventParams.Add(new Parameter("ver", AppData.AppVersion.ToString()));
					// The format is "V:manufacturer; M:name; FW:firmware; HW:hardware;". The login
					// statistics packet builds the same string.
					eventParams.Add(new Parameter("device", String.Format("V:{0}; M:{1}; FW:{2}; HW:{3};", DeviceStatus.DeviceManufacturer, DeviceStatus.DeviceName, DeviceStatus.DeviceFirmwareVersion, DeviceStatus.DeviceHardwareVersion)));
					eventParams.Add(new Parameter("lang", CultureInfo.CurrentUICulture.Name));
					eventParams.Add(new Parameter("theme", settings.ColorScheme.ToString()));
					eventParams.Add(new Parameter("isrestored", isRestored.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
				try
				{
					// PreviousScheme is only written at the end of Init, so this detects a scheme
					// change since the last start. Such a change adds one to each of the three
					// windows, however many switches happened in between.
					if (settings.PreviousScheme != settings.ColorScheme)
					{
						settings.SchemeChangesDaily++;
						settings.SchemeChangesWeekly++;
						settings.SchemeChangesMonthly++;
					}
					var stamp = DateTime.Now; // Offline dates will differ but it doesn't matter, this method is called on app start
					// Each window is checked and flushed on its own, against its own timestamp.
					if ((stamp - settings.SchemeChangesDailyTimeStamp).TotalDays >= 1)
					{
						// After a gap of more than 365 days with the monthly counter at zero, all
						// three windows restart at now and nothing is logged. Because the weekly
						// and monthly stamps are reset too, the two checks below do not fire on
						// this start.
						if ((stamp - settings.SchemeChangesDailyTimeStamp).TotalDays > 365 && settings.SchemeChangesMonthly == 0)
						{
							settings.SchemeChangesDailyTimeStamp = stamp;
							settings.SchemeChangesWeeklyTimeStamp = stamp;
							settings.SchemeChangesMonthlyTimeStamp = stamp;
						}
						else
						{
							// The finished day's count is logged and then cleared. For example, 3
							// counted changes log SchemeChanges1 with count "3".
							FlurrySchemeChanges1(settings.SchemeChangesDaily);
							settings.SchemeChangesDailyTimeStamp = stamp;
							settings.SchemeChangesDaily = 0;
						}
					}
					// Same pattern over a 7-day window. It is independent of the daily flush
					// above.
					if ((stamp - settings.SchemeChangesWeeklyTimeStamp).TotalDays >= 7)
					{
						FlurrySchemeChanges7(settings.SchemeChangesWeekly);
						settings.SchemeChangesWeeklyTimeStamp = stamp;
						settings.SchemeChangesWeekly = 0;
					}
					if ((stamp - settings.SchemeChangesMonthlyTimeStamp).TotalDays >= 30)
					{
						FlurrySchemeChanges30(settings.SchemeChangesMonthly);
						settings.SchemeChangesMonthlyTimeStamp = stamp;
						settings.SchemeChangesMonthly = 0;
					}
				}
				catch { }
				// This runs outside both try blocks, so it runs even if they failed. The next
				// start then compares against the scheme in use now.
				settings.PreviousScheme = settings.ColorScheme;
			}

			/// <summary>
			/// Closes the previous page's timed event and opens a new one named after the page now
			/// in the frame, which lets Flurry time each page visit. It reads the frame's current
			/// Content, so it names whichever page is shown at the moment of the call.
			/// </summary>
			public static void OnNavigate()
			{
				try
				{
					if (!String.IsNullOrEmpty(LastPage))
					{
						FlurryWP7SDK.Api.EndTimedEvent(LastPage);
					}
					// Built from the page's ToString. For example, "TELDERIA.UI.MainPage" becomes
					// "NAV-MainPage".
					LastPage = ((PhoneApplicationFrame)Application.Current.RootVisual).Content.ToString().Replace("TELDERIA.UI.", "NAV-");
					FlurryWP7SDK.Api.LogEvent(LastPage, true);
				}
				catch { }
			}

			/// <summary>
			/// The page's ToString text, with no prefix stripped, serves as the error id, and the
			/// exception is attached.
			/// </summary>
			public static void OnError(Exception ex)
			{
				try
				{
					FlurryWP7SDK.Api.LogError(((PhoneApplicationFrame)Application.Current.RootVisual).Content.ToString(), ex);
				}
				catch { }				
			}

			/// <summary>
			/// v records whether the sync was allowed. The page is logged with the "TELDERIA.UI."
			/// prefix removed, e.g. "MainPage".
			/// </summary>
			internal static void SyncABClicked(bool v = true)
			{
				try
				{
					var eventName = "SyncABClicked";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("Page", ((PhoneApplicationFrame)Application.Current.RootVisual).Content.ToString().Replace("TELDERIA.UI.", "")));
					eventParams.Add(new Parameter("Allowed", v.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}

			#region ICQ search

			internal static void IcqSearchAttachServicesClicked()
			{
				try
				{
					var eventName = "IcqSearchPageAttachServicesClicked";
					FlurryWP7SDK.Api.LogEvent(eventName);
				}
				catch { }				
			}

			internal static void AttachServiceClicked(string service)
			{
				try
				{
					var eventName = "AttachServiceClicked";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("Service", service));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}

			internal static void SetServiceStatusClicked(string service, bool isOnline)
			{
				try
				{
					var eventName = "SetServiceStatusClicked";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("Service", service));
					eventParams.Add(new Parameter("IsOnline", isOnline.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }				
			}

			internal static void DetachServiceClicked(string service)
			{
				try
				{
					var eventName = "DetachServiceClicked";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("Service", service));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }				
			}

			/// <summary>
			/// Logs the service name and whether it ended up associated, both as strings.
			/// </summary>
			internal static void WriteSocialLoginEvent(string service, bool associated)
			{
				try
				{
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("Service", service));
					eventParams.Add(new Parameter("Associated", associated.ToString()));
					FlurryWP7SDK.Api.LogEvent("SocialLoginEvent", eventParams);
				}
				catch { }
			}

			internal static void ReplaceAccountClicked()
			{
				try
				{
					var eventName = "ReplaceAccountClicked";
					FlurryWP7SDK.Api.LogEvent(eventName);
				}
				catch { }				
			}

			internal static void ServiceAssociated(string service, bool status)
			{
				try
				{
					var eventName = "ServiceAssociated";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("Service", service));
					eventParams.Add(new Parameter("Associated", status.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }				
			}

			#endregion

			#region FT

			internal static void FileTransferButtonClicked()
			{
				try
				{
					FlurryWP7SDK.Api.LogEvent("FileTransferButtonClicked");
				}
				catch { }
			}
			
			/// <summary>
			/// Rounds the upload size up to whole 51200-byte blocks, so only a coarse size is
			/// reported. For example, 60000 bytes gives 2 blocks, reported as "102400". A size of 0
			/// gives "0".
			/// </summary>
			private static string GetFileUploadSize(FileUpload file)
			{
				int blocksCount = (int)Math.Ceiling((double)file.Size / 51200);
				return (blocksCount * 51200).ToString();
			}
			
			internal static void FileTransferUploadStarted(FileUpload file)
			{
				try
				{
					var eventName = "FileTransferUploadStarted";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("ImageSize", GetFileUploadSize(file)));
					eventParams.Add(new Parameter("NetworkType", Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}
			
			/// <summary>
			/// Buckets a file size at three scales. Below 102400 it rounds up to steps of 10240,
			/// below 1024000 to steps of 102400, and otherwise to steps of 1024000. For example,
			/// 15000 gives "20480", 150000 gives "204800" and 1500000 gives "2048000".
			/// </summary>
			private static string GetFileSize(FileTransferCellViewModel file)
			{
				int size = file.FileSize;
				if (size < 102400)
				{
					return (((long)Math.Ceiling(file.FileSize / (double)10240)) * 10240).ToString();
				}
				else if (file.FileSize < 1024000)
				{
					return (((long)Math.Ceiling(file.FileSize / (double)102400)) * 102400).ToString();
				}
				else
				{
					return (((long)Math.Ceiling(file.FileSize / (double)1024000)) * 1024000).ToString();
				}
			}

			/// <summary>
			/// Buckets a duration in seconds. Under 30 gives "30" and under 60 gives "60". Under an
			/// hour rounds up to whole minutes, under a day to whole hours, and beyond that to
			/// whole days. For example, 95 s gives "120" and 4000 s gives "7200". A negative span
			/// falls into the first bucket.
			/// </summary>
			private static string GetTimeFromDelta(TimeSpan time)
			{
				double deltaSeconds = time.TotalSeconds;
				if (deltaSeconds < 30)
				{
					return 30.ToString();
				}
				else if (deltaSeconds < 60)
				{
					return 60.ToString();
				}
				else if (deltaSeconds < 3600)
				{
					return (((long)Math.Ceiling(deltaSeconds / 60)) * 60).ToString();
				}
				else if (deltaSeconds < 86400)
				{
					return (((long)Math.Ceiling(deltaSeconds / 3600)) * 3600).ToString();
				}
				else
				{
					return (((long)Math.Ceiling(deltaSeconds / 86400)) * 86400).ToString();
				}
			}


			internal static void FileTransferUploadSucceded(FileUpload file)
			{
				try
				{
					var eventName = "FileTransferUploadSucceded";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("ImageSize", GetFileUploadSize(file)));
					// Upload time is taken from the file's own start and completion timestamps.
					eventParams.Add(new Parameter("UploadTime", GetTimeFromDelta(file.UploadCompleted - file.UploadStarted)));
					eventParams.Add(new Parameter("Resumed", file.Resumed.ToString()));
					eventParams.Add(new Parameter("NetworkType", Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}

			internal static void FileTransferResumed(FileUpload file)
			{
				try
				{
					var eventName = "FileTransferResumed";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("ImageSize", GetFileUploadSize(file)));
					eventParams.Add(new Parameter("NetworkType", Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}

			internal static void FileTransferLinkRecieved()
			{
				try
				{
					var eventName = "FileTransferLinkRecieved";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("AutoDlSetting", AppData.Instance.Settings.AutoDownloadFiles.ToString()));
					eventParams.Add(new Parameter("NetworkType", Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}

			internal static void FileTransferThumbObtained(FileTransferCellViewModel file)
			{
				try
				{
					var eventName = "FileTransferThumbObtained";
					var eventParams = new List<Parameter>();
					// Thumbnail time runs from the cell's CreateDateTime to now.
					eventParams.Add(new Parameter("ThumbDownloadTime", GetTimeFromDelta(DateTime.Now - file.CreateDateTime)));
					eventParams.Add(new Parameter("NetworkType", Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType.ToString()));
					eventParams.Add(new Parameter("ImageSize", GetFileSize(file)));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}

			internal static void FileTransferDownloadSucceeded(FileTransferCellViewModel file)
			{
				try
				{
					var eventName = "FileTransferDownloadSucceeded";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("Manual", file.IsManual.ToString()));
					eventParams.Add(new Parameter("AutoDlSetting", AppData.Instance.Settings.AutoDownloadFiles.ToString()));
					// Download time runs from the cell's ConstructDateTime to now. That is a
					// different timestamp from the one the thumbnail event uses.
					eventParams.Add(new Parameter("ImageDownloadTime", GetTimeFromDelta(DateTime.Now - file.ConstructDateTime)));
					eventParams.Add(new Parameter("NetworkType", Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType.ToString()));
					eventParams.Add(new Parameter("ImageSize", GetFileSize(file)));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}

			internal static void FileTransferImageViewed()
			{
				try
				{
					FlurryWP7SDK.Api.LogEvent("FileTransferImageViewed");
				}
				catch { }
			}

			#endregion

			#region Skins

			/// <summary>
			/// Called from Init when the daily window elapses. count is the number of scheme
			/// changes counted in that window.
			/// </summary>
			internal static void FlurrySchemeChanges1(int count)
			{
				try
				{
					var eventName = "SchemeChanges1";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("count", count.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }				
			}

			/// <summary>
			/// Called from Init once at least 7 days have passed since the weekly stamp.
			/// </summary>
			internal static void FlurrySchemeChanges7(int count)
			{
				try
				{
					var eventName = "SchemeChanges7";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("count", count.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}

			/// <summary>
			/// Called from Init once at least 30 days have passed since the monthly stamp.
			/// </summary>
			internal static void FlurrySchemeChanges30(int count)
			{
				try
				{
					var eventName = "SchemeChanges30";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("count", count.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }
			}

			/// <summary>
			/// Logs the chosen scheme by its enum name.
			/// </summary>
			internal static void FlurrySchemeSelected(AppScheme.Schemes scheme)
			{
				try
				{
					var eventName = "SchemeSelected";
					var eventParams = new List<Parameter>();
					eventParams.Add(new Parameter("scheme", scheme.ToString()));
					FlurryWP7SDK.Api.LogEvent(eventName, eventParams);
				}
				catch { }				
			}
			
			#endregion

		}
	}
}
