/*
 * Holds a user's name and id as two string properties.
 */
using System.Runtime.Serialization.Json;

namespace cyteRa
{
    public class niconamaUserInfo
    {
        public string name { get; set; }
        public string id { get; set; }
    }
}
