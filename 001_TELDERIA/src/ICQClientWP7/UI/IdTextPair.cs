/*
 * Pairs an integer id with display text; equality, hashing and sorting use only the id, so pairs
 * that share an id but differ in text count as equal.
 */
using System.Collections.Generic;


namespace ICQClientWP7.UI
{
	public class IdTextPair
	{
		public int Id;
		public string Text;

		public IdTextPair( int id, string text )
		{
			Id = id;
			Text = text;
		}

		public override string ToString()
		{
			return Text;
		}

		public override bool Equals( object obj )
		{
			// A null argument or one of another type yields false.
			IdTextPair t = obj as IdTextPair;
			if ( t != null )
				return t.Id == Id;
			return false;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}

	public class IdTextPairComparer : IComparer<IdTextPair>
	{
		public static readonly IdTextPairComparer Default = new IdTextPairComparer();

		public int Compare( IdTextPair x, IdTextPair y )
		{
			return Comparer<int>.Default.Compare( x.Id, y.Id );
		}
	}
}
