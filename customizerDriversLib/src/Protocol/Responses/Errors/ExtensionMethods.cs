using System;

namespace customizerDriversLib.Protocol.Responses.Errors
{
	/// <summary>
	/// Container for useful extension methods for ResponseErrors.
	/// </summary>
	public static class ExtensionMethods
	{
		public static int ToInt(this ResponseError enumItem)
		{
			return Convert.ToInt32(enumItem);
		}
	}
}
