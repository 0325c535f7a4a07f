/*
 * Holds a per-install statistics identity and writes it into a Torvono login packet as typed
 * statistics entries. These cover a random install id, the first and current referer, device, OS,
 * memory and network details, plus a nested packet of counters for each profile that is not a
 * TorvonoProfile. Only Guid and SavedReferer take part in serialization; Init resets OSLocal and
 * Screen to fixed values on construction and after deserialization. Adding entries also resets
 * each profile's counters. Save schedules a separate statistics-mode profile to go online 30
 * seconds later and back offline 60 seconds after that.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Runtime.Serialization;
using TELDERIA.Server.Torvono;
using static TELDERIA.Server.Statuses;
using TELDERIA.Server;

namespace TELDERIA.Data
{
	[DataContract]
    public sealed partial class AppStatistics
    {
		/// <summary>
		/// SendStatistics uses this value as both the login and the password of the statistics
		/// profile.
		/// </summary>
		static internal string logName = "statistics";

        [DataMember]
        public string Guid;
        [DataMember]
        public string SavedReferer;
        [IgnoreDataMember]
        public string OSLocal;
        [IgnoreDataMember]
        public string Screen;
        /// <summary>
        /// Sent as the current referer in every session. SavedReferer is set from it only when
        /// empty, so a stored first referer is kept.
        /// </summary>
        [IgnoreDataMember]
        public static readonly string Referer = "mail";
        [IgnoreDataMember]
        private bool isSaved;

        public AppStatistics()
        {
            this.Init();
        }

		/// <summary>
		/// Skips Init, which leaves Guid, SavedReferer, OSLocal and Screen unset.
		/// </summary>
		public AppStatistics(bool unused)
		{
		}

        /// <summary>
        /// Data contract deserialization does not run constructors, so Init is called here to fill
        /// a missing id or referer and the ignored fields.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext ctx)
        {
            this.Init();
        }

        public void Init()
        {
			// The id is generated only when absent, so a deserialized instance keeps its stored
			// id.
			if (String.IsNullOrEmpty(this.Guid))
            {
				this.Guid = System.Guid.NewGuid().ToString();
            }
			if (String.IsNullOrEmpty(this.SavedReferer)) this.SavedReferer = Referer;
			this.isSaved = false;
            this.OSLocal = "ru";
            this.Screen = "480x800";
        }

		/// <summary>
		/// The socket is used only to query the current network interface. Entry order follows the
		/// calls below, and the per-profile packets come last.
		/// </summary>
		internal void AddSessionStatistics(TorvonoProfile.torvonoPacketLogin3 buf, Socket s)
		{
			isSaved = true;
			buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_GUID, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSA, Data = Guid });
			buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_EXT_SCREEN_STR, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSA, Data = Screen });
			buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_SYSTEM_INFO_OS_CAPTION, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSW, Data = "RELEASE:" + Environment.OSVersion });
			buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_SYSTEM_INFO_OS_ARCHITECTURE, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSW, Data = String.Format("V:{0}; M:{1}; FW:{2}; HW:{3};", DeviceStatus.DeviceManufacturer, DeviceStatus.DeviceName, DeviceStatus.DeviceFirmwareVersion, DeviceStatus.DeviceHardwareVersion) });
			buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_SYSTEM_INFO_OS_LOCALE, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSW, Data = OSLocal });
			buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_SYSTEM_INFO_COMPUTER_VENDOR, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSW, Data = DeviceStatus.DeviceManufacturer });
			// Total memory in megabytes, because shifting right by 20 divides by 1048576. For
			// example, 536870912 bytes gives "512".
			buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_SYSTEM_INFO_MEMORY_TOTAL, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSA, Data = (DeviceStatus.DeviceTotalMemory >> 20).ToString() });
			String interfaceType = null;
			// Only Wi-Fi and GSM broadband get a label, and GSM subtypes other than 3G and EDGE
			// are reported as "gprs". Any other interface type, or a failed query, leaves
			// interfaceType null, and the entry is skipped.
			try
			{
				NetworkInterfaceInfo params1 = s.GetCurrentNetworkInterface();
				switch (params1.InterfaceType)
				{
					case NetworkInterfaceType.Wireless80211:
						interfaceType = "wi-fi";
						break;

					case NetworkInterfaceType.MobileBroadbandGsm:
						switch (params1.InterfaceSubtype)
						{
							case NetworkInterfaceSubType.Cellular_3G: interfaceType = "3g"; break;
							case NetworkInterfaceSubType.Cellular_EDGE: interfaceType = "edge"; break;
							default: interfaceType = "gprs"; break;
						}
						break;
				}
			}
			catch (System.Exception) { }
			if (!String.IsNullOrEmpty(interfaceType)) buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_MOBILE_NETWORK_TYPE, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSA, Data = interfaceType });
			buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_REFERER, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSA, Data = Referer });
			buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_FIRST_REFERER, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSA, Data = this.SavedReferer });
			// Each profile that is not an TorvonoProfile gets its own nested packet of entries.
			foreach (ProfileBase other in AppData.Instance.Profiles)
			{
				if (!(other is TorvonoProfile))
				{
					buf.AddStatisticsEntry(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_EXT_STATISTIC, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_STATISTIC_PACKET, Data = this.AddEntries(other, new List<TorvonoProfile.torvonoPacketLogin3.StatisticsEntry>()) });
				}
			}
		}

		/// <summary>
		/// Appends the shared Guid plus the profile's login, protocol name and its login, sent and
		/// received counts to data. It then calls StatisticsReset, so the next packet carries only
		/// the counts gathered after this one.
		/// </summary>
		private List<TorvonoProfile.torvonoPacketLogin3.StatisticsEntry> AddEntries(ProfileBase profile, List<TorvonoProfile.torvonoPacketLogin3.StatisticsEntry> data)
		{
			data.Add(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_GUID, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSA, Data = this.Guid });
			data.Add(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_EXT_LOGIN_STR, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSA, Data = profile.Login });
			data.Add(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_EXT_PROTOCOL_STR, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSA, Data = profile.StatisticProtocolName });
			data.Add(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_EXT_LOGIN_CNT, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_DW, Data = profile.LoginCount });
			data.Add(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_EXT_MSG_SEND_CNT, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_DW, Data = profile.MessageSentCount });
			data.Add(new TorvonoProfile.torvonoPacketLogin3.StatisticsEntry { EntryID = TorvonoProfile.TORVONO_STATISTICS_ID.TORVONO_STAT_EXT_MSG_RECV_CNT, EntryType = TorvonoProfile.TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_DW, Data = profile.MessageRecievedCount });
			profile.StatisticsReset();
			return data;
		}

		internal static void Save()
		{
			// Sending is deferred by 30000 ms through the scheduler rather than done on the
			// caller's path.
			Scheduler.Instance.Schedule(30000, new Action(SendStatistics), null);
		}

		private static void SendStatistics()
		{
			// Builds a new profile that uses logName as both credentials and has StatisticsMode
			// set. It is set Online now, and the scheduled callback sets it Offline 60000 ms
			// later; the lambda is the only place shown that keeps hold of it.
			TorvonoProfile statProfile = new TorvonoProfile();
			statProfile.Login = AppStatistics.logName;
			statProfile.Password = AppStatistics.logName;
			statProfile.StatisticsMode = true;
			statProfile.Status = ClientStatusGeneral.Online;
			Scheduler.Instance.Schedule(60000, () => { statProfile.Status = ClientStatusGeneral.Offline; }, null);
		}

	}
}
