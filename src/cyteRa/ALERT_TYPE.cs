/*
 * Lists the four alert sources that AlertLog uses to sort log entries.
 */
namespace cyteRa
{
    public enum ALERT_TYPE
    {
        NICONAMA, TWICAS, YOUTUBE, TWITTER
    }
}
