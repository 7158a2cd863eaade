/// <summary>
/// Game-wide shared declarations: callbacks that receive a remaining countdown time or an uploaded
/// byte count, the enums for camps, countries, login steps, language, game state, gender and
/// device, and a subscriber contract whose handler takes an untyped argument array.
/// </summary>
public delegate void CDTimingDelegate(long remainTime);

public delegate void UploadStepDelegate(long _stepBytes);

public enum CampType
{
	/// <summary>
	/// CAMP_RANDOM is negative, so it never collides with the positive camp values.
	/// </summary>
	CAMP_RANDOM = -1,
	ALLIED_POWERS = 1,
	AXIS_POWSERS = 2,
	NEUTRAL = 3,
	UNLIMIT = 4,
}

public enum CountryID
{
	COUNTRY_ENGLAND = 800000001,
	COUNTRY_GERMANY = 800000002,
}

public enum ELoginState
{
	INI_GAME = 0,
	GET_SERVERLIST = 1,
	PLAY_MOVIE = 2,
	SERVER_LIST = 3,
	LOGIN_FINISHED = 4,
	CREATE_ROLE = 5,
	ENTERGAME = 6,
}

public enum FourierDirection
{
	/// <summary>
	/// Forward and Backward are +1 and -1, so the value can act directly as a sign multiplier.
	/// </summary>
	Forward = 1,
	Backward = -1,
}

public enum GameLanguage
{
	LANGUAGE_CN = 0,
	LANGUAGE_EN = 1,
	LANGUAGE_JP = 2,
	LANGUAGE_OTHER = 3,
}

public enum GameState
{
	GAME_STATE_INVALID = 0,
	GAME_STATE_LOGIN = 1,
	GAME_STATE_MAIN = 2,
	GAME_STATE_ROLE_CREATE = 3,
}

public enum PlayerGender
{
	GENDER_MALE = 1,
	GENDER_FEMALE = 2,
	GENDER_BOY = 3,
	GENDER_GIRL = 4,
}

public enum UserDeviceMode
{
	Android = 0,
	Apple = 1,
}

public interface ISubscriber
{
	System.Action<object[]> Handler { set; }

	void Unsubscribe();
}
