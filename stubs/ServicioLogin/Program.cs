// Stand-in for the sign-in server, which can't be had here. It is not part of TorneLor: it only
// lets the program's sign-in run on this machine. It listens on 127.0.0.1 at the port it is given
// and checks each {correo, password} it receives against usuarios.txt ("correo|sha256|nombre").
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ServicioLogin
{
    class Program
    {
        static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "5080";
            string usuariosPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usuarios.txt");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("ServicioLogin escuchando en http://127.0.0.1:" + port + "/");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                object respuesta;
                try
                {
                    JObject solicitud;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        solicitud = JObject.Parse(reader.ReadToEnd());
                    }
                    respuesta = Login((string)solicitud["correo"], (string)solicitud["password"], File.ReadAllLines(usuariosPath, Encoding.UTF8));
                }
                catch (Exception)
                {
                    context.Response.StatusCode = 400;
                    respuesta = new { success = false, payload = (object)null };
                }

                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(respuesta));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The user's id is its line number in usuarios.txt; each success gets a fresh token.
        /// </summary>
        static object Login(string correo, string password, string[] usuarios)
        {
            for (int i = 0; i < usuarios.Length; i++)
            {
                string[] datos = usuarios[i].Split('|');
                if (datos.Length == 3 && string.Equals(datos[0], correo, StringComparison.OrdinalIgnoreCase) && datos[1] == password)
                {
                    return new { success = true, payload = new { id = (i + 1).ToString(), correo = datos[0], token = Guid.NewGuid().ToString("N"), nombre = datos[2] } };
                }
            }
            return new { success = false, payload = (object)null };
        }
    }
}
