using System;

namespace TELDERIA.Server.Helpers
{
	/// <summary>
	/// Raised for any failure and carries only the state passed to ObtainCookie.
	/// </summary>
	public class ProviderCookieObtainingFailedEventArgs : EventArgs
	{
		/// <summary>
		/// UserState. передаётся в метод обращения.
		/// </summary>
		public object UserState;
	}
}
