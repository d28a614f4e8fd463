/*
 * Marks methods as handlers, optionally under an alias; a method can carry several.
 */
using System;

namespace HubCapp.API
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class HubCappHandlerAttribute : Attribute
	{
		public string Alias { get; set; }
	}
}
