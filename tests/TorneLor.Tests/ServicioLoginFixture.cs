/*
 * Makes sure a login service listens on the port taken from the UrlLogin setting before the login
 * tests run. If a TCP connection there succeeds, nothing is started. Otherwise it launches
 * ServicioLogin.exe under mono from the test output folder and polls until the port answers.
 * Dispose kills only a process this fixture started. The assembly attribute makes all tests run
 * one at a time.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorneLor.Tests
{
    /// <summary>
    /// Starts the sign-in stand-in (stubs/ServicioLogin) on the port of the program's UrlLogin
    /// setting, unless one is listening there already.
    /// </summary>
    public class ServicioLoginFixture : IDisposable
    {
        private readonly Process servicio;

        public ServicioLoginFixture()
        {
            int port = new Uri(ConfigurationManager.AppSettings["UrlLogin"]).Port;
            if (Escucha(port)) return;
            servicio = Process.Start(new ProcessStartInfo("mono", "ServicioLogin.exe " + port)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
            });
            // This polls up to 100 times at 100 ms, about 10 seconds in all, and the constructor
            // returns even if the port never opens.
            for (int i = 0; i < 100 && !Escucha(port); i++) Thread.Sleep(100);
        }

        private static bool Escucha(int port)
        {
            try
            {
                // A completed connection counts as listening, and it is closed at once.
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (servicio != null && !servicio.HasExited) servicio.Kill();
        }
    }
}
