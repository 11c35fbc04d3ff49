/*
 * Event data carrying four public string fields, all null until assigned.
 */
using System;

namespace LiveNicoAPIAlert.LiveNicoAPIs
{
    internal class LiveEventArgs:EventArgs
    {
        public String liveAddress;
        public String liveCommunity;
        public String liveUser;
        public String lineString;
    }
}
