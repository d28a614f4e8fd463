using System;

namespace HubCapp.API
{
	/// <summary>
	/// Base of the errors this library raises about the gateway or its settings.
	/// </summary>
	public class HubCappException : Exception
	{
		public HubCappException(string message)
			: base(message)
		{
		}

		public HubCappException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
