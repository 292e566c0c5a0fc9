/*
 * Holds the saved user name and PasswordHash, read from and written to the user file.
 */
namespace TorneLor.models
{
    public class UsuarioLogin
    {
        public string NameUser { get; set; }
        public string PasswordHash { get; set; }
    }
}
