using form;

namespace game.ui
{
	/// <summary>
	/// The SubForm window types that the grounds' popup panel opens, by what they show.
	/// </summary>
	public static class FormType
	{
		/// <summary>The building's info window; its building_ is the building looked at.</summary>
		public const int Building = SubForm.TYPE_BUILD_INFO;
		/// <summary>What the building can develop.</summary>
		public const int EBuildingDebelopList = SubForm.TYPE_BUILD_LIST;
		/// <summary>The garage tab: its cars, kits and parts, whose selection Paint and Lock act on.</summary>
		public const int EGarage = SubForm.TYPE_GARAGE_LIST;
		/// <summary>The garage opened at the car of page_.</summary>
		public const int EGarageCar = SubForm.TYPE_GARAGE;
		public const int EMakeCar = SubForm.TYPE_CREATE_CAR;
		public const int ETune = SubForm.TYPE_TUNE_MACHINE_LIST;
		public const int ETunePaint = SubForm.TYPE_CAR_COLOR_SELECT;
		public const int EStore_ = SubForm.TYPE_STORE;
		/// <summary>A group's info; value1_ is the group.</summary>
		public const int EGroup = SubForm.TYPE_GROUPINFO;
		/// <summary>The people who can be hired.</summary>
		public const int EEmploy = SubForm.TYPE_OFFERLIST;
		/// <summary>The members of group_, to let one go.</summary>
		public const int ELayoff = SubForm.TYPE_MEMBERLIST;
	}
}
