// Звуки событий приложения (Sounds/*.wav, установленные вместе с приложением).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using TELDERIA.Data;

namespace TELDERIA
{
    /// <summary>
    /// Each Play method passes a file stem to Play; e.g. PlayIM plays Sounds/IM.wav from the
    /// installed title container.
    /// </summary>
    public static class SoundPlayer
    {
        public static void PlayStart() { Play("Start"); }
        public static void PlayQuit() { Play("Quit"); }
        public static void PlayIM() { Play("IM"); }
        public static void PlayUserOnline() { Play("UserOnline"); }
        public static void PlayUserOffline() { Play("UserOffline"); }
        public static void PlayAuthRequest() { Play("AuthRequest"); }
        public static void PlayChangeStatus() { Play("ChangeStatus"); }
        public static void PlayDisconnect() { Play("Disconnect"); }
        public static void PlayNewEmail() { Play("NewEmail"); }

        /// <summary>
        /// Играет звук, если он включен в настройках.
        /// </summary>
        static void Play(string name)
        {
            // The setting is read on every call, so turning sound off takes effect at the next
            // event.
            if (!AppData.Instance.Settings.SoundOn)
                return;
            // A new SoundEffect is built from the file on each call, and the stream is disposed
            // once Play has returned.
            using (var stream = TitleContainer.OpenStream("Sounds/" + name + ".wav"))
                SoundEffect.FromStream(stream).Play();
        }
    }
}
