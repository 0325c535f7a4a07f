// Presence codes of Torvono contacts (missing from the tree; written from their use in torvonoContact).
namespace MRA {
    /// <summary>
    /// Presence codes of Torvono contacts (torvonoContact.TorvonoStatus). Online is refined by the
    /// status picture (dnd, chat or an extended status); Undeterm is a contact whose presence can't
    /// be seen.
    /// </summary>
    public enum StatusAgent : uint {
        Offline = 0,
        Online = 1,
        Away = 2,
        Undeterm = 3
    }
}
