/*
 * Stand-in for the host framework's event arguments with two or three values; the second of two may
 * be answered by the handler.
 */
using System;

namespace Torderel.Framework.EventModel
{
    public class ExtendedDataEventArgs<T1, T2> : EventArgs
    {
        public ExtendedDataEventArgs(T1 data1, T2 data2)
        {
            this.Data1 = data1;
            this.Data2 = data2;
        }

        public T1 Data1 { get; }

        public T2 Data2 { get; set; }
    }

    public class ExtendedDataEventArgs<T1, T2, T3> : EventArgs
    {
        public ExtendedDataEventArgs(T1 data1, T2 data2, T3 data3)
        {
            this.Data1 = data1;
            this.Data2 = data2;
            this.Data3 = data3;
        }

        public T1 Data1 { get; }

        public T2 Data2 { get; }

        public T3 Data3 { get; }
    }
}
