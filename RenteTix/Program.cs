/*
 * Starts the application: it installs a handler for unhandled Windows Forms thread exceptions,
 * initialises the FileGdb, GDAL and OGR libraries and DotSpatial's GDAL link, then runs MainForm.
 * The handler logs the exception, shows the log file path and exits.
 */
using System;
using System.Windows.Forms;
using Zalbetro.Tools;
using OSGeo.GDAL;
using OSGeo.OGR;

namespace RenteTix
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {

            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

            Boot.InitFileGdbApi();
            Boot.InitGdal();
            // The OGR and GDAL drivers are registered before MainForm exists, so loaders started
            // from the form find them.
            Ogr.RegisterAll();
            Gdal.AllRegister();
            DotSpatialBoot.InitGdal();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }


        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            string err = "";
            // The finally block still shows the message and exits if logging throws; err then
            // stays empty.
            try
            {
                err = Logger.LogToFile(e.Exception);
            }
            finally
            {
                MessageBox.Show("Unhandled error has occured.  For more information, see file: " + Environment.NewLine + err);
                Application.Exit();
            }
        }
    }
}
