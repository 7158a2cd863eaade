namespace system.form
{
	/// <summary>
	/// Touch ids of the system screens' buttons: FORM_SELECT is the select touch the screens
	/// answer with their touch values (the id the other screens' select rows use), LOGIN_BUTTON
	/// the account-link button, an id of its own.
	/// </summary>
	public class MyTouch
	{
		public enum Type
		{
			FORM_SELECT = 3,
			LOGIN_BUTTON = 911,
		}
	}
}
