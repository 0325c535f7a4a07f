using System;

namespace TELDERIA.Server.Helpers
{
	/// <summary>
	/// Carries the Mpop cookie value without its name, plus the caller's state.
	/// </summary>
	public class ProviderCookieObtainedEventArgs : EventArgs
	{
		/// <summary>
		/// Кука.
		/// </summary>
		public string Cookie;
		/// <summary>
		/// UserState. передаётся в метод обращения.
		/// </summary>
		public object UserState;
	}
}
