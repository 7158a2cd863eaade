/*
 * Defines two exception types whose messages are fixed to "Data Error" and "Invalid Parameter".
 */
using System;

namespace SevenZip
{
	class DataErrorException : ApplicationException 
	{
		public DataErrorException(): base("Data Error") {}
	}

	class InvalidParamException : ApplicationException 
	{
		public InvalidParamException(): base("Invalid Parameter") {}
	}
}
