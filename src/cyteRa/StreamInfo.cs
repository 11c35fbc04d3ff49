/*
 * Carries what Alert needs for one notification: service type, display text, thumbnail URI, page
 * id and timing.
 */
namespace cyteRa
{
    public class StreamInfo
    {
        public ALERT_TYPE type { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string thumbnail { get; set; }

        public string communityName { get; set; }
        public string liveAddress { get; set; }
        public int displayTime { get; set; }
        public string browserPath { get; set; }
        /// <summary>
        /// Seconds before Alert opens the page automatically; zero or less opens it immediately.
        /// </summary>
        public double delayTime { get; set; }
        public string background { get; set; }
        public string time { get; set; }
        public bool test = false;
    }
}
