/*
 * Carries the position whose item is being read from a SearchResultsCollection, passed to
 * GettingItem handlers.
 */
using System;

namespace TELDERIA.Server.Wim
{
    public class SearchResultsGettingItemEventArgs : EventArgs
    {
        private readonly int index;

        public SearchResultsGettingItemEventArgs(int index)
        { this.index = index; }

        public int Index { get { return index; } }
    }
}
