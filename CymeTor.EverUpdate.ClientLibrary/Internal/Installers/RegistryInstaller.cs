/*
 * Applies one manifest item to a single registry value and can put that value back. Install parses
 * RegistryTarget into a hive, a subkey and a value name, records the old value in the shared saved
 * state under "InstalledRegEntries", and then writes the new value from Args as "type,value".
 * Uninstall and Rollback both call RevertToSavedState, which reads that record and either deletes
 * the value or writes the old one back. Values travel as text, so RecordOperationInSavedState and
 * CreatRegistryEntry must agree on type names and on how arrays are written.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration.Install;

using Microsoft.Win32;

using log4net;

using CymeTor.Common.Util;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
	/// <summary>
	/// Summary description for RegistryInstaller.
	/// </summary>
    public class RegistryInstaller : AbstractInstaller,IItemInstaller		
    {
        private UpdateEventHandler updateHndlr;
        private ManifestItem manifestItem;

        public RegistryInstaller(ManifestItem ManifestItemToInstall,UpdateEventHandler UpdateEventHndlr) 
        {
            this.manifestItem = ManifestItemToInstall;
            this.updateHndlr=UpdateEventHndlr;
        }

        public UpdateEventHandler UpdateEventHndlr
        {
            set{updateHndlr=value;}
            get{return updateHndlr;}
        }
        public ManifestItem ManifestItemToInstall
        {
            set{manifestItem=value;}
            get{return manifestItem;}
        }


        public override void Install(IDictionary mySavedState)
        {
            // Any failure, including a bad path or bad Args, is rethrown wrapped in an
            // InstallerException.
            try
            {
                StringDictionary parameters = Context.Parameters;

                LogDebug("Install: "+ manifestItem.FileName);

                if (updateHndlr != null)
                    updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMSTART,this.manifestItem.FileName));

                String regPath = this.manifestItem.RegistryTarget;
                // A null key means the path or hive was rejected and logged. The item is then
                // skipped, but ITEMEND is still raised.
                RegistryKey rk = GetRegistryKeyByPath(regPath);
                if (rk != null)
                {
                    string regValueKey = GetRegistryValueName(regPath);
                    // GetValue returns null when the value does not exist, and that null is what
                    // marks the entry as an addition.
                    object regVal = rk.GetValue(regValueKey);
                    //this should never be null because we backup the live dir before hand,
                    //however, to be safe we'll handle nulls just in case someone else
                    //calls this class in a way we didn't hope they would.
                    RecordOperationInSavedState(mySavedState, regPath, regVal);
                    // With false as the second argument, DeleteValue does not throw when the value
                    // is missing.
                    if(regVal == null) 
                    {
                        rk.DeleteValue(regValueKey, false);
                    }
                    // Only the first comma splits type from value, so a value may hold commas.
                    // Args without a comma throws.
                    string[] args = this.manifestItem.Args.Split(new char[] {','}, 2);
                    // For Args "DWORD,5", regType is "DWORD" and regStrValue is "5".
                    string regType=args[0];
                    string regStrValue=args[1];

                    CreatRegistryEntry(rk, regValueKey, regType, regStrValue);
                    rk.Close();
                }

                LogDebug("Installed: "+ manifestItem.FileName);
                if (updateHndlr != null)
                    updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMEND,manifestItem.FileName));
            }
            catch(Exception e)
            {
                throw new InstallerException("Error during Install of registry entry",e);
            }
        }


		/// <summary>
		/// Uninstall and Rollback do the same revert. They differ only in the event raised and the
		/// message of the wrapping exception.
		/// </summary>
		public override void Uninstall(IDictionary mySavedState)
		{
			LogDebug("Uninstall: "+ manifestItem.FileName);

			try
			{
				RevertToSavedState(mySavedState);
			}
			catch(Exception e)
			{
				throw new InstallerException("Error during Uninstall of registry entry",e);
			}

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMUNINSTALL,manifestItem.FileName));
			
			LogDebug("Uninstalled: "+ manifestItem.FileName);
		}

		public override void Rollback(IDictionary mySavedState)
		{
			LogDebug("Rollback: "+ manifestItem.FileName);
			try
			{
				RevertToSavedState(mySavedState);
			}
			catch(Exception e)
			{
				throw new InstallerException("Error during Rollback of registry entry",e);
			}

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMROLLEDBACK,manifestItem.FileName));

			LogDebug("RollbackSucceeded: "+ manifestItem.FileName);
            
		}

		/// <summary>
		/// Nothing is changed on commit; the written value stays, and only the event is raised.
		/// </summary>
		public override void Commit(IDictionary mySavedState)
		{
			LogDebug("Commit: "+ manifestItem.FileName);

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMCOMMIT,manifestItem.FileName));
	
			LogDebug("Committed: "+ manifestItem.FileName);

       	}

		/// <summary>
		/// Reverts only when the value currently exists; otherwise it logs an error and leaves the
		/// key as it is.
		/// </summary>
		protected void RevertToSavedState(IDictionary mySavedState)
		{
			string regPath = this.manifestItem.RegistryTarget;
			RegistryKey rk = GetRegistryKeyByPath(regPath);
			if (rk != null)
			{
				string regValueKey = GetRegistryValueName(regPath);
				object regVal = rk.GetValue(regValueKey);
				if (regVal != null)
				{
					string restoreType = null;
					Hashtable regEntries = (Hashtable)mySavedState["InstalledRegEntries"];
					// Records are keyed by the full RegistryTarget path, the same key
					// RecordOperationInSavedState used.
					if (regEntries != null && regEntries.Contains(regPath))
						restoreType = (string)regEntries[regPath];
					if (restoreType != null)
					{
                        string[] args = restoreType.Split(',');
                        string regOperation=args[0];

						// The current value is removed first; for an addition that is the whole
						// revert.
						rk.DeleteValue(regValueKey);

						if (regOperation.Equals("ADD")) 
						{
							rk.Close();
							return;
						}

                        // The saved string is "CHANGE,path,value,type"; the type is the last field,
                        // so a value with commas keeps them.
                        string regName=args[1];
                        // For "CHANGE,HKLM\Soft\Val,a,b,REG_SZ", args has 5 fields, so regType is
                        // "REG_SZ", and joining fields 2 and 3 gives "a,b".
                        string regType=args[args.Length-1];
                        string regStrValue=String.Join(",", args, 2, args.Length-3);

						//Create the restorable sub key. If the key path is invalid, it
						//is not created.
                        CreatRegistryEntry(rk, regValueKey, regType, regStrValue);
					}
					else
					{
                        LogError("Failed to find orginal registry state in SavedState: "+regPath+", "+regValueKey);
					}
				}
				else
				{
					LogError("Don't see key, "+regValueKey+" a registry location, "+regPath);
				}
				rk.Close();
			}
		}

		/// <summary>
		/// Splits the path at its first '\' into the hive name and at its last '\' to get the
		/// subkey; the part after the last '\' is the value name, which GetRegistryValueName
		/// extracts. Returns null after logging for a null path, a path with fewer than two '\', or
		/// an unknown hive.
		/// </summary>
		protected RegistryKey GetRegistryKeyByPath(string regPath)
		{
			if(regPath == null)
				return null;
			int hiveIx = regPath.IndexOf(@"\");
			int valIx  = regPath.LastIndexOf(@"\");

			// hiveIx > 2 needs a hive name of at least three characters, so "HKU" is the shortest
			// one accepted.
			if(hiveIx > 2  &&  valIx > hiveIx)
			{
				string regHive = regPath.Substring(0,hiveIx);
                // Hive names are matched case-sensitively, in short or long form.
                if(regHive.Equals("HKCR") || regHive.Equals("HKCU") || regHive.Equals("HKCC") 
                    || regHive.Equals("HKLM")  || regHive.Equals("HKU") || regHive.Equals("HKEY_CLASSES_ROOT")
                    || regHive.Equals("HKEY_CURRENT_USER") 
                    || regHive.Equals("HKEY_CURRENT_CONFIG") || regHive.Equals("HKEY_LOCAL_MACHINE")
                    || regHive.Equals("HKEY_USERS"))
				{
					// For "HKLM\Soft\Val", hiveIx is 4 and valIx is 9, so keyLen is 5.
					int keyLen = valIx - hiveIx;
					// The substring drops the '\' after the hive. For the example above it is "Soft".
					string regSubKeyPath = regPath.Substring(hiveIx+1,keyLen-1);
					
					RegistryKey rk = null;
                    if(regHive.Equals("HKCR")  || regHive.Equals("HKEY_CLASSES_ROOT"))
                        rk=Registry.ClassesRoot;
                    else if(regHive.Equals("HKCU") || regHive.Equals("HKEY_CURRENT_USER"))
                        rk=Registry.CurrentUser;
                    else if(regHive.Equals("HKCC") || regHive.Equals("HKEY_CURRENT_CONFIG"))
                        rk=Registry.CurrentConfig;
                    else if(regHive.Equals("HKLM") || regHive.Equals("HKEY_LOCAL_MACHINE"))
                        rk=Registry.LocalMachine;
                    else if(regHive.Equals("HKU")  || regHive.Equals("HKEY_USERS"))
                        rk=Registry.Users;
                     

					if (rk != null) 
					{
						// The key opens writable, and a missing subkey is created.
						rk = rk.CreateSubKey(regSubKeyPath);
					}
					return rk;
				}
				else
				{
					if(log.IsErrorEnabled){log.Error("Invalid hive for reg key: "+regPath);}
                    
                    if (Context.IsParameterTrue("LogtoConsole"))
                        Context.LogMessage("Invalid hive for reg key: "+regPath);
					
					return null;
				}
			}
			else
			{
                if(log.IsErrorEnabled){log.Error("Invalid reg key: "+regPath);}
                
                if (Context.IsParameterTrue("LogtoConsole"))
                    Context.LogMessage("Invalid reg key: "+regPath);

				return null;
			}
		}
		
		protected string GetRegistryValueName(string regPath)
		{
            
			if(regPath == null)
				return null;
			int valIx  = regPath.LastIndexOf(@"\");
			string regVal = null;
			// "HKLM\Soft\Val" has valIx 9, giving "Val". A path whose last '\' is the one after the
			// hive gives null.
			if(valIx > regPath.IndexOf(@"\"))
			{
				regVal = regPath.Substring(valIx+1);
			}
			return regVal;
		}

        /// <summary>
        /// Stores what revert needs under the value's path: "ADD,path" when there was no value, or
        /// "CHANGE,path,value,type" when there was.
        /// </summary>
        protected void RecordOperationInSavedState(IDictionary mySavedState, string key, object val)
        {
            Hashtable regEntries = null; 
            if (mySavedState["InstalledRegEntries"] == null)
                regEntries = new Hashtable();
            else
                regEntries = (Hashtable)mySavedState["InstalledRegEntries"];
            
            string backupString;
            if(val == null) 
            {
                backupString="ADD,"+key;
            }
            else
            {
                backupString = "CHANGE,";
                // For byte[] {0x01, 0xAB}, the value field is "01AB", since BitConverter gives
                // "01-AB" and the dashes are removed.
                backupString += key+",";
                // Arrays are recorded as their data: a multi-string joined by '\n', binary as hex.
                backupString += (val is string[] ? String.Join("\n", (string[])val) : val is byte[] ? BitConverter.ToString((byte[])val).Replace("-", "") : val.ToString())+",";
                // The last field names the type CreatRegistryEntry will use. A value that is not
                // an array, Int32, Int64 or string gets an empty type field, as does an empty
                // array, and revert then deletes the value without writing one.
                if(val is System.Array)
                {	// look at the datatype of the data itself to see if it's a part of a multistring or a binary.
                    System.Collections.IEnumerator e = ((Array)val).GetEnumerator();
                    if(e.MoveNext()) 
                    {
                        if(e.Current is string) 
                        {	// it's REG_MULTI_SZ
                            backupString+="REG_MULTI_SZ";
                        } 
                        else 
                        {	// it's REG_BINARY
                            backupString+="REG_BINARY";
                        }
                    }
                }
                else if(val is Int32) 
                {	// it's DWORD
                    backupString+="DWORD";
                } 
                else if(val is Int64) 
                {	// it's QWORD
                    backupString+="QWORD";
                } 
                else if(val is string)
                {	//it's REG_SZ
                    backupString+="REG_SZ";
                }
            }

            // A second record for the same path replaces the first, so revert restores the value
            // seen just before the later item.
            if(regEntries.Contains(key))
                regEntries[key]=backupString;
            else
                regEntries.Add(key, backupString);

            // Storing the table back matters when it was newly created above.
            mySavedState["InstalledRegEntries"] = regEntries;
        }
        
		/// <summary>
		/// Writes strValue as the type named by regType; an unknown type name writes nothing.
		/// SetValue infers the kind from the .NET type, so string[] becomes a multi-string, int a
		/// DWORD, byte[] binary and string a plain string.
		/// </summary>
		protected void CreatRegistryEntry(RegistryKey rk, string regValueKey, string regType, string strValue)
		{
            if (regType.Equals("REG_MULTI_SZ"))
			{
                // Splitting on '\n' undoes the join RecordOperationInSavedState used for
                // multi-strings.
                rk.SetValue(regValueKey,strValue.Split('\n'));
			}
			else if (regType.Equals("DWORD"))
			{
				// Int32.Parse throws on text that is not an in-range decimal integer, and the
				// calling Install, Uninstall or Rollback wraps that in an InstallerException.
				rk.SetValue(regValueKey,Int32.Parse(strValue));
			}
			else if (regType.Equals("QWORD"))
			{
				// The kind is given because SetValue would otherwise store a long as a string.
				rk.SetValue(regValueKey,Int64.Parse(strValue),RegistryValueKind.QWord);
			}
			else if (regType.Equals("REG_BINARY"))
			{
				int ecode = 0;
                byte[] byteVal =	HexConverter.GetBytes(strValue, out ecode); 
				rk.SetValue(regValueKey,byteVal);
			}
			else if (regType.Equals("REG_SZ"))
			{
				rk.SetValue(regValueKey, strValue);
			}
		}
	}
}
