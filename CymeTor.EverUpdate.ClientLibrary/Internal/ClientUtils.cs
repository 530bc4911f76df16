/*
 * Static helpers for the update client. GetConfig clears the Config singleton and refills it from
 * config.exl (an XML array of entries) or config.bin (binary, with ConfigBinder limiting the
 * readable types), then adds any prefixed app settings that the file lacks. SaveConfig writes the
 * same two formats back. Other helpers build random temp and backup folder names, queue
 * reboot-time file moves and a RunOnce command in the registry, copy streams to files, read and
 * write manifest.xml, force a reboot, and point web service proxies at configured addresses. Code
 * reading Config.Instance keys such as BackupRoot or EUService.* sees an empty store until
 * GetConfig has run.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using System.Configuration.Install;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.ComponentModel;
using CymeTor.EverUpdate.Client;

using Microsoft.Win32;
using CymeTor.Common.Util;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client.Internal {
	[LicenseProvider(typeof(Xheo.Licensing.ExtendedLicenseProvider))]
	public class ClientUtils
	{
		static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		// One generator for every call: a new Random per call is seeded from the clock, so calls in
		// quick succession would give the same names.
		static readonly Random rand = new Random();

		[DllImport("kernel32.dll", ExactSpelling=true)]
		internal static extern IntPtr GetCurrentProcess();
		[DllImport("advapi32.dll", SetLastError=true, ExactSpelling=true)]
		internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);
		[DllImport("advapi32.dll", SetLastError=true)]
		internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);
		/// <summary>
		/// Pack=1 keeps the three fields adjacent, forming a privilege set with exactly one LUID
		/// entry; Count must stay 1.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct TokPriv1Luid{
			public int Count;
			public long Luid;
			public int Attr;
		}
		[DllImport("advapi32.dll", SetLastError=true, ExactSpelling=true)]
		internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall,
			ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);

		[DllImport("user32.dll", SetLastError=true, ExactSpelling=true)]
		internal static extern bool ExitWindowsEx(int flg, int rea);

		/// <summary>
		/// Win32 flag values; the EWX flags are ORed together, so Shutdown passes 0x2 | 0x4 = 0x6.
		/// </summary>
		internal const int SE_PRIVILEGE_ENABLED = 0x0002;
		internal const int TOKEN_QUERY = 0x00000008;
		internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
		internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
		internal const int EWX_LOGOFF=0x00000000;
		internal const int EWX_SHUTDOWN=0x00000001;
		internal const int EWX_REBOOT=0x00000002;
		internal const int EWX_FORCE=0x00000004;
		internal const int EWX_POWEROFF=0x00000008;
		internal const int EWX_FORCEIFHUNG=0x00000010;


		public ClientUtils()
		{
		}

		/// <summary>
		/// Relative names resolve against the current working directory, and config.exl wins when
		/// both files are present.
		/// </summary>
		public static Config GetConfig() {
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			if (File.Exists("config.exl")) {
				return GetConfig("config.exl");
			} else if (File.Exists("config.bin")) {
				return GetConfig("config.bin");
			} else {
				throw new UpdateException("Config file not found");
			}
		}
		public static Config GetConfig(string configFile) {
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			Stream myFile = null;
			// The singleton is cleared and refilled from either form, so Config.Instance and the
			// returned object are the same.
			Config myConfig = Config.Instance;
			// Clearing first removes keys from an earlier load; if loading then fails, the
			// singleton is left empty or partly filled.
			myConfig.Clear();
			try {
				// Only the ".exl" suffix selects XML; every other name, not only ".bin", is read
				// as binary.
				if (configFile.EndsWith(".exl")) {
					XmlSerializer serializer = new XmlSerializer(typeof(System.Collections.DictionaryEntry[]));
					myFile = File.Open(configFile, FileMode.Open, FileAccess.Read);
					DictionaryEntry[] entries = (DictionaryEntry[]) serializer.Deserialize(myFile);
					myFile.Close();
					
					for (int i=0; i<entries.Length; i++) {
						// A duplicate key makes Add throw, which reaches the caller as an
						// UpdateException.
						myConfig.Add((string) entries[i].Key, entries[i].Value);
					}
				} else {
					myFile = File.Open(configFile, FileMode.Open, FileAccess.Read);
					BinaryFormatter bf = new BinaryFormatter();
					bf.Binder = new ConfigBinder();
					// The deserialized Config is only a source; its entries are copied into the
					// singleton so existing references to Instance stay valid.
					foreach (DictionaryEntry entry in (Config) bf.Deserialize(myFile)) {
						myConfig.Add((string) entry.Key, entry.Value);
					}
				}
			} catch (Exception e) {
				// myFile is still null if File.Open threw, so the resulting exception from Close
				// is swallowed here and again in finally.
				try {
					myFile.Close();
				} catch (Exception) {}
				throw new UpdateException("Exception while loading config space", e);
			} finally {
				try {
					myFile.Close();
				} catch (Exception) {}
			}
			
			// Settings fill only keys the file lacks, so a value in the file always wins over the
			// app setting.
			string[] appSettings = CymeTor.Common.Util.Config.GetConfigAppSettings();
			
			foreach (string setting in appSettings) {
				if (setting.StartsWith("CymeTor.EverUpdate.Client.")) {
					// For example "CymeTor.EverUpdate.Client.BackupRoot" becomes the key
					// "BackupRoot".
					string key = setting.Substring("CymeTor.EverUpdate.Client.".Length);
					if (!myConfig.Contains(key)) {
						String value = CymeTor.Common.Util.Config.GetConfigSetting(setting);
						// The type is guessed from the text: "True" or "FALSE" give booleans; text
						// with a dot parses as an invariant decimal ("1.5" gives 1.5m, "1.2.3"
						// stays a string); other text tries int ("42" gives 42, while "abc" or
						// "99999999999" stay strings).
						if (value.ToLower().Equals("true")) {
							myConfig.Add(key, true);
						} else if (value.ToLower().Equals("false")) {
							myConfig.Add(key, false);
						} else if (value.IndexOf(".") >= 0) {
							try {
								decimal dValue = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
								myConfig.Add(key, dValue);
							} catch (Exception) {
								myConfig.Add(key, value);
							}
						} else {
							try {
								int iValue = int.Parse(value);
								myConfig.Add(key, iValue);
							} catch (Exception) {
								myConfig.Add(key, value);
							}
						}
					}
				}
			}
			return myConfig;
		}
		/// <summary>
		/// Saving to config.exl only when it already exists keeps a store loaded from XML in XML;
		/// otherwise config.bin is written.
		/// </summary>
		public static void SaveConfig(Config config) {
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			try {
				if (File.Exists("config.exl")) {
					SaveConfig(config, "config.exl");
				} else {
					SaveConfig(config, "config.bin");
				}
			} catch (Exception e) {
				throw new UpdateException("Exception while saving config space", e);
			}
		}
		public static void SaveConfig(Config config, string path) {
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			Stream myFile = null;
			try {
				if (path.EndsWith(".exl")) {
					// The array is sized from Count and filled in enumeration order.
					DictionaryEntry[] entries = new DictionaryEntry[config.Count];
					IDictionaryEnumerator enumerator = config.GetEnumerator();
					int count = 0;
					while (enumerator.MoveNext()) {
						DictionaryEntry de = enumerator.Entry;
						entries[count++] = de;
					}
					
					XmlSerializer serializer = new XmlSerializer(typeof(DictionaryEntry[]));
					myFile = File.Open(path, FileMode.Create, FileAccess.Write);
					serializer.Serialize(myFile, entries);
					myFile.Close();
				} else {
					// Create truncates, so a shorter save leaves none of the old file's bytes.
					myFile = File.Open(path, FileMode.Create, FileAccess.Write);
					BinaryFormatter bf = new BinaryFormatter();
					// The whole dictionary is written; the license fields are NonSerialized and
					// are left out.
					bf.Serialize(myFile, config);
				}
			} catch (Exception e) {
				try {
					myFile.Close();
				} catch (Exception) {}
				throw new UpdateException("Exception while saving config space to " + path, e);
			} finally {
				try {
					myFile.Close();
				} catch (Exception) {}
			}
		}

		/// <summary>
		/// Restricts the types that may be read from a binary config file
		/// </summary>
		private sealed class ConfigBinder : System.Runtime.Serialization.SerializationBinder
		{
			/// <summary>
			/// Array types are reduced to their element type, so "System.Int32[]" is checked as
			/// Int32 and accepted. Allowed are types from Config's own assembly, primitives,
			/// object, string, decimal, DateTime and Hashtable; a name Type.GetType cannot resolve
			/// gives null and is refused too.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(Assembly.CreateQualifiedName(assemblyName, typeName));
				Type element = type;
				while (element != null && element.IsArray) {
					element = element.GetElementType();
				}
				if (element == null || !(element.Assembly == typeof(Config).Assembly || element.IsPrimitive
					|| element == typeof(object) || element == typeof(string) || element == typeof(decimal)
					|| element == typeof(DateTime) || element == typeof(Hashtable))) {
					throw new System.Runtime.Serialization.SerializationException("Type not allowed in config file: " + typeName);
				}
				return type;
			}
		}



		/// <summary>
		/// Creates a random, existing directory in the systems temp folder
		/// </summary>
		/// <returns>The full path of a temp directory</returns>
		public static string CreateRandomTempDir() 
		{
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			// Three random bytes such as 0A FF 03 give "tmp0AFF03"; an existing folder with that
			// name is reused without error.
			string myTempDir = "tmp";
			string rootDir = Path.GetTempPath();
			byte[] randomBytes = new byte[3];
			rand.NextBytes(randomBytes);
			foreach (byte randByte in randomBytes) {
				// "x2" pads each byte to two digits, so the name is 6 hex characters after "tmp".
				myTempDir += randByte.ToString("x2").ToUpper();
			}
			
			rootDir = Path.Combine(rootDir, myTempDir);
			if (!Directory.Exists(rootDir)) {
				Directory.CreateDirectory(rootDir);
			}
			return rootDir;
		}

		/// <summary>
		/// Gets the path of a directory in which the uninstaller information and backup will be stored
		/// </summary>
		public static string GetBackupDir() 
		{
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			// An entry assembly named Setup yields, for example, "$SetupUninstall1A2B3C4D"; the
			// path is only built, never created.
			string myDirName = "$" + GetExecutableName() + "Uninstall";
			string backupDir;
			
			// A missing or empty BackupRoot falls back to the current directory.
			if (Config.Instance["BackupRoot"] != null && Config.Instance["BackupRoot"].ToString().Length != 0) {
				backupDir = Config.Instance["BackupRoot"].ToString();
			} else {
				backupDir = Environment.CurrentDirectory;
			}

			myDirName += GetRandomBytesAsHexString(4);

			backupDir = Path.Combine(backupDir, myDirName);
			return backupDir;
		}



		/// <summary>
		/// Returns numBytes random bytes as hex in a string format, for example, 4 bytes could be 0AE9538F
		/// </summary>
		/// <param name="numBytes">the number of bytes to generate</param>
		public static string GetRandomBytesAsHexString(int numBytes) 
		{
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			// Zero gives an empty string; a negative count makes the array allocation throw.
			byte[] randomBytes = new byte[numBytes];
			rand.NextBytes(randomBytes);
			string returnStr = "";
			foreach (byte randByte in randomBytes) {
				returnStr += randByte.ToString("x2").ToUpper();
			}
			return returnStr;
		}

		/// <summary>
		/// Returns the simple name of the entry assembly, or "everupdate" if it 
		/// cannot be determined.
		/// </summary>
		public static string GetExecutableName() 
		{
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			string retName;
			try {
				retName = Assembly.GetEntryAssembly().FullName.Split(',')[0];
			} catch (Exception) {
				retName = "everupdate";
			}
			return retName;
		}

		/// <summary>
		/// Adds an entry into the PendingFileRenameOperations so that on Windows 
		/// reboot the system will move files in any locations while performing 
		/// the listed operation. Pleae read the help on this entry for complete details.
		/// </summary>
		public static void AddFileRenameRegEntry(string fromName, string toName) 
		{
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			RegistryKey MachineSection = Registry.LocalMachine;
			RegistryKey SessionManagerSubKey = MachineSection.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager",true);
			// Each move is appended as a pair, source first and destination second, after any
			// operations already queued; a missing value starts from an empty list.
			String[] currPendingRenameOperations = (String[])SessionManagerSubKey.GetValue("PendingFileRenameOperations");
			if (currPendingRenameOperations == null) {
				currPendingRenameOperations = new String[0];
			}
			
			ArrayList PendingRenameOperationsList = new ArrayList(currPendingRenameOperations);
			PendingRenameOperationsList.Add(@"\??\" + fromName);
			PendingRenameOperationsList.Add(@"!\??\" + toName);
			
			SessionManagerSubKey.SetValue("PendingFileRenameOperations", PendingRenameOperationsList.ToArray(typeof(string)));
			SessionManagerSubKey.Close();
		}

		/// <summary>
		/// Removes a pair that AddFileRenameRegEntry queued; the other entries stay.
		/// </summary>
		public static void RemoveFileRenameRegEntry(string fromName, string toName) 
		{
			// Only pairs that start at even indexes are compared, matching how
			// AddFileRenameRegEntry appends them, and only the first matching pair is removed. The
			// value is written back even when nothing matched.
			RegistryKey SessionManagerSubKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager",true);
			ArrayList PendingRenameOperationsList = new ArrayList((String[])SessionManagerSubKey.GetValue("PendingFileRenameOperations", new String[0]));
			for (int i = 0; i + 1 < PendingRenameOperationsList.Count; i += 2) {
				if (PendingRenameOperationsList[i].Equals(@"\??\" + fromName) && PendingRenameOperationsList[i+1].Equals(@"!\??\" + toName)) {
					PendingRenameOperationsList.RemoveRange(i, 2);
					break;
				}
			}
			SessionManagerSubKey.SetValue("PendingFileRenameOperations", PendingRenameOperationsList.ToArray(typeof(string)));
			SessionManagerSubKey.Close();
		}

		/// <summary>
		/// Adds an entry in the RunOnce section of the registry, to call the locked
		/// file installer BAT file on reboot.
		/// </summary>
		public static void AddLockedFileInstallerRegEntry(string installLog) 
		{
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			RegistryKey MachineSection = Registry.LocalMachine;
			RegistryKey RunOnceSubKey = MachineSection.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
			// The value name is fixed, so each call replaces the previous command. It quotes the
			// batch file in the current directory and then the log path.
			RunOnceSubKey.SetValue("EverUpdateLockedFileInstaller",
				"\"" + Environment.CurrentDirectory + "\\eupostinstall.bat" + "\" \"" + installLog + "\"");
		}

		/// <summary>
		/// Copies exactly stream.Length bytes in 10000-byte blocks, counting down by each read's
		/// size; FileMode.Create truncates any existing file at path.
		/// </summary>
		public static void WriteToFile(string path, Stream stream) 
		{
			if (log.IsDebugEnabled) { log.Debug("Shutdown"); }
			
			FileStream fileReturn = new FileStream(path, FileMode.Create);
			BinaryWriter binReturn = new BinaryWriter(fileReturn);
			try {
				byte[] data = new byte[10000];
				long streamLength = stream.Length;
				while(streamLength > 0) {
					int n = stream.Read(data, 0, data.Length);
					binReturn.Write(data, 0, n);
					streamLength -= n;						
				}
			} finally {
				binReturn.Close();
				fileReturn.Close();
			}
		}

		public static Manifest[] DeSerializeManifests(string path) 
		{
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			Stream myFile = null;
			XmlSerializer serializer = new XmlSerializer(typeof(ManifestListWrapper)); 
			// path names a folder; opening happens before the try, so an open failure propagates
			// without touching the serializer.
			myFile = File.Open(path + "/manifest.xml", FileMode.Open, FileAccess.Read);
			ManifestListWrapper wrapper;
			try {
				wrapper = (ManifestListWrapper) serializer.Deserialize(myFile);
			} finally {
				myFile.Close();
			}
			// The wrapper keeps an untyped list, which is converted to a typed array here.
			return (Manifest[])wrapper.ManifestList.ToArray(typeof(Manifest));
		}

		public static void SerializeManifests(string path, Manifest[] manifestList) 
		{
			if (log.IsDebugEnabled) { log.Debug("Shutdown"); }
			
			Stream myFile = null;
			ManifestListWrapper wrapper = new ManifestListWrapper(manifestList);
			XmlSerializer serializer = new XmlSerializer(typeof(ManifestListWrapper)); 
			myFile = File.Open(path + "/manifest.xml", FileMode.Create, FileAccess.Write);
			serializer.Serialize(myFile, wrapper);
			myFile.Close();
		}

		/// <summary>
		/// ExitWindowsEx needs SeShutdownPrivilege enabled on the process token for reboot or
		/// shutdown, so the token is opened with adjust and query rights, the privilege's LUID is
		/// looked up into tp, and the one-entry set is applied before the exit call.
		/// </summary>
		private void DoExitWindowsEx(int flg)
		{
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			TokPriv1Luid tp;
			IntPtr hproc = GetCurrentProcess();
			IntPtr htok = IntPtr.Zero;
			OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES|TOKEN_QUERY, ref htok);
			tp.Count = 1;
			tp.Luid = 0;
			tp.Attr = SE_PRIVILEGE_ENABLED;
			LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid);
			AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
			ExitWindowsEx(flg, 0);
		}

		public void Shutdown() 
		{
			if (log.IsDebugEnabled) { log.Debug("Shutdown"); }
			
			DoExitWindowsEx(EWX_REBOOT | EWX_FORCE);
		
		}



		/// <summary>
		/// Convert.ToBoolean accepts a stored bool or the strings "true" or "false". With a proxy
		/// on, ProxyAddress is required, credentials are set only when both user name and password
		/// are non-empty, and local addresses bypass the proxy.
		/// </summary>
		public static UpdateServiceWse ConfigureWebServiceWse(UpdateServiceWse svc, Config myConfig) {
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			if (myConfig["EUService.UseProxy"] != null && Convert.ToBoolean(myConfig["EUService.UseProxy"])) {
				System.Net.WebProxy proxy = new System.Net.WebProxy();
				if (log.IsDebugEnabled) log.Debug("Using Proxy");
				if (myConfig["EUService.ProxyAddress"] != null) {
					proxy.Address = new Uri(myConfig["EUService.ProxyAddress"].ToString());
				} else {
					throw new UpdateException("EUService.UseProxy is true, but EUService.ProxyAddress is null");
				}
				
				if (myConfig["EUService.ProxyUserName"] != null && myConfig["EUService.ProxyPassword"] != null
					&& myConfig["EUService.ProxyUserName"].ToString() != "" && myConfig["EUService.ProxyPassword"].ToString() != "") {
					string sUser = myConfig["EUService.ProxyUserName"].ToString();
					string sPass = myConfig["EUService.ProxyPassword"].ToString();
					System.Net.NetworkCredential nc =
						new System.Net.NetworkCredential(sUser, sPass);
					proxy.Credentials = nc;
				}
				proxy.BypassProxyOnLocal=true;
				svc.Proxy = proxy;
			}
			// EUService.Update must hold a string; a missing key gives a null Url.
			svc.Url = (string)myConfig["EUService.Update"];
			return svc;
		}
		/// <summary>
		/// Applies the same proxy and URL rules as ConfigureWebServiceWse to the plain
		/// UpdateService client.
		/// </summary>
		public static UpdateService ConfigureWebService(UpdateService svc, Config myConfig) {
			if (log.IsDebugEnabled) { log.Debug("Start"); }
			
			if (myConfig["EUService.UseProxy"] != null && Convert.ToBoolean(myConfig["EUService.UseProxy"])) {
				System.Net.WebProxy proxy = new System.Net.WebProxy();
				if (log.IsDebugEnabled) log.Debug("Using Proxy");
				if (myConfig["EUService.ProxyAddress"] != null) {
					proxy.Address = new Uri(myConfig["EUService.ProxyAddress"].ToString());
				} else {
					throw new UpdateException("EUService.UseProxy is true, but EUService.ProxyAddress is null");
				}
				
				if (myConfig["EUService.ProxyUserName"] != null && myConfig["EUService.ProxyPassword"] != null
					&& myConfig["EUService.ProxyUserName"].ToString() != "" && myConfig["EUService.ProxyPassword"].ToString() != "") {
					string sUser = myConfig["EUService.ProxyUserName"].ToString();
					string sPass = myConfig["EUService.ProxyPassword"].ToString();
					System.Net.NetworkCredential nc =
						new System.Net.NetworkCredential(sUser, sPass);
					proxy.Credentials = nc;
				}
				proxy.BypassProxyOnLocal=true;
				svc.Proxy = proxy;
			}
			svc.Url = (string)myConfig["EUService.Update"];
			return svc;
		}
	}
}
