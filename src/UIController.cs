/*
 * Drives a WPF login window that mounts a remote WebDAV share as a Windows network drive. The view
 * binds to the shared Default instance and learns of changes through PropertyChanged, mostly
 * raised on the UI thread by posting to SyncContext. presetData and DoConnect both probe the host
 * with doesExist first, and that probe leaves isHTTPS set to the scheme used for every later URL.
 * presetData then pulls the logo, cover and colours. DoConnect authenticates with ConnectRequest,
 * adjusts registry values, tries drive letters until one mounts, saves login and platform, and
 * closes Window. SyncContext must be assigned before anything posts to it.
 */
using System;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using Microsoft.Win32;
using System.Text;

namespace ElraRix
{
    class UIController : INotifyPropertyChanged
    {
        /// <summary>
        /// Built once when the type is initialised, from the entry assembly's version, and sent as
        /// the User-Agent on every request this class makes.
        /// </summary>
        public static string UserAgent = "SolvazaDAV / Assistant WebDAV Solvaza" + Assembly.GetEntryAssembly().GetName().Version.ToString() + " (Windows)";

        /// <summary>
        /// Created during static initialisation, so the constructor runs before Window and
        /// SyncContext are assigned; it uses neither.
        /// </summary>
        public static UIController Default { get; private set; } = new UIController();
        /// <summary>
        /// When non-null, showMessage shows its boxes owned by this window, and a successful
        /// DoConnect closes it.
        /// </summary>
        public static Window Window { get; set; } = null;
        public static SynchronizationContext SyncContext { get; set; } = null;

        // Détection automatique protocole HTTP/HTTPS
        protected bool isHTTPS = true;
        /// <summary>
        /// Holds only the host part, without a scheme; the scheme is rebuilt from isHTTPS, which
        /// doesExist leaves at true or false after its probe.
        /// </summary>
        protected string baseUrl = string.Empty;

        // Propriétés de l'entité
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// These DefaultValue attributes are metadata only; the real starting values are assigned
        /// in the constructor.
        /// </summary>
        [DefaultValue(null)]
        public BitmapImage Logo { get; protected set; }
        [DefaultValue(null)]
        public BitmapImage Cover { get; protected set; }
        [DefaultValue(false)]
        public bool ShowForm { get; protected set; }
        [DefaultValue("")]
        public string Platform { get; set; }
        [DefaultValue("")]
        public string Login { get; set; }
        [DefaultValue("")]
        public string Password { get; set; }
        [DefaultValue("#185AB4")]
        public string MasterColor { get; set; }
        [DefaultValue("#5e6168")]
        public string SecondaryColor { get; set; }
        [DefaultValue(false)]
        public bool DisposeRight { get; set; }
        /// <summary>
        /// Only a true value adds CONNECT_UPDATE_PROFILE to the mount flags; null and false both
        /// leave it out.
        /// </summary>
        [DefaultValue(null)]
        public bool? RememberRestart { get; set; }
        [DefaultValue(false)]
        public bool Connecting { get; protected set; }
        /// <summary>
        /// Snapshot of the free letters taken once at construction and never refreshed.
        /// </summary>
        public char[] Letters { get; }
        /// <summary>
        /// '\0' means no preference; otherwise DoConnect tries this letter before any other.
        /// </summary>
        public char PreferedDrive { get; set; }
        public bool OpenExplorer { get; set; }

        public UIController()
        {
            RememberRestart = true;
            // Pack URIs load the bundled images; presetData replaces them when the server supplies
            // its own.
            Logo = new BitmapImage(new Uri("pack://application:,,,/Resources/logo.png"));
            Cover = new BitmapImage(new Uri("pack://application:,,,/Resources/cover.jpg"));
            ShowForm = false;
            Platform = string.Empty;
            Login = string.Empty;
            Password = string.Empty;
            MasterColor = "#185AB4";
            SecondaryColor = "#5e6168";
            DisposeRight = false;
            RememberRestart = true;
            Connecting = false;
            // Copies the ArrayList into a char array in the same order. For example, free letters
            // D, E and Z give Letters [D, E, Z] and PreferedDrive Z; with no free letter the array
            // is empty and PreferedDrive is '\0'.
            ArrayList drives = DriveMount.GetFreeMapLetters();
            Letters = new char[drives.Count];
            ushort index = 0;
            foreach (char drive in drives)
            {
                Letters[index++] = drive;
            }
            PreferedDrive = index > 0 ? Letters[index - 1] : '\0';
            OpenExplorer = true;
        }

        // Raiser un événement neutre
        protected void OnPropertyChanged(string name)
        {
            // Raised on whatever thread calls it; the null check makes a call with no subscribers
            // a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // Vérifier que la plateforme est existante
        public bool doesExist(string baseUri)
        {
            // These ServicePointManager settings are process-wide, so they also apply to every
            // later request, not just this probe.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebRequest request;
            // Détecter automatiquement HTTPS en fallback
            try
            {
                // The scheme comes from isHTTPS. A host string that makes Create throw, such as
                // one containing spaces, ends the probe with false.
                if (isHTTPS)
                {
                    request = (HttpWebRequest)WebRequest.Create("https://" + baseUri + "/api/publicconfig");
                }
                else
                {
                    request = (HttpWebRequest)WebRequest.Create("http://" + baseUri + "/api/publicconfig");
                }
            }
            catch (Exception)
            {
                return false;
            }
            request.UserAgent = UserAgent;
            HttpWebResponse response = null;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                // A WebException for an HTTP error status still carries the response, so a 404 or
                // 500 answer is inspected too; network failures leave it null.
                response = (HttpWebResponse)e.Response;
            }
            // The host counts as a platform only when the response carries this version header,
            // whatever its status code.
            bool found = response != null && response.Headers["X-SydaNo-Version"] != null;
            response?.Close();
            if (found)
            {
                return true;
            }
            else if (isHTTPS)
            {
                // Idem HTTP plat
                isHTTPS = false;
                // Recurses at most once: the retry runs with isHTTPS false, so it cannot fall back
                // again. A host that answers only over HTTP returns true here and leaves isHTTPS
                // false for the caller.
                return doesExist(baseUri);
            }
            return false;
        }

        // Récupérer une image 
        protected Stream getImageStream(string url)
        {
            // Every failure, including thrown 4xx and 5xx responses, ends in null; the caller then
            // gives BitmapImage a null stream, which it catches.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.UserAgent = UIController.UserAgent;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.MovedPermanently || response.StatusCode == HttpStatusCode.Found)
                {
                    if (response.ContentType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
                    {
                        Stream stream = response.GetResponseStream();
                        // ContentLength is -1 when unknown, so Math.Max clamps the initial
                        // capacity to zero. Buffering into memory lets the network stream be
                        // closed before the image is decoded.
                        Stream memStream = new MemoryStream((int)Math.Max(response.ContentLength, 0));
                        stream.CopyTo(memStream);
                        stream.Close();
                        // Rewound so BitmapImage reads from the first byte rather than from the
                        // end left by CopyTo.
                        memStream.Position = 0;
                        return memStream;
                    }
                }
                // Reached only when the status or the content type was not accepted.
                response.Close();
            }
            catch (Exception) { }
            return null;
        }

        // Récupérer les données d'une plateforme précédemment connectée.
        public void presetData(string url, string username = null)
        {
            if (string.IsNullOrWhiteSpace(url)) return;
            // Reset so the probe starts with HTTPS again, even if an earlier probe fell back to
            // HTTP.
            isHTTPS = true;
            if (doesExist(url))
            {
                Platform = url;
                if (!string.IsNullOrWhiteSpace(username))
                {
                    Login = username;
                }
                baseUrl = url;
                string confurl = (isHTTPS ? "https://" : "http://") + baseUrl + "/";
                // The image downloads and GetConfig run synchronously on the calling thread; only
                // creating the BitmapImage objects and raising notifications is posted.
                Stream logoInput = getImageStream(confurl + "api/logo");
                Stream coverInput = getImageStream(confurl + "api/cover");
                GetConfig(confurl + "api/publicconfig");
                // Post returns at once, and the delegate runs later on the UI thread, where the
                // WPF image objects are created.
                SyncContext.Post(delegate (object sender)
                {
                    BitmapImage logo = new BitmapImage();
                    try
                    {
                        logo.BeginInit();
                        // A null stream from getImageStream makes EndInit throw; the catch keeps
                        // the bundled image.
                        logo.StreamSource = logoInput;
                        logo.EndInit();
                        Logo = logo;
                    }
                    catch (Exception) { }
                    BitmapImage cover = new BitmapImage();
                    try
                    {
                        cover.BeginInit();
                        cover.StreamSource = coverInput;
                        cover.EndInit();
                        Cover = cover;
                    }
                    catch (Exception) { }
                    // Notifications for Platform, Login and the colours set on the calling thread
                    // are raised here, after the images are ready.
                    OnPropertyChanged("Platform");
                    OnPropertyChanged("Login");
                    OnPropertyChanged("Logo");
                    OnPropertyChanged("Cover");
                    OnPropertyChanged("MasterColor");
                    OnPropertyChanged("SecondaryColor");
                    OnPropertyChanged("DisposeRight");
                }, null);
            }
        }

        // Réalise la requête d'authentification sur la plateforme
        protected string ConnectRequest(string url)
        {
            // Posts the JSON credentials to the auth URL. It returns the token from a 200 answer
            // and throws with a displayable message in every other case.
            HttpWebRequest authRequest = (HttpWebRequest)WebRequest.Create(url);
            authRequest.Method = "POST";
            authRequest.Accept = "application/json";
            authRequest.ContentType = "application/json";
            authRequest.UserAgent = UIController.UserAgent;
            authRequest.Headers.Add("Accept-Language", CultureInfo.CurrentUICulture.Name + ",en-US;q=0.6,en;q=0.4");
            Stream s = authRequest.GetRequestStream();
            // ToJson escapes both values, so for example a password a"b is sent as a\"b.
            string content = "{\"user\":\"" + ToJson(Login) + "\",\"password\":\"" + ToJson(Password) + "\"}";
            byte[] data = Encoding.UTF8.GetBytes(content);
            s.Write(data, 0, data.Length);
            HttpWebResponse response;
            try
            {
                response = authRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException e)
            {
                // No response at all means a network-level failure; the message keeps the
                // WebExceptionStatus in brackets.
                if (e.Response == null) throw new Exception(e.Message + " [" + e.Status + "]", e);
                response = e.Response as HttpWebResponse;
            }
            // Erreur de connexion
            if (response == null) throw new Exception("Impossible de joindre la plateforme distante suite à un problème réseau.\r\nMerci de vérifier votre connexion internet ou votre pare-feu.");
            // The body is read whatever the status, because error answers carry their message in
            // it.
            string answer = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();

            // ===== DEBUG : log de chaque étape vers un fichier temp =====
            try
            {
                // The password is logged only as asterisks of the same length. The regex below
                // replaces any "token" or "dav_key" value, so "token":"abc" is written as
                // "token":"***".
                string safePwd = string.IsNullOrEmpty(Password)
                    ? "(vide)"
                    : new string('*', Password.Length);
                string debugBody = "{\"user\":\"" + ToJson(Login) + "\",\"password\":\"" + safePwd + "\"}";
                string safeAnswer = Regex.Replace(answer, "(\"(?:token|dav_key)\":\")[^\"]+", "$1***");
                string logText =
                    "=== " + DateTime.Now.ToString("s") + " ===\r\n" +
                    "URL         : " + url + "\r\n" +
                    "User-Agent  : " + UIController.UserAgent + "\r\n" +
                    "Login brut  : '" + Login + "'\r\n" +
                    "Pwd (len)   : " + (Password == null ? 0 : Password.Length).ToString() + "\r\n" +
                    "Body envoyé : " + debugBody + "\r\n" +
                    "HTTP status : " + ((int)response.StatusCode).ToString() + " " + response.StatusCode.ToString() + "\r\n" +
                    "Réponse brute:\r\n" + safeAnswer + "\r\n\r\n";
                // Appends to a fixed file name in the user's temp folder, so entries from
                // successive attempts accumulate.
                System.IO.File.AppendAllText(
                    System.IO.Path.Combine(System.IO.Path.GetTempPath(), "solvaza_auth_debug.log"),
                    logText,
                    System.Text.Encoding.UTF8);
            }
            catch (Exception) { /* ne jamais faire échouer l'auth à cause du log */ }
            // ===== FIN DEBUG =====

            // Connexion réussie
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Takes the first "token" or "dav_key" string value found anywhere in the body.
                Regex reg = new Regex("\"(?:token|dav_key)\":\"([^\"]+)\"");
                Match m = reg.Match(answer);
                if (m.Success)
                {
                    string token = m.Groups[1].Value;
                    // The cookie is scoped to scheme and host only; the URL path is dropped.
                    Uri authUri = new Uri(url);
                    // Écriture du token dans l'application Shell (pour les DLL / appels externes)
                    // ATTENTION: le cookie ne passera que si l'URL des requêtes DLL == Host (pas de subdomain)
                    if (!DriveMount.SetCookie(authUri.Scheme + "://" + authUri.Host, "mso-token", token + ";Secure;HttpOnly;Expires=" + DateTime.Now.AddMonths(6).ToString("R")))
                    {
                        // Failing to store the cookie is not fatal; the token is still returned
                        // and mounting continues.
                        MessageBox.Show("Les informations d'authentification n'ont pas pu être sauvegardées sur la machine. Le lecteur a bien été connecté mais il est possible qu'une reconnexion soit nécessaire au prochain redémarrage.");
                    }
                    return token;
                }
            }
            else
            {
                Regex reg = new Regex("\"error\":\"([^\"]+)\"");
                Match m = reg.Match(answer);
                if (m.Success)
                {
                    throw new Exception(Regex.Unescape(m.Groups[1].Value));
                }
            }
            // Reached for a 200 answer without a token and for an error answer without an "error"
            // field.
            throw new Exception("Une erreur inconnue s'est produite lors de la connexion à la plateforme.");
        }

        private string ToJson(string text)
        {
            if (text == null || text.Length == 0) return "";
            string result = "";
            foreach (char ch in text)
            {
                switch (ch)
                {
                    case '"': result += "\\\""; break;
                    case '\\':
                    case '/': result += "\\" + ch; break;
                    case '\b': result += "\\b"; break;
                    case '\f': result += "\\f"; break;
                    case '\n': result += "\\n"; break;
                    case '\r': result += "\\r"; break;
                    case '\t': result += "\\t"; break;
                    default:
                        if (ch < 32) result += "\\u" + ((int)ch).ToString("X4"); else result += ch;
                        break;
                }
            }
            return result;
        }

        // Récupération des infos du serveur
        protected void GetConfig(string url)
        {
            // Failures are silent. Each property changes only when its key is found in a 200
            // answer, so missing keys keep the previous values.
            HttpWebRequest configRequest = (HttpWebRequest)WebRequest.Create(url);
            configRequest.Accept = "application/json";
            configRequest.UserAgent = UIController.UserAgent;
            configRequest.Headers.Add("Accept-Language", CultureInfo.CurrentUICulture.Name + ",en-US;q=0.6,en;q=0.4");
            HttpWebResponse response;
            try
            {
                response = configRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
            }
            if (response == null) return;
            string answer = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                Regex reg = new Regex("\"master_color\":\"([^\"]+)\"");
                Match m = reg.Match(answer);
                if (m.Success)
                {
                    MasterColor = m.Groups[1].Value;
                }
                reg = new Regex("\"secondary_color\":\"([^\"]+)\"");
                m = reg.Match(answer);
                if (m.Success)
                {
                    SecondaryColor = m.Groups[1].Value;
                }
                reg = new Regex("\"login_template\":\"([^\"]+)\"");
                m = reg.Match(answer);
                if (m.Success)
                {
                    // Only the exact value "right" sets DisposeRight; any other template value
                    // clears it.
                    DisposeRight = m.Groups[1].Value == "right";
                }
            }
        }

        // Évènement de passage à l'étape formulaire
        public void gotoLoginForm()
        {
            // Set at once; only the notification is posted to the UI thread.
            ShowForm = true;
            SyncContext.Post(delegate (object sender)
            {
                OnPropertyChanged("ShowForm");
            }, null);
        }

        // Se connecter !
        public void DoConnect(bool async = true)
        {
            // Sanity check
            if (Connecting) return;
            // The flag blocks a second run while one is in progress. It is set before validation,
            // so every early return below must clear it again.
            Connecting = true;
            if (string.IsNullOrWhiteSpace(Platform) || string.IsNullOrWhiteSpace(Login) || string.IsNullOrWhiteSpace(Password))
            {
                showMessage("Un ou plusieurs champs ne sont pas renseignés.\r\nMerci de les compléter et de réessayer.", "Champs incomplets", MessageBoxImage.Hand);
                Connecting = false;
                return;
            }
            Regex urlRegex = new Regex("^(?:https?://)?([^/\\?!&#]+)");
            Match m = urlRegex.Match(Platform);
            if (m.Success)
            {
                Platform = m.Groups[1].Value;
            }
            else
            {
                showMessage("Le nom de plateforme renseigné est invalide.\r\nMerci de vérifier qu'il n'y a pas eu de faute de frappe et que celà correspond à une plateforme active.", "Plateforme invalide", MessageBoxImage.Hand);
                Connecting = false;
                return;
            }
            // Raised on the calling thread before the worker starts; the worker raises it again
            // when it finishes.
            OnPropertyChanged("Connecting");
            // Network calls and the mount run on this worker thread. UI work reaches SyncContext
            // through Post or showMessage.
            Thread t = new Thread(delegate ()
            {
                isHTTPS = true;
                if (doesExist(Platform))
                {
                    baseUrl = Platform;
                    try
                    {
                        // Authentification
                        string confurl = (isHTTPS ? "https://" : "http://") + baseUrl + "/";
                        // The returned token is not used here. Any exception from auth through
                        // mounting jumps to the catch that shows its message.
                        ConnectRequest(confurl + "api/auth");

                        // Patch Registry
                        PatchRegistry();

                        // Mapping du lecteur réseau
                        ArrayList remainingDrives = DriveMount.GetFreeMapLetters();
                        // Reversed so letters are tried from the end of the free list. With free
                        // D, E, F and preference F the order is F, F, E, D, so the preferred
                        // letter can get a second round of attempts.
                        remainingDrives.Reverse();
                        char desiredDrive = '\0';
                        // Checked before the preferred letter is inserted, so having no free
                        // letter fails even when a preference is set.
                        if (remainingDrives.Count == 0) throw new Exception("Aucune lettre de lecteur n'est disponible pour monter le lecteur réseau.");
                        if (PreferedDrive != '\0')
                        {
                            remainingDrives.Insert(0, PreferedDrive);
                        }
                        // On tente 3 fois de suite par lettre en cas d'échec
                        uint connectFlags = DriveMount.CONNECT_INTERACTIVE | DriveMount.CONNECT_CMD_SAVECRED;
                        if (RememberRestart.HasValue)
                        {
                            if (RememberRestart.Value)
                            {
                                connectFlags |= DriveMount.CONNECT_UPDATE_PROFILE;
                            }
                        }
                        bool success = false;
                        // Starts non-zero so the first retry loop runs. It keeps the last failure
                        // code for the error message, and a success ends both loops.
                        uint connectResult = 1;
                        while (remainingDrives.Count > 0)
                        {
                            desiredDrive = (char)remainingDrives[0];
                            remainingDrives.RemoveAt(0);
                            string mountSource = confurl + "dav";
                            // Up to three attempts per letter; a zero result stops the attempts.
                            for (byte i = 0; connectResult != 0 && i < 3; i++)
                            {
                                connectResult = DriveMount.Connect(mountSource, desiredDrive, Login, Password, connectFlags);
                            }
                            if (connectResult == 0)
                            {
                                success = true;
                                break;
                            }
                        }
                        if (success == false)
                        {
                            throw new Exception("Impossible de monter le lecteur réseau:\r\n\r\n" + connectResult.ToString() + " " + DriveMount.GetErrorMessage((int)connectResult));
                        }

                        // Patch du label du lecteur dans l'explorateur (idéalement au moment du montage)
                        try
                        {
                            // A missing key anywhere in this chain makes OpenSubKey return null
                            // and the next call throw, which the outer catch swallows, so
                            // labelling never fails the connection.
                            RegistryKey mountsK = Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("Explorer").OpenSubKey("MountPoints2", true);
                            // Patch pour Windows 7
                            try
                            {
                                // The key name embeds the host and "@SSL" for HTTPS; for host h
                                // over HTTPS it is "##h@SSL#DavWWWRoot#dav". If opening fails, the
                                // catch creates the key instead.
                                RegistryKey davKey = mountsK.OpenSubKey("##" + Platform + (isHTTPS ? "@SSL" : "") + "#DavWWWRoot#dav", true);
                                davKey.SetValue("_LabelFromReg", Platform, RegistryValueKind.String);
                            }
                            catch (Exception) { mountsK.CreateSubKey("##" + Platform + (isHTTPS ? "@SSL" : "") + "#DavWWWRoot#dav", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue("_LabelFromReg", Platform, RegistryValueKind.String); }
                            // Patch pour Windows 8
                            try
                            {
                                // Same open-or-create step for the key name without "DavWWWRoot".
                                RegistryKey davKey = mountsK.OpenSubKey("##" + Platform + (isHTTPS ? "@SSL" : "") + "#dav", true);
                                davKey.SetValue("_LabelFromReg", Platform, RegistryValueKind.String);
                            }
                            catch (Exception) { mountsK.CreateSubKey("##" + Platform + (isHTTPS ? "@SSL" : "") + "#dav", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue("_LabelFromReg", Platform, RegistryValueKind.String); }
                        }
                        catch (Exception) { }

                        // Sauvegarde des credentials
                        AppConfig.set("login", Login);
                        // Stored through AppConfig only after a successful mount, so a failed
                        // attempt saves nothing.
                        AppConfig.set("platform", Platform);

                        // Starting "X:" as a process opens the mounted drive with the shell's
                        // default handler.
                        if (OpenExplorer)
                            Process.Start(desiredDrive + ":");

                        // Fermeture de la fenêtre
                        if (Window != null)
                        {
                            // Close is posted because the window belongs to the UI thread, not to
                            // this worker.
                            SyncContext.Post(delegate (object sender)
                            {
                                Window.Close();
                            }, null);
                        }
                    }
                    catch (Exception e)
                    {
                        // Every failure from auth, registry access or mounting is shown with its
                        // own message, and the flag is then reset below.
                        showMessage(e.Message, "Erreur", MessageBoxImage.Hand);
                    }
                }
                else
                {
                    // Reached when neither HTTPS nor HTTP returned the version header.
                    showMessage("Le nom de plateforme renseigné est invalide.\r\nMerci de vérifier qu'il n'y a pas eu de faute de frappe et que celà correspond à une plateforme active.", "Plateforme invalide", MessageBoxImage.Hand);
                }
                Connecting = false;
                OnPropertyChanged("Connecting");
            });
            t.Start();
            // With async false the caller blocks until the worker ends. Callbacks the worker
            // posted still run later, on the SyncContext thread.
            if (!async) t.Join();
        }

        // Correction de la Registry pour la machine (administrateur) : autorise le client WebDAV
        // à envoyer les identifiants en HTTP plat
        public static void PatchAdminRegistry()
        {
            // Writing under LocalMachine needs administrator rights; a denied or missing key is
            // ignored.
            try
            {
                RegistryKey regK = Registry.LocalMachine.OpenSubKey("SYSTEM").OpenSubKey("CurrentControlSet").OpenSubKey("Services").OpenSubKey("WebClient").OpenSubKey("Parameters", true);
                regK.SetValue("BasicAuthLevel", 2, RegistryValueKind.DWord);
            }
            catch (Exception) { }
        }

        // Correction de la Registry pour un utilisateur
        protected void PatchRegistry()
        {
            // Patch Registry => no dection
            try
            {
                // Sets AutoDetect to 0 under the user's Internet Settings key; a missing key or
                // denied write is ignored.
                RegistryKey regK = Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("Internet Settings", true);
                regK.SetValue("AutoDetect", 0, RegistryValueKind.DWord);
            }
            catch (Exception) { }
        }

        // Fonction globale de messagebox thread-safe
        public static void showMessage(string text, string caption, MessageBoxImage type)
        {
            // With a Window, the box is posted, owned by that window, and this call returns at
            // once. Without one, it shows on the calling thread and blocks until dismissed.
            if (Window != null)
            {
                SyncContext.Post(delegate (object sender)
                {
                    MessageBox.Show(Window, text, caption, MessageBoxButton.OK, type, MessageBoxResult.OK);
                }, null);
            }
            else
            {
                MessageBox.Show(text, caption, MessageBoxButton.OK, type, MessageBoxResult.OK);
            }
        }
    }
}
