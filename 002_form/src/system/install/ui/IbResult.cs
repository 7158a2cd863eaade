/*
 * Pairs a response code with its message; IsSuccess is true only for code 0, RESPONSE_RESULT_OK.
 */
using java.lang;

namespace system.install.ui
{
	public class IbResult
	{
		private int response_;

		private string message_;

		public IbResult(int response, string message)
		{
			this.response_ = response;
			this.message_ = message;
		}

		public int GetResponse()
		{
			return this.response_;
		}

		public string GetMessage()
		{
			return this.message_;
		}

		public bool IsSuccess()
		{
			return this.response_ == 0;
		}

	}
}
