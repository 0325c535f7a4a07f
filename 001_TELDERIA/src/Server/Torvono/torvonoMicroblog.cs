/*
 * Holds one microblog post as data-contract fields and renders it as text, adding the reply target
 * through a localized format string when ReplyTo is non-empty.
 */
using System;
using System.Text;
using System.Runtime.Serialization;

using TELDERIA.Localization;

namespace TELDERIA.Server.Torvono
{
    public class torvonoMicroblog
    {
        [DataMember]
        public ulong Id;
        [DataMember]
        public DateTime Time;
        [DataMember]
        public string Text;
        [DataMember]
        public string ReplyTo;

        public override string ToString()
        {
            string strreply = Localization.UI.ResourceManager.GetString("TORVONO_Microblog_Reply");
            // ReplyTo is passed as the first format argument and Text as the second.
            if (ReplyTo.Length > 0)
            {
                return string.Format(strreply, ReplyTo, this.Text);
            }
            else
                return this.Text;
        }
    }
}
