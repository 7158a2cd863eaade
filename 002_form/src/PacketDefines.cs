/// <summary>
/// Networking vocabulary: the handler signature for received packets, numeric server result codes,
/// module ids, and opcodes for each request and its response.
/// </summary>
public delegate void HandlePacketDelegate(Packet p);

/// <summary>
/// Codes are not in numeric order; SUCCESS is 10000, and most codes sit in the 10000, 20000 and
/// 30000 ranges.
/// </summary>
public enum PacketErrorCode
{
	SUCCESS = 10000,
	UNKNOW = 10001,
	INVALID_CLIENT_PARAMETER = 10002,
	LOGIN_FAILED = 10003,
	INVALID_ACCOUNT = 10004,
	PLAYERLEVEL_LOWER = 20003,
	VERSION_NEED_UPDATE = 10037,
	PLAYER_IS_FORBIDDEN = 10015,
	ERROR_IS_BINDING_YET = 10053,
	ERROR_IS_BANED = 30030,
	ERROR_Server_IS_FULL = 30041,
}

public enum PacketModule
{
	Invalid = 0,
	Login = 1,
	Item = 2,
	Shop = 3,
	BluePrint = 4,
}

/// <summary>
/// Each request and its response share one value, which C# allows in an enum. Enum.ToString on such
/// a value may return either name, so opcodes should be compared by value, not by name.
/// </summary>
public enum PacketOpcode
{
	LOGIN_CHALLENGE_REQ = 24577,
	LOGIN_CHALLENGE_RES = 24577,
	LOGIN_PROOF_REQ = 24578,
	LOGIN_PROOF_RES = 24578,
	CONFORM_SERVER_REQ = 24579,
	CONFORM_SERVER_RES = 24579,
	USER_BINDING_REQ = 24580,
	USER_BINDING_RES = 24580,
	USER_UNBINDING_REQ = 24581,
	USER_UNBINDING_RES = 24581,
	CHANNEL_AND_VERSION_REQ = 24582,
	CHANNEL_AND_VERSION_RES = 24582,
	VERIFY_SESSION_REQ = 24583,
	VERIFY_SESSION_RES = 24583,
	/// <summary>
	/// OPEN_GAME uses 8, far below the 24577–24584 block of the other login-server opcodes.
	/// </summary>
	OPEN_GAME_REQ = 8,
	OPEN_GAME_RES = 8,
	ALL_GAME_BULLETIN_BOARD = 24584,
	C2GS_HEARTBEAT_REQ = 4103,
	GS2C_HEARTBEAT_RES = 4103,
	NETWORK_CHECK_CONNECT = 4096,
	C2GS_LOGIN_GAME_SERVER_REQ = 4098,
	GS2C_LOGIN_GAME_SERVER_RES = 4098,
	C2GS_RECONNECT_REQ = 4102,
	GS2C_RECONNECT_RES = 4102,
	Check_Player_Name_Res = 4104,
	/// <summary>
	/// Here the response name comes before the request name, but both are still 4104.
	/// </summary>
	Check_Player_Name_Req = 4104,
	C2GS_CREATE_ROLE_REQ = 4097,
	GS2C_CREATE_ROLE_RES = 4097,
	C2GS_OSS_GET_BUCKET_KEY_REQ = 8196,
	GS2C_OSS_GET_BUCKET_KEY_RES = 8196,
	C2GS_OSS_GET_BUCKET_REQ = 8194,
	GS2C_OSS_GET_BUCKET_RES = 8194,
	C2GS_OSS_PUT_BUCKET_REQ = 8193,
	GS2C_OSS_PUT_BUCKET_RES = 8193,
	C2GS_OSS_DEL_BUCKET_REQ = 8195,
	GS2C_OSS_DEL_BUCKET_RES = 8195,
	C2GS_OSS_NOTIFY_End_REQ = 8197,
	GS2C_OSS_NOTIFY_End_RES = 8197,
	/// <summary>
	/// Kick-out and multiple-login (4099) have no matching C2GS request, so they arrive from the
	/// server unprompted.
	/// </summary>
	GS2C_MANAGER_KICK_OUT = 20481,
	C2GS_RECHARGE_ADD_REQ = 9473,
	GS2C_RECHARGE_ADD_RES = 9473,
	C2GS_RECHARGE_UPDATE_STATE_REQ = 9474,
	GS2C_RECHARGE_UPDATE_STATE_RES = 9474,
	GS2C_MULTIPLE_LOGIN = 4099,
	PAY_ADD_ORDER_REQ = 12289,
	PAY_ADD_ORDER_RES = 12289,
	/// <summary>
	/// Only the response side is defined for this status value, and PAY_ORDER_CONFIRM_NOTIFY_REQ
	/// below only has the request side.
	/// </summary>
	PAY_ND_SEND_STATUS_RES = 12295,
	PAY_GETMEDAL_REQ = 8709,
	PAY_GETMEDAL_RES = 8709,
	C2GS_Get_Player_Pay_Info_Req = 8706,
	GS2C_Get_Player_Pay_Info_Res = 8706,
	PAY_ORDER_CONFIRM_NOTIFY_REQ = 8707,
	C2GS_Md_Log_Req = 8449,
	C2GS_Redeem_CODE_Exchange_REQ = 12296,
	GS2C_Redeem_CODE_Exchange_RES = 12296,
	C2GS_UpdateGameData_REQ = 8448,
	GS2C_UpdateGameData_RES = 8448,
	C2GS_Mail_Send_Req = 8960,
	C2GS_Mail_Delete_Req = 8961,
	C2GS_Mail_List_Req = 8963,
	C2GS_Mail_Read_Req = 8964,
	C2GS_Mail_Get_New_Num_Req = 8965,
	C2GS_Mail_Get_Item_Req = 8967,
	GS2C_Mail_Send_Res = 8960,
	GS2C_Mail_Delete_Res = 8961,
	GS2C_Mail_List_Res = 8963,
	GS2C_Mail_Read_Res = 8964,
	GS2C_Mail_Get_New_Num_Res = 8965,
	/// <summary>
	/// GS2C_Mail_Recv_Res (8966) has no C2GS counterpart, unlike the other mail opcodes.
	/// </summary>
	GS2C_Mail_Recv_Res = 8966,
	GS2C_Mail_Get_Item_Res = 8967,
	C2GS_Url_List_Req = 16641,
	GS2C_Url_List_Res = 16641,
}

public enum SGPacketOpcode
{
	C2S_Login = 257,
	S2C_Login = 257,
}
