using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using OpenERPClient;

namespace GartaZo
{
    static class Program
    {
        /// <summary>
        /// Exit codes returned by Main. Negative values come from this program, while a reply with
        /// three elements can pass through the server's own code.
        /// </summary>
        private const int InputParamInvalid = -1;
        private const int XmlNotLoad = -2;
        private const int OutputParamInvalid = -3;
        private const int UploadNotSend = -4;

        private const string OpenERPUser = "clouduser";
        private const string OpenERPSchema = "rpcdb";

        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]        
        static int Main(string[] cmdline)
        {
            OpenERPConnect oerp;
            object[] inParameters;
            object[] result;
            // Silent mode applies only when exactly five arguments are given and the fifth is
            // "-silent". Otherwise every message box is shown.
            bool isSilent = cmdline.Length == 5 && cmdline[4] == "-silent";

            try
            {
                if (cmdline.Length < 3)
                {
                    if (!isSilent)
                        AppShowMessage(string.Format(Resources.ErrorInvalidCmdLine, cmdline.Length), MessageBoxIcon.Warning);
                    return InputParamInvalid;
                }
                string passToken = "@Y2xvdWRwYXNz%";
                string passOerp = Encoding.UTF8.GetString(Convert.FromBase64String(passToken.Substring(1, passToken.Length - 2)));
                // The optional fourth argument is a host, with an optional port, and is always
                // reached over https.
                string urlServer = cmdline.Length > 3 ? string.Format("https://{0}", cmdline[3]) : "https://erp.example:8069";     
                var server = new XMLRPCClient(urlServer);
                if (server == null)
                {
                    if (!isSilent)
                        AppShowMessage(Resources.ErrorXMLNotLoad, MessageBoxIcon.Error);
                    return XmlNotLoad;
                }
                oerp = new OpenERPConnect(urlServer);
                oerp.Login(OpenERPUser, OpenERPSchema, passOerp);

                // A missing file still gets sent, with empty content, because FileToBase64 returns
                // an empty string for it.
                inParameters = new object[] { cmdline[0], cmdline[1], System.IO.Path.GetFileName(cmdline[2]), FileToBase64(cmdline[2]) };     
                result = (object[])oerp.Execute(Resources.OpenERPModelName, Resources.OpenERPMethodName, inParameters);        
             
                // The reply must hold at least a success flag and a message.
                if ((result == null) || (result.Length < 2))
                {
                    if (!isSilent)
                        MessageBox.Show(Resources.ErrorReceiveInfo, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return OutputParamInvalid;
                }

                //Versione con codici di errore
                int retCode;
                // An explicit third element becomes the exit code. Otherwise the flag maps to 0 or
                // UploadNotSend.
                if (result.Length == 3)
                    retCode = Convert.ToInt32(result[2]);
                else
                    retCode = ((bool)result[0]) ? 0 : UploadNotSend;
                if (!isSilent)
                    AppShowMessage((string)result[1], ((bool)result[0]) ? MessageBoxIcon.Information : MessageBoxIcon.Exclamation);

                return retCode;
            }
            catch (Exception ex)
            {               
                if (!isSilent)
                    AppShowMessage(string.Format(Resources.ErrorExceptionInfo, ex.Message), MessageBoxIcon.Error);

                // Any exception, including a reply whose elements are not bool or string, ends
                // with the same code as a failed upload.
                return UploadNotSend;
            }                      
        }

        private static DialogResult AppShowMessage(string message, MessageBoxIcon icon, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return MessageBox.Show(message, Application.ProductName, buttons, icon);
        }

        private static string FileToBase64(string pathFileName)
        {
            if (!File.Exists(pathFileName))
                return string.Empty;

            using (FileStream fs = new FileStream(pathFileName, FileMode.Open, FileAccess.Read))
            {
                byte[] imgBytes = new byte[fs.Length];
                fs.Read(imgBytes, 0, (int)fs.Length);
                fs.Close();
                return Convert.ToBase64String(imgBytes);
            }
        }

    }
}
