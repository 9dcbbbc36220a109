/*
 * Describes a user account for JSON through Newtonsoft.Json. Each JsonProperty sets the serialized
 * key, such as 'Firstname' or 'Type_user', so the key stays the same even if the property is
 * renamed.
 */
using Newtonsoft.Json;

namespace WebBraranexPacking.Models
{
    public sealed class UserAccount
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Code")]
        public string Code { get; set; }

        [JsonProperty("Username")]
        public string Username { get; set; }

        [JsonProperty("Firstname")]
        public string Firstname { get; set; }

        [JsonProperty("Lastname")]
        public string Lastname { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("Status")]
        public string Status { get; set; }
        
        [JsonProperty("Type_user")]
        public string Type_user { get; set; }
        

    }
    
}
