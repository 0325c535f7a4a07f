using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace TELDERIA.Localization
{
    /// <summary>
    /// Client State.
    /// </summary>
    public class State
    {
        /// <summary>
        /// All possible states.
        /// </summary>
        public static State[] States;

        
        /// <summary>
        /// Constructor Method
        /// </summary>
        private State(TELDERIA.Server.ClientState state)
            : this(state,
                typeof(Localization.UI).GetProperty("ClientState_" + state.ToString()).GetValue(null, null).ToString(), // Name
                "/Images/Statuses/Icq/Base/" + state.ToString() + ".png") // Icon
        {
        }
        
        /// <summary>
        /// Constructor Method
        /// </summary>
        private State(TELDERIA.Server.ClientState state, string name, string iconPath)
        {
            // Each state's icon image is created here, once per state, when the static constructor
            // runs.
            Id = state;
            Name = name;
            Icon = new BitmapImage(new Uri(iconPath, UriKind.Relative));
        }
        
        /// <summary>
        /// Static Constructor
        /// </summary>
        static State()
        {
            // Every State is built on first use of the class, so a ClientState member with no
            // matching ClientState_ property in UI throws when the static constructor runs.
            FieldInfo[] fi = typeof(Server.ClientState).GetFields();
            // Get only the literal fields of the enum
            var q1 = fi.Where(i => i.IsLiteral);
            // Get real value of enum field, convert to server value
            var q2 = q1.Select(i => i.GetValue(null)).Cast<Server.ClientState>();
            // Sort by status
            var q3 = q2.Select(a => a).OrderBy(a => a);
            // Convert to presentation value
            States = q3.Select(a => new State(a)).ToArray();
        }

        /// <summary>
        /// State Id.
        /// </summary>
        public Server.ClientState Id { get; private set; }
        
        /// <summary>
        /// State Name.
        /// </summary>
        public string Name { get; private set; }
        
        /// <summary>
        /// Image Uri.
        /// </summary>
        public BitmapImage Icon { get; private set; }
    }
}
