/*
 * Carries one object of any type as event arguments; the constructor stores it, and Data reads or
 * replaces it.
 */
using System;
using System.Windows;

namespace TELDERIA.Server
{
    public class ServerEventArgs : EventArgs
    {

        object _data;

        public ServerEventArgs(object data)
        {
            Data = data;
        }


        public object Data
        {
            get { return _data; }
            set { _data = value; }
        }

    }
}
