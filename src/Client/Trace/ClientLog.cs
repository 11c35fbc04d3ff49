/*
 * Offers a Write call taking a message and a LogLevel ranked 0 to 7, and Array2Str, which renders
 * an array's length followed by each element's runtime type, such as "(Length: 2, System.String,
 * System.Int32)".
 */
using System;

namespace Client.Trace
{
    internal static class Logger
    {
        public static void Write(String writeData, LogLevel logLevel)
        {
        }

        public enum LogLevel
        {
            L0_EMERG=0,
            L1_ALERT,
            L2_CRIT,
            L3_ERR,
            L4_WARNING,
            L5_NOTICE,
            L6_INFO,
            L7_DEBUG
        }
    }


    internal static class ObjectToTypeString
    {
        public static String Array2Str(object[] ObjectArray)
        {
            String tmp = "(Length: "+ObjectArray.Length;

            foreach(var item in ObjectArray)
            {
                tmp = tmp + ", " + item.GetType();
            }
            tmp = tmp + ")";
            return tmp;
        }
    }

    
}
