/*
 * Program entry point. It loads settings from the command line and then the registry into
 * AppConfig.Data, handles the help and patchregistry switches, and copies the remaining settings
 * into UIController.Default. When a platform, login and password are all present, it connects
 * without showing the window; otherwise it starts the WPF application.
 */
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;
using System.Security.Principal;
using System.Windows;

namespace ElraRix
{
	class Startup
	{
		/// <summary>
		/// WPF needs the entry thread to be a single-threaded apartment.
		/// </summary>
		[System.STAThreadAttribute()]
		static void Main(string[] args)
		{
			AppConfig.import(args);
			AppConfig.importRegistry();

			if (AppConfig.Data.ContainsKey("?") || AppConfig.Data.ContainsKey("help"))
			{
				MessageBox.Show("Options en ligne de commande :\r\n\r\n" +
				" /Platform=<url>\tAdresse d'accès vers la plateforme.\r\n \t\t(Ex : plateforme.sydano.example)\r\n\r\n" +
				" /Login=<login>\tIdentifiant de l'utiliseur.\r\n\r\n" +
				" /Password=<mdp>\tMot de passe de l'utilisateur.\r\n\r\n" +
				" /AutoMount=1\tRemontage auto du lecteur au redémarrage.\r\n\t\t(0 = Désactiver / 1 = Activer, actif par défaut)\r\n\r\n" +
				" /Drive=X\t\tLettre de lecteur à attribuer.\r\n \t\tSi la lettre est prise, l'opération échoue.\r\n\r\n" +
				" /Explore=1\tOuvre automatiquement l'explorateur Windows\r\n\t\tjuste après le montage du lecteur.\r\n\t\t(0 = Désactiver / 1 = Activer, actif par défaut)\r\n\r\n" +
				"Si les paramètres /Platform, /Login et /Password sont définis, l'interface graphique ne sera pas lancée. Seules les alertes pourront alors s'afficher."
				, "Aide SydaNo Drive", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
				return;
			}

			// Registry patching runs only for a process in the Administrators role; either way the
			// program exits without starting the UI.
			if (AppConfig.Data.ContainsKey("patchregistry"))
			{
				WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
				if (principal.IsInRole(WindowsBuiltInRole.Administrator))
				{
					UIController.PatchAdminRegistry();
				}
				return;
			}

			App app = new App();
			// Bit 0x01 records a platform, 0x02 a login and 0x04 a password. Only 0x07, all three,
			// triggers the silent connection below.
			int LoadedFlags = 0;
			if (AppConfig.Data.ContainsKey("platform"))
			{
				UIController.Default.Platform = AppConfig.Data["platform"];
				LoadedFlags |= 0x01;
			}
			if (AppConfig.Data.ContainsKey("login"))
			{
				UIController.Default.Login = AppConfig.Data["login"];
				LoadedFlags |= 0x02;
			}
			if (AppConfig.Data.ContainsKey("password"))
			{
				UIController.Default.Password = AppConfig.Data["password"];
				LoadedFlags |= 0x04;
			}
			// Only the first character of the value is used. IsMapped counts any drive in use, so
			// a letter already taken by a local or network drive ends the run with an error.
			if (AppConfig.Data.ContainsKey("drive") && AppConfig.Data["drive"].Length > 0)
			{
				UIController.Default.PreferedDrive = AppConfig.Data["drive"][0];
				if (DriveMount.IsMapped(UIController.Default.PreferedDrive))
				{
					UIController.showMessage("Le lecteur " + UIController.Default.PreferedDrive.ToString().ToUpperInvariant() + ": est déjà monté.\r\nOpération annulée.", "Erreur", MessageBoxImage.Error);
					return;
				}
			}
			// Only the exact value "0" turns these options off; any other value keeps the
			// defaults.
			if (AppConfig.Data.ContainsKey("explore") && AppConfig.Data["explore"] == "0")
			{
				UIController.Default.OpenExplorer = false;
			}
			if (AppConfig.Data.ContainsKey("automount") && AppConfig.Data["automount"] == "0")
			{
				UIController.Default.RememberRestart = false;
			}

			try
			{
				string fullName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
				// The executable name can carry the platform and, optionally, the login, as in
				// "SydaNo Drive plateforme.sydano.example user1.exe". These fill only fields
				// still blank after the arguments and registry.
				Regex r = new Regex("^SydaNo Drive ([a-zA-Z0-9.-]+)(?: (.+))?\\.exe$"); //on test d'ouvrir la session avec les params de l'exe
				Match m = r.Match(fullName);
				if (m.Success)
				{
					if (string.IsNullOrWhiteSpace(UIController.Default.Platform))
					{
						UIController.Default.Platform = m.Groups[1].Value;
						LoadedFlags |= 0x01;
					}
					if (string.IsNullOrWhiteSpace(UIController.Default.Login))
					{
						// An unmatched login group has an empty value. A name carrying only a
						// platform therefore leaves Login as an empty string and the login bit
						// unset.
						if (m.Groups.Count > 2 && m.Groups[2].Value.Length > 0)
						{
							UIController.Default.Login = m.Groups[2].Value;
							LoadedFlags |= 0x02;
						}
						else
						{
							UIController.Default.Login = "";
						}
					}
				}
			}
			catch (System.Exception)
			{
			}

			// Example: /Password on the command line plus an executable named with platform and
			// login gives 0x04 | 0x01 | 0x02 = 0x07. DoConnect(false) then runs and the window is
			// never shown.
			if (LoadedFlags == 0x07)
			{
				UIController.Default.DoConnect(false);
				return;
			}

			app.InitializeComponent();
			app.Run();
		}

	}
}
