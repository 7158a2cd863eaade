/*
 * Holds the parameters of one delayed event and writes them to or reads them from a stream field
 * by field, in one fixed order.
 */
using UnityEngine;

using data;
using bririlin.unity;
using bririlin.unity.util;

namespace game
{
	//遅延実行して進行を変えたいところに使う
	public class DelayEvent
	{
		public int delayId_;
		public int line_;
		public int wait_;
		public int hour_;
		public int rideChara_;
		public int interval_;
		public string args_;
		public int[] argi_;


		/// <summary>
		/// Sets -1 for delayId_, hour_ and rideChara_ and leaves argi_ null; Deserialize overwrites
		/// every field.
		/// </summary>
		public DelayEvent()
		{
			delayId_ = -1;
			line_ = 0;
			wait_ = 0;
			hour_ = -1;
			rideChara_ = -1;
			args_ = string.Empty;
			interval_ = 0;
		}

		/// <summary>
		/// argi is copied into a new array, so later changes to the caller's array are not seen; a
		/// null argi leaves argi_ null. interval defaults to 20 here but is 0 in the parameterless
		/// constructor.
		/// </summary>
		public DelayEvent( int delayId, int line, int wait, int hour, int rideChara, string args, int[] argi, int interval = 20 )
		{
			delayId_ = delayId;
			line_ = line;
			wait_ = wait;
			hour_ = hour;
			rideChara_ = rideChara;
			interval_ = interval;
			args_ = args;
			argi_ = null;
			if ( argi != null )
			{
				argi_ = new int[argi.Length];
				//argiをargi_へコピー
				java.lang.JSystem.Arraycopy( argi, 0, argi_, 0, argi_.Length );
			}
		}

		public void Serialize( java.io.OutputStream stream )
		{
			// Order must match Deserialize; a null args_ is written as an empty string and a null
			// argi_ as length 0.
			StreamUtil.WriteInt( stream, delayId_ );
			StreamUtil.WriteInt( stream, line_ );
			StreamUtil.WriteInt( stream, wait_ );
			StreamUtil.WriteInt( stream, hour_ );
			StreamUtil.WriteInt( stream, rideChara_ );
			StreamUtil.WriteInt( stream, interval_ );
			StreamUtil.WriteString( stream, args_ == null ? string.Empty : args_ );
			if ( argi_ == null )
			{
				StreamUtil.WriteInt( stream, 0 );
			}
			else
			{
				StreamUtil.WriteInt( stream, argi_.Length );
				for ( int i = 0; i < argi_.Length; i++ )
				{
					StreamUtil.WriteInt( stream, argi_[i] );
				}
			}
		}

		public void Deserialize( java.io.InputStream stream )
		{
			delayId_ = StreamUtil.ReadInt( stream );
			line_ = StreamUtil.ReadInt( stream );
			wait_ = StreamUtil.ReadInt( stream );
			hour_ = StreamUtil.ReadInt( stream );
			rideChara_ = StreamUtil.ReadInt( stream );
			interval_ = StreamUtil.ReadInt( stream );
			args_ = StreamUtil.ReadString( stream );
			// Always allocates, so a null argi_ comes back as an empty array.
			argi_ = new int[StreamUtil.ReadInt( stream )];
			for ( int i = 0; i < argi_.Length; i++ )
			{
				argi_[i] = StreamUtil.ReadInt( stream );
			}
		}
	}
}
