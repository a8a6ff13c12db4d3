using System;
using GaldeVik.Windows;

namespace GaldeVik.Example
{
    /// <summary>
    ///     Shows the sign-in dialog and prints what it hands back.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var form = new LoginForm();
            if (form.ShowDialog() == true)
            {
                Console.WriteLine("Site: " + form.UserUrl);
                Console.WriteLine("Redirect: " + form.UrlWithAuthenticationInfo);
            }
            else
            {
                Console.WriteLine("Sign-in was cancelled.");
            }
        }
    }
}
