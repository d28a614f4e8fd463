/*
 * Entry point that allows one running instance per user account by holding a named mutex. It then
 * runs the application context on the Windows Forms message loop until the application exits.
 */
using Telrino.Client.Base;
using Telrino.Client.Printer;
using Telrino.Client.QubeVuMonitor;
using Telrino.Client.Scale;
using System;
using System.Reflection;
using System.Windows.Forms;
using Telrino.Client.PostalMeter;
using Telrino.Client.WebCam;
using HubCapp.API;
using System.Security.Cryptography.X509Certificates;

namespace Telrino.Client.ClientAgent
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            //The mutex name must be defined within the application!
            const string MutexName = "{4277D8E4-0588-4ADA-8CB2-0B8918413456}";
            // Adding the domain and user name to the fixed identifier makes the lock per user, so
            // different accounts on one machine can each run an instance.
            var mutexName = String.Format("{0}~{1}~{2}", Environment.UserDomainName, Environment.UserName, MutexName);
            using (var mutex = new System.Threading.Mutex(true, mutexName))
            {
                // With a zero timeout the wait fails at once when another process holds the mutex,
                // so the second instance shows a message and quits.
                if (mutex.WaitOne(TimeSpan.Zero, true) == false)
                {
                    MessageBox.Show(string.Format("{0} already running", Assembly.GetExecutingAssembly().GetName().Name));
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Application.Run blocks until Application.Exit is called, for example by the tray
                // menu's Exit. The context is disposed only after that.
                using (var context = new AppContext())
                {
                    Application.Run(context);
                }
            }
        }
    }
}
