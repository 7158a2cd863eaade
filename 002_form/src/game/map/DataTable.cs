/*
 * Pairs an id with a list of DataPack entries whose num_ counts Merge rebuilds.
 */
using System.Collections.Generic;

namespace game.map
{
	public class DataTable
	{
		public int Id;
		public List<DataPack> List;


		public DataTable( int id = 0, DataPack[] list = null )
		{
			Id = id;
			List = new List<DataPack>();
			if ( list != null )
			foreach ( DataPack pack in list ) List.Add( pack );
		}

		//テーブルをマージする
		public void Merge( DataTable table )
		{
			// Zeroes all counts, then each pack in table increments every entry whose data_ is ==,
			// or adds a copy with count 1; a null table leaves all counts 0.
			for ( int i = 0; i < List.Count; i++ ) List[i].num_ = 0;
			if ( table == null ) return;

			foreach ( DataPack pack1 in table.List )
			{
				bool bAdd = true;
				for ( int i = 0; i < List.Count; i++ )
				{
					if ( List[i].data_ == pack1.data_ ) { List[i].num_++; bAdd = false; }
				}
				if ( bAdd )
				{
					List.Add( new DataPack( pack1 ).SetNum( 1 ) );
				}
			}
		}
	}
}
