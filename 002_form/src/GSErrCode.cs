/// <summary>
/// Result codes in the servers' replies (errorCode fields).
/// </summary>
public enum GSErrCode
{
	/// <summary>
	/// Each member's value is written out, so the numbers do not depend on member order; a value
	/// must match the code the servers put in errorCode.
	/// </summary>
	ERR_Success = 10000,
	ERR_Login_No_Exit_User = 10004,
	ERR_Login_NotAuthorizedAccount = 10015,
	ERR_Login_Client_Needs_Update = 10037,
	ERR_Please_Update_Game_Client_App = 10038,
	ERR_CanNotFindThreePlatformLogin = 10054,
	ERR_Login_Third_Platform_Check_Data_Failed = 10055,
	ERR_Admiral_Name_Not_Exist = 20010,
	ERR_Gift_Exchange_Repeat = 20020,
	ERR_ModifyCoinFailed = 20030,
	ERR_Pay_No_SDK = 20031,
	ERR_ZFB_Cert_Not_Valid = 20032,
	ERR_ZFB_TimeOut = 20033,
}
