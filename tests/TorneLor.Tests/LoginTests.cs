/*
 * Drives the sign-in form end to end. Entrar shows an FrmLogin, fills its e-mail and password
 * boxes by control name and clicks the enter button. Each test runs that inside Mensajes.Cerrar,
 * so any modal message box is closed and counted. The class fixture makes sure the login service
 * is listening before these tests run. A sign-in is judged by the form's DialogResult and Usuario
 * and by the user file that UsuarioRepository reads back.
 */
using System.Windows.Forms;
using TorneLor.forms;
using TorneLor.repository;
using Xunit;

namespace TorneLor.Tests
{
    public class LoginTests : IClassFixture<ServicioLoginFixture>
    {
        private const string Correo = "demo@tornelor.local";

        /// <summary>
        /// A null correo leaves the e-mail box as the form filled it itself, which the second
        /// sign-in in the first test relies on.
        /// </summary>
        private static FrmLogin Entrar(string correo, string password)
        {
            FrmLogin frmLogin = new FrmLogin();
            frmLogin.Show();
            if (correo != null) frmLogin.Controls["txtCorreo"].Text = correo;
            frmLogin.Controls["txtPassword"].Text = password;
            ((Button)frmLogin.Controls["btnEntrar"]).PerformClick();
            return frmLogin;
        }

        [Fact]
        public void ElUsuarioDemoEntraYQuedaRecordado()
        {
            FrmLogin frmLogin = null;
            // Zero closed modal forms means the sign-in showed no message box.
            Assert.Equal(0, Mensajes.Cerrar(() => frmLogin = Entrar(Correo, "Demo2026")));

            Assert.Equal(DialogResult.OK, frmLogin.DialogResult);
            Assert.Equal("Usuario Demo", frmLogin.Usuario.nombre);
            Assert.False(string.IsNullOrEmpty(frmLogin.Usuario.token));
            // After a good sign-in, the stored user file holds the e-mail used.
            Assert.Equal(Correo, new UsuarioRepository().ReadFileUser().NameUser);

            // The next start fills the e-mail, and an empty password signs in with the remembered hash.
            FrmLogin siguiente = null;
            Assert.Equal(0, Mensajes.Cerrar(() => siguiente = Entrar(null, "")));
            Assert.Equal(DialogResult.OK, siguiente.DialogResult);
            Assert.Equal("Usuario Demo", siguiente.Usuario.nombre);
        }

        [Fact]
        public void UnaContrasenaIncorrectaNoEntra()
        {
            // The repository is checked directly first, so a rejected password is confirmed apart
            // from the form.
            Assert.False(new LoginRepository().Login(Correo, "incorrecta").success);

            FrmLogin frmLogin = null;
            // Exactly one modal form is closed, the error box shown to the user.
            Assert.Equal(1, Mensajes.Cerrar(() => frmLogin = Entrar(Correo, "incorrecta")));
            Assert.NotEqual(DialogResult.OK, frmLogin.DialogResult);
            Assert.Null(frmLogin.Usuario);
            // A failed sign-in keeps the form open, so the test closes it itself.
            Assert.True(frmLogin.Visible);
            frmLogin.Close();
        }
    }
}
