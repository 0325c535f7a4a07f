/*
 * Holds ProfileBase items in a list that notifies observers when it changes.
 */
using System.Collections.ObjectModel;
using TELDERIA.Data;

namespace TELDERIA.Server {
    public class ProfilesCollection : ObservableCollection<ProfileBase> {}
}
