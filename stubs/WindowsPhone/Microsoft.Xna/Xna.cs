// Stand-in of the XNA Framework parts the code calls: Game.Exit, TitleContainer and the media library.
using System;
using System.IO;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace Microsoft.Xna.Framework
{
    public class Game
    {
        /// <summary>Asks the host to end the app (the root frame's ExitRequested).</summary>
        public void Exit()
        {
            PhoneApplicationFrame frame = Application.Current == null ? null : Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame != null) frame.RaiseExitRequested();
        }
    }

    public static class TitleContainer
    {
        /// <summary>A file installed with the app (beside the assemblies).</summary>
        public static Stream OpenStream(string name)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, name.Replace('\\', '/').TrimStart('/')));
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>A sound read from a WAV stream; the device has no speaker, so Play only reports the sound.</summary>
    public sealed class SoundEffect
    {
        public static SoundEffect FromStream(Stream stream)
        {
            stream.CopyTo(Stream.Null);
            return new SoundEffect();
        }

        public bool Play() { return true; }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Picture
    {
        internal Picture(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>Saving a picture reads it and shows what was saved through the launcher log.</summary>
    public class MediaLibrary
    {
        public Picture SavePicture(string name, Stream source)
        {
            source.CopyTo(Stream.Null);
            TaskLog.Show("[saved picture] " + name);
            return new Picture(name);
        }

        public Picture SavePictureToCameraRoll(string name, Stream source) { return SavePicture(name, source); }
    }
}
