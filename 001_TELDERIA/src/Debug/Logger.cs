/*
 * Keeps a debug log as one XML document in isolated storage and hands it out on demand. WriteLine
 * appends record elements just before the closing root tag. ExportLog takes the whole file away so
 * the next write starts a new one, and a shared lock orders the two.
 */
using System;
using System.Xml;
using System.Text;
using System.Windows.Threading;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;

namespace TELDERIA.Logger
{
	public class Logger
	{
		public enum FilterType
		{
			OnlyInclude,
			ExceptExclude,
		}

		public static readonly List<string> IncludeFilter = new List<string>();

		public static readonly List<string> ExcludeFilter = new List<string>();

		public static FilterType LoggerFilterType = FilterType.ExceptExclude;

		private static readonly object _locker = new object();
		private static byte[] _endOfLogTail = System.Text.Encoding.UTF8.GetBytes(@"</root>");
		private const string LogFile = "debug.log";

		public static void ExportLog(Stream dst)
		{
			var tempFileName = Guid.NewGuid().ToString().Replace("-", "");
			bool fileExists;
			using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
			{
				// Renaming under the lock means no append is half done; the copy then runs outside
				// the lock because writers never open the temporary name.
				lock (_locker)
				{
					fileExists = iso.FileExists(LogFile);
					if (fileExists)
						iso.MoveFile(LogFile, tempFileName);
				}
				if (fileExists)
				{
					using (var f = iso.OpenFile(tempFileName, FileMode.Open, FileAccess.Read))
						f.CopyTo(dst);
					iso.DeleteFile(tempFileName);
				}
			}
		}

		[Conditional("DEBUG")]
		public static void WriteLine(string message, params string[] cathegories)
		{
			lock (_locker)
			{
				try
				{
					using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
					using (var file = iso.OpenFile("debug.log", FileMode.OpenOrCreate, FileAccess.Write))
					{
						// An existing file ends with the 7-byte closing tag, so seeking 7 bytes
						// back lets the new record overwrite it before the tag is written again.
						if (file.Length > 0)
							file.Seek(-_endOfLogTail.Length, SeekOrigin.End);
						else
						{
							var header = System.Text.Encoding.UTF8.GetBytes(@"<?xml version=""1.0"" encoding=""utf-8""?><root>");
							file.Write(header, 0, header.Length);
						}
						// The declaration came with the header, and the writer is disposed before
						// the tail is appended so its buffered output lands first while the file
						// stays open.
						using (var writer = XmlWriter.Create(file, new XmlWriterSettings() { OmitXmlDeclaration = true }))
						{
							writer.WriteStartElement("r");
							writer.WriteElementString("dt", System.DateTime.Now.ToString());
							writer.WriteElementString("ts", System.Environment.TickCount.ToString());
							writer.WriteStartElement("cs");
							foreach (var c in cathegories)
								writer.WriteElementString("c", c);
							writer.WriteEndElement();
							writer.WriteElementString("m", message);
							writer.WriteEndElement();
						}
						file.Write(_endOfLogTail, 0, _endOfLogTail.Length);
					}
				}
				catch { }
			}

			//filter
			switch (LoggerFilterType)
			{
				// Any category listed in ExcludeFilter ends the call, e.g. categories {"net",
				// "bin"} with "bin" excluded.
				case FilterType.ExceptExclude:
					if (ExcludeFilter.Intersect(cathegories).FirstOrDefault() != null)
						return;
					break;

				// Here at least one category must be included and none excluded.
				case FilterType.OnlyInclude:
					if (IncludeFilter.Intersect(cathegories).FirstOrDefault() == null
							|| ExcludeFilter.Intersect(cathegories).FirstOrDefault() != null)
						return;
					break;
			}

			//output
			if (Debugger.IsAttached && !cathegories.Contains("bin"))
			{
				if (message.Length > 512) message = message.Substring(0, 512) + "...";
			}
		}

		[Conditional("DEBUG")]
		internal static void Tick(object a, params string[] cathegories)
		{
		}

		[Conditional("DEBUG")]
		public static void WriteLine(Exception ex, params string[] cathegories)
		{
			if (ex == null) return;
			StringBuilder builder = new StringBuilder();
			int n = 0;
			// Each inner exception is indented one tab deeper than its outer one; only the
			// outermost stack trace is added.
			for (var ie = ex; ie != null; ie = ie.InnerException, n++)
				builder.Append('\t', n).AppendLine(ie.Message);
			builder
				.AppendLine("-=Stack Trace=-")
				.AppendLine(ex.StackTrace);
		}

		[Conditional("MANUAL_TRACE")]
		internal static void Trace(string message = null)
		{
			if (string.IsNullOrEmpty(message))
			{
				// Frame 1 is the caller, so an empty message becomes the calling method's name.
				var call = new StackTrace().GetFrame(1).GetMethod();
				message = call.Name;
			}
		}
	}

	public class MyXWriter : MemoryStream
	{
		public override void Write(byte[] buffer, int offset, int count)
		{
			base.Write(buffer, offset, count);
			base.Flush();
		}

		public override void WriteByte(byte value)
		{
			base.WriteByte(value);
			base.Flush();
		}
	}
}
