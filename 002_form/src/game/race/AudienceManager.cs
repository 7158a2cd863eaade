using data;
using game.map;

namespace game.race
{
	/// <summary>
	/// The audience of a race course: one AudienceChip for each map cell whose chip is an
	/// audience piece, laid out like the map (map_[y][x]). Cars passing near an audience make its
	/// spots cheer with a speech bubble for a while.
	/// </summary>
	public class AudienceManager
	{
		/// <summary>People counted for each cheer level of an audience piece.</summary>
		private const int PEOPLE_PER_LEVEL = 100;
		/// <summary>Distance within which a car makes an audience cheer.</summary>
		private const int ATTENTION_RANGE = 100;
		/// <summary>Frames a speech bubble stays up.</summary>
		private const int FUKI_FRAMES = 40;

		private static AudienceManager instance_;

		public AudienceChip[][] map_ = new AudienceChip[0][];
		public int audienceTotal_;

		private AudienceManager()
		{
		}

		public static AudienceManager GetInstance()
		{
			if (instance_ == null) {
				instance_ = new AudienceManager();
			}
			return instance_;
		}

		/// <summary>
		/// Builds the audience of map, dropping the one of the earlier race.
		/// </summary>
		public void Create(Map map)
		{
			audienceTotal_ = 0;
			map_ = new AudienceChip[map.mapchips_.Length][];
			for (int y = 0; y < map.mapchips_.Length; y++) {
				map_[y] = new AudienceChip[map.mapchips_[y].Length];
				for (int x = 0; x < map.mapchips_[y].Length; x++) {
					MapChip[] layers = map.mapchips_[y][x];
					if (layers == null) {
						continue;
					}
					foreach (MapChip chip in layers) {
						if (chip == null || chip.GetModel() == null || !chip.GetModel().Check(ChipModel.FLAG_AUDIENCE)) {
							continue;
						}
						int level = chip.GetModel().GetAttentionLevel(chip.GetFrame());
						AudienceChip ac = new AudienceChip(chip, x, y, level);
						map_[y][x] = ac;
						// A piece over several cells is counted once, at its origin cell.
						if (!ac.IsChild) {
							audienceTotal_ += level * PEOPLE_PER_LEVEL;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Advances the speech bubbles; a bubble goes down after FUKI_FRAMES frames.
		/// </summary>
		public void Update()
		{
			foreach (AudienceChip[] row in map_) {
				foreach (AudienceChip ac in row) {
					if (ac == null || ac.Spots == null) {
						continue;
					}
					foreach (AudienceSpot sp in ac.Spots) {
						if (sp.fukiId_ == -1) {
							continue;
						}
						sp.fukiFrame_++;
						if (sp.fukiFrame_ >= FUKI_FRAMES) {
							sp.fukiId_ = -1;
							sp.fukiFrame_ = 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// The audience near human cheers it; the car the camera follows gets the bigger bubble
		/// (1), any other car the plain one (0). A bubble already up is left running.
		/// </summary>
		public void Attention(Human human, bool focus)
		{
			foreach (AudienceChip[] row in map_) {
				foreach (AudienceChip ac in row) {
					if (ac == null || ac.Spots == null) {
						continue;
					}
					float dx = ac.X - human.x_;
					float dy = ac.Y - human.y_;
					if (dx * dx + dy * dy >= ATTENTION_RANGE * ATTENTION_RANGE) {
						continue;
					}
					foreach (AudienceSpot sp in ac.Spots) {
						if (sp.fukiId_ != -1) {
							continue;
						}
						sp.fukiId_ = focus ? 1 : 0;
						sp.fukiFrame_ = 0;
					}
				}
			}
		}
	}
}
