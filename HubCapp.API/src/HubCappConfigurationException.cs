using System;

namespace HubCapp.API
{
	/// <summary>
	/// Raised when the server url, licence key or client key is missing or not usable.
	/// </summary>
	public class HubCappConfigurationException : HubCappException
	{
		public HubCappConfigurationException(string message)
			: base(message)
		{
		}

		public HubCappConfigurationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
