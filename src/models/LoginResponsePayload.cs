/*
 * Holds the id, email, token and name returned in a login reply payload.
 */
namespace TorneLor.models
{
    public class LoginResponsePayload
    {
        public string id { get; set; }
        public string correo { get; set; }
        public string token { get; set; }
        public string nombre { get; set; }
    }
}
