using game;
using main;

namespace form
{
	/// <summary>
	/// The grounds' clock and the reports of the work done there.
	/// </summary>
	public partial class GameForm
	{
		/// <summary>
		/// Moves the game clock on by ticks passes of the grounds, FRAME_TIME game seconds each
		/// (200 passes make a week, WEEK_SECOND seconds at 20 fps). Save slot 3 holds the time
		/// within the week; a full week carries into slot 2 (week), four weeks into slot 1
		/// (month) and twelve months into slot 0 (year). Every pass of a frame counts, so a
		/// sped-up frame runs the clock faster too.
		/// </summary>
		private void ProgressTime(int ticks, int frameCount)
		{
			int[] ints = apdat_.save_.ints;
			ints[3] += AppData.FRAME_TIME * ticks;
			while (ints[3] >= AppData.TIME_WEEK)
			{
				ints[3] -= AppData.TIME_WEEK;
				ints[2]++;
				if (ints[2] >= AppData.TIME_MONTH / AppData.TIME_WEEK)
				{
					ints[2] = 0;
					ints[1]++;
					if (ints[1] >= AppData.TIME_YEAR / AppData.TIME_MONTH)
					{
						ints[1] = 0;
						ints[0]++;
					}
				}
			}
		}

		/// <summary>
		/// A development task that came out large (bonus 1) makes the group's worker, the driver
		/// or else the first mechanic, cheer over its head; a small one (-1) passes quietly.
		/// </summary>
		private void DevelopBonus(Group group, int bonus)
		{
			if (bonus != 1)
			{
				return;
			}
			Human human = null;
			if (group.driver_ != -1)
			{
				human = apdat_.SearchHuman(group.driver_);
			}
			else if (group.mechanic_.Size() > 0)
			{
				human = apdat_.SearchHuman(((java.lang.JInteger)group.mechanic_.FirstElement()).IntValue());
			}
			if (human != null)
			{
				human.SetFukidashi(0x15, 20, 0, 0);
			}
		}
	}
}
