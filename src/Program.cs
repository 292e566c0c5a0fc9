using System;
using System.Windows.Forms;
using TorneLor.forms;

namespace TorneLor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // La ventana principal solo se abre cuando el usuario inició sesión.
            using (FrmLogin frmLogin = new FrmLogin())
            {
                if (frmLogin.ShowDialog() != DialogResult.OK) return;
                Application.Run(new FrmPrincipal(frmLogin.Usuario));
            }
        }
    }
}
