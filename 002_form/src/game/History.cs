/*
 * Keeps a log of game events, one list of Record per RecordType, so screens can read back what
 * happened. The event methods build records through AddRecord, which is the only place a record is
 * appended. Most event methods do nothing until a Start record exists, and many skip an event
 * already logged through Contains, which matches on leading int arguments. Serialize writes the
 * lists in order, and Deserialize resets everything through Init before refilling the lists by
 * position.
 */
namespace game
{

using System;
using System.Collections.Generic;

public class History : bririlin.unity.util.ISerializable
{
	/// <summary>
	/// While true, AddRecord hands the record back without storing it, so callers such as Friend
	/// still fill in a record that is never kept.
	/// </summary>
	public bool stop_;
	/// <summary>
	/// Sized by RecordType.End, so it has one list per kind before End, indexed by the enum's int
	/// value; Init must run before any list is used.
	/// </summary>
	public List<Record>[] records_ = new List<Record>[(int)RecordType.End];
	
	public History() { Init(); }
	
	public void Init ()
	{
		for ( int i = 0; i < records_.Length; i++ ) {
			records_[i] = new List<Record>();
		}
	}
	
	public List<Record> GetRecords ( RecordType type ) { return records_[(int)type]; }
	public bool Contains ( RecordType type, params int[] args ) { return GetRecord( type, args ) != null; }
	
	/// <summary>
	/// Returns the first record whose args begin with the given args; for example, the query (Rank,
	/// 3) matches a record with args {3}, but a record shorter than the query never matches. With
	/// no args every record matches, so Contains(RecordType.Start) is true once any Start record
	/// exists.
	/// </summary>
	public Record GetRecord ( RecordType type, params int[] args )
	{
		var record = records_[(int)type];
		for ( int i = 0; i < record.Count; i++ ) {
			bool flag = true;
			for ( int j = 0; j < args.Length; j++ ) {
				if ( j >= record[i].args_.Length || record[i].args_[j] != args[j] ) {
					flag = false;
					break;
				}
			}
			if ( flag ) { return record[i]; }
		}
		return null;
	}

	public Record AddRecord ( RecordType type, params int[] args ) { return AddRecord( type, null, null, args ); }
	public Record AddRecord ( RecordType type, Car car, data.Character driver, params int[] args ) { return AddRecord( new Record( type, car, driver, args ) ); }
	public Record AddRecord ( Record record )
	{
		if ( stop_ ) { return record;}
		records_[(int)record.type_].Add( record );
		return record;
	}
	
	public void RankUp ( int rank )
	{
		// Each event method from RankUp to Research returns here while no Start record exists, so
		// events before Start are dropped.
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		if ( Contains( RecordType.Rank, rank ) ) { return; }
		AddRecord( RecordType.Rank, rank );
	}
	
	public void Moving ( int level )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		if ( Contains( RecordType.Moving, level ) ) { return; }
		AddRecord( RecordType.Moving, level );
	}
	
	public void Employ ( data.Character chara, Group group )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		// Employ and Layoff have no duplicate check, so each call adds a record.
		AddRecord( RecordType.Employ, chara.id_, group.id_ );
	}
	
	public void Layoff ( data.Character chara, Group group )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		AddRecord( RecordType.LayOff, chara.id_, group.id_ );
	}
	
	public void MakeCar ( Car car, Group group )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		// Duplicates are judged by car.base_ alone, so the same base built again by another group
		// is not logged.
		if ( Contains( RecordType.MakeCar, car.base_ ) ) { return; }
		AddRecord( RecordType.MakeCar, car.base_, group.id_ );
	}
	
	public void Build ( data.ChipModel build )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		if ( Contains( RecordType.Build, build.id_ ) ) { return; }
		AddRecord( RecordType.Build, build.id_ );
	}
	
	public void Entry ( data.EntryData race )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		// Only race types 0, 1 and 6 are logged; all others return here.
		if ( race.type_ != 0 &&
			race.type_ != 1 &&
			race.type_ != 6
		) { return; }
		if ( Contains( RecordType.Entry, race.id_ ) ) { return; }
		AddRecord( RecordType.Entry, race.id_, -1 );
	}

	public void Victory ( data.EntryData race, Car car, data.Character driver )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		if ( race.type_ != 0 &&
			race.type_ != 1 &&
			race.type_ != 6
		) { return; }
		if ( Contains( RecordType.Victory, race.id_ ) ) { return; }
		AddRecord( RecordType.Victory, car, driver, race.id_ );
	}
	
	public void Destroy ( data.EntryData race, Car car, data.Character driver )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		// Keyed on car.id_ as the first argument, so a car already destroyed is not logged again
		// even in a different race.
		if ( Contains( RecordType.Destroy, car.id_ ) ) { return; }
		AddRecord( RecordType.Destroy, car, driver, car.id_, race.id_ );
	}
	
	public void Sponsor ( data.SponsorData sponsor )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		if ( Contains( RecordType.Sponsor, sponsor.id_ ) ) { return; }
		AddRecord( RecordType.Sponsor, sponsor.id_ );
	}
	
	public void License ( data.LicenseData license, Car car, data.Character driver )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		if ( Contains( RecordType.License, license.id_ ) ) { return; }
		AddRecord( RecordType.License, car, driver, license.id_ );
	}
	
	public void Research ( data.ItemData item, Group group )
	{
		if ( records_[(int)RecordType.Start].Count <= 0 ) { return; }
		if ( Contains( RecordType.Research, item.id_ ) ) { return; }
		AddRecord( RecordType.Research, item.id_, group.id_ );
	}
	
	public void Start( Owner owner )
	{
		// Start skips the gate the other methods use, and only its first call adds a record.
		if ( Contains( RecordType.Start ) ) { return; }
		AddRecord( RecordType.Start, owner.head_, owner.gender_, owner.career_ );
	}
	
	public void Friend( int friendId, string name, Owner owner )
	{
		// Friends are logged only while no Start record exists.
		if ( Contains( RecordType.Start ) ) { return; }
		if ( Contains( RecordType.Friend, friendId ) ) { return; }
		Record record;
		if ( owner != null ) {
			record = AddRecord( RecordType.Friend, friendId, owner.head_, owner.gender_, owner.career_ );
		}
		else {
			// The -1 values keep args at four entries, the same shape as the owner branch.
			record = AddRecord( RecordType.Friend, friendId, -1, -1, -1 );
		}
		record.str_ = name;
	}

	public void Serialize(java.io.OutputStream stream)
	{
		// Layout: list count, then for each list its record count and each record's type, car
		// flag, optional car, args, string and date.
		bririlin.unity.util.StreamUtil.WriteInt( stream, records_.Length );
		foreach ( var records in records_ ) {
			bririlin.unity.util.StreamUtil.WriteInt( stream, records.Count );
			foreach ( var record in records ) {
				bririlin.unity.util.StreamUtil.WriteInt( stream, (int)record.type_ );
				bririlin.unity.util.StreamUtil.WriteBoolean( stream, record.car_ != null );
				if ( record.car_ != null ) { record.car_.Serialize( stream ); }
				// The 4 here must match the one passed to ReadArray in Deserialize, or the reader
				// loses its place in the stream.
				bririlin.unity.util.StreamUtil.WriteArray( stream, record.args_, 4 );
				bririlin.unity.util.StreamUtil.WriteString( stream, record.str_ );
				bririlin.unity.util.StreamUtil.WriteLong( stream, record.date_ );
			}
		}
	}

	public void Deserialize(java.io.InputStream stream)
	{
		Init();
		// An empty stream leaves every list empty after Init.
		if ( stream.Available() == 0 ) { return; }
		int recordsLength = bririlin.unity.util.StreamUtil.ReadInt( stream );
		for ( int i = 0; i < recordsLength; i++ ) {
			int recordsCount = bririlin.unity.util.StreamUtil.ReadInt( stream );
			for ( int j = 0; j < recordsCount; j++ ) {
				var record = new Record();
				record.type_ = (RecordType)bririlin.unity.util.StreamUtil.ReadInt( stream );
				if ( bririlin.unity.util.StreamUtil.ReadBoolean( stream ) ) {
					record.car_ = new CarRecord();
					record.car_.Deserialize( stream );
				}
				record.args_ = bririlin.unity.util.StreamUtil.ReadArray<int[]>( stream, 4 );
				record.str_ = bririlin.unity.util.StreamUtil.ReadString( stream );
				record.date_ = bririlin.unity.util.StreamUtil.ReadLong( stream );
				// Records go into the list at the position they were read from, not the list named
				// by their stored type_.
				records_[i].Add( record );
			}
		}
	}

	public class Record
	{
		public RecordType type_;
		public CarRecord car_;
		public int[] args_;
		public string str_;
		public long date_;
		
		/// <summary>
		/// Used by Deserialize; the empty array keeps GetRecord working before args_ is read.
		/// </summary>
		public Record() { args_ = new int[0]; }
		public Record( RecordType type, Car car, data.Character driver, params int[] args )
		{
			type_ = type;
			if ( car != null ) {
				car_ = new CarRecord( CarRecord.Type.Entry, car, driver );
			}
			args_ = args;
			// The timestamp is taken when the record is made, even if stop_ later keeps it out of
			// the lists.
			date_ = main.AppData.GetTimeMillis();
		}
		public Record( RecordType type, params int[] args )
		{
			type_ = type;
			car_ = null;
			args_ = args;
			date_ = main.AppData.GetTimeMillis();
		}
	}
	
	/// <summary>Record kinds the screens ask for that History keeps no list of.</summary>
	public enum Type { Information = RecordType.End + 1, RaceEntry, CourseEntry, Ranking }
	/// <summary>
	/// End is the count of kinds that sizes records_. Inserting a kind before End shifts the
	/// indices of later kinds, and saved data is read back by list position, so older saves would
	/// then land in the wrong lists.
	/// </summary>
	public enum RecordType
	{
		Rank,
		Moving,
		Employ,
		LayOff,
		MakeCar,
		Build,
		Entry,
		Victory,
		Destroy,
		Sponsor,
		License,
		Research,
		Start,
		Friend,
		End
	}
}

}
