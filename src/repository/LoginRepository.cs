using Newtonsoft.Json;
using TorneLor.models;
using System;
using System.Configuration;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace TorneLor.repository
{
    /// <summary>
    /// Signs a user in against the service whose address is the UrlLogin setting of App.config.
    /// </summary>
    public class LoginRepository
    {
        /// <summary>
        /// Posts {correo, password} as JSON and reads the reply. Returns null, after a message, when
        /// the service can't be reached or its reply can't be read.
        /// </summary>
        public LoginResponse Login(string correo, string passwordHash)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    string body = JsonConvert.SerializeObject(new { correo = correo, password = passwordHash });
                    string respuesta = client.UploadString(ConfigurationManager.AppSettings["UrlLogin"], body);
                    return JsonConvert.DeserializeObject<LoginResponse>(respuesta);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Error al conectar con el servicio de inicio de sesión");
                return null;
            }
        }
    }
}
