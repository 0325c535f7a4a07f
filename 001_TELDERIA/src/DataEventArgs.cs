/*
 * Carries one value of any type as event arguments, settable only through the constructor.
 */
using System;

namespace TELDERIA {
	public class DataEventArgs<T> : EventArgs {

		public DataEventArgs(T data) {
			Data = data;
		}

		private T data;

		public T Data {
			get {
				return data;
			}
		 private set {
				data = value;
			}
		}
	}
}
