using System;
using System.Linq;
using System.Windows.Forms;

namespace TorneLor.Tests
{
    /// <summary>
    /// A MessageBox is modal: this runs an action while a timer closes every modal form it opens,
    /// and tells how many were closed.
    /// </summary>
    internal static class Mensajes
    {
        public static int Cerrar(Action accion)
        {
            int cerrados = 0;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        form.Close();
                        cerrados++;
                    }
                };
                timer.Start();
                accion();
            }
            return cerrados;
        }
    }
}
