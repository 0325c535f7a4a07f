/*
 * Wraps an exception as event arguments; the constructor stores it once, and the private setter
 * stops code outside the class from replacing it.
 */
namespace TELDERIA.Server.Wim
{
	using System;

	public class ExceptionEventArgs : EventArgs
	{
	#region Constructor

		#region ExceptionEventArgs
		public ExceptionEventArgs( Exception ex )
		{
			Exception = ex;
		}
		#endregion

	#endregion

	#region Properties

		#region Exception
		Exception m_Exception;
		public Exception Exception
		{
			get
			{
				return m_Exception;
			}
			
			private set
			{
				m_Exception = value;
			}
		}
		#endregion
	#endregion
	}
}
