/*
 * Walks a SearchResultsCollection by position, reading each item through the collection's indexer,
 * so every Current read raises that collection's GettingItem event. The cursor starts before the
 * first item, and MoveNext advances it until it reaches the last index.
 */
using System.Collections;
using System.Collections.Generic;

namespace TELDERIA.Server.Wim
{
    public class SearchResultsEnumerator : IEnumerator<SearchResultItem>
    {
        private readonly SearchResultsCollection _collection;
        private int _index;

        public SearchResultsEnumerator(SearchResultsCollection collection)
        {
            _collection = collection;
            // -1 means positioned before the first item; Current is not valid until MoveNext
            // returns true.
            _index = -1;
        }

        public SearchResultItem Current
        { get { return _collection[_index]; } }

        public void Dispose()
        {
            _index = -1;
        }

        object IEnumerator.Current
        { get { return _collection[_index]; } }

        public bool MoveNext()
        {
            // With Count 3, MoveNext succeeds for indexes 0, 1 and 2 and then returns false; for
            // an empty collection it returns false at once.
            if (_index >= _collection.Count - 1)
                return false;
            _index++;
            return true;
        }

        public void Reset()
        {
            _index = -1;
        }
    }
}
