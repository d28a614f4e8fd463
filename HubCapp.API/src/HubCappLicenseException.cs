/*
 * Signals a licence failure; only code in this assembly can construct it.
 */
using System;

namespace HubCapp.API
{
	public class HubCappLicenseException : Exception
	{
		internal HubCappLicenseException(string message)
			: base(message)
		{
		}
	}
}
