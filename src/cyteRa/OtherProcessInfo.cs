/*
 * Data record for a selectable external process: type code and label, executable path, parameters.
 */
using System;

namespace cyteRa
{
    public class OtherProcessInfo
    {
        public Boolean select { get; set; }
        public int type { get; set; }
        public String typeText { get; set; }
        public String path { get; set; }
        public String param { get; set; }
    }
}
