/*
 * Keeps an in-memory table of locked-file undo entries, keyed by original file path, and writes it
 * as "key,value" lines to a text file on Close. All state is static behind one instance: the first
 * GetInstance call fixes FileName, and later calls of either overload return that same instance
 * unchanged. The parameterless GetInstance starts a fresh log, while GetInstance(string) points at
 * an existing one for Entries to read lazily. Nothing is written unless AddUndoEntry has been
 * called.
 */
using System;
using System.Collections;
using System.IO;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
	/// <summary>
	/// Summary description for LockedFileUndoLog.
	/// </summary>
    public class LockedFileUndoLog
    {
        public static string FileName;
        static StreamWriter streamWriter = null;
		static StreamReader streamReader = null;
        static FileStream fs;

        static string fileSuffix = ".lckfiles.undo";

        static Hashtable entries;

        //singleton instance
        static LockedFileUndoLog instance=null;

        /// <summary>
        /// Set by AddUndoEntry; Close writes the file only when it is true.
        /// </summary>
        static bool stale=false;
        /// <summary>
        /// Set once ReadEntries has run, so Entries reads the file at most once.
        /// </summary>
        static bool isLoaded=false;
        LockedFileUndoLog()
        {
            entries = new Hashtable();
        }

        public Hashtable Entries
        {
            get 
            {
                //read in the entries if we haven't
                if(!isLoaded)
                    this.ReadEntries();

                return entries;
            }
        }

        public static LockedFileUndoLog GetInstance()
        {
            if(instance==null)
            { //haven't been initialized, do that now.
                instance = new LockedFileUndoLog();
                //initialize the FileName
                FileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                              +@"\"+ClientUtils.GetExecutableName()+LockedFileUndoLog.fileSuffix;

                //Cleanup the log file; if it exist, backup it up.
                if (File.Exists(FileName))
                {
                    // An earlier log is moved aside under a random hex suffix, so the new log
                    // starts empty and the append in Close writes only this run's entries.
                    String backupFileName = FileName+"_BAK_"+ClientUtils.GetRandomBytesAsHexString(4);
                    File.Move(FileName, backupFileName);
                }
            }

            return instance;
        }

        /// <summary>
        /// Instantiates the singleton instance, and poitns to
        /// an existing log file.
        /// </summary>
        /// <param name="logFileName"></param>
        /// <returns></returns>
        public static LockedFileUndoLog GetInstance(string logFileName)
        {
            if(instance==null)
            { //haven't been initialized, do that now.
                instance = new LockedFileUndoLog();
                //initialize the FileName
                FileName = logFileName;
            }

            return instance;
        }

        void ReadEntries()
        {
            //read file, load contents into the entries hashtable.
            this.OpenFileStream();

            string line;
            
            while ((line = streamReader.ReadLine()) != null)
            {
                string[] keyVals = line.Split(',');
                // Only the first two comma fields are kept. A line with no comma throws, and a
                // repeated key makes Hashtable.Add throw.
                entries.Add(keyVals[0],keyVals[1]);
            }
            isLoaded=true;

        }

        public void Close()
        {
            if (stale)
            {
                CreateFileStream();

                //write out the entries
                foreach(string key in entries.Keys)
                {
                    // Each line holds the original path, a comma, and the value AddUndoEntry
                    // built.
                    streamWriter.WriteLine(key+","+entries[key]);
                }

            }

            // This also releases a reader left open by ReadEntries.
            this.CloseFileStream();

        }

        public void AddUndoEntry(string originalFileName, string backupFileName, string sourceFileName)
        {
            // The value joins the backup path and the source path with '|'. A second entry for the
            // same original path makes Add throw.
            entries.Add(originalFileName,backupFileName+"|"+sourceFileName);
            stale=true;
        }

        private void CreateFileStream() 
        {
            try 
            {
                //initialize the file stream.
                if(streamWriter == null)
                {
                    // Append mode creates the file if it is missing.
                    fs = new FileStream(FileName, FileMode.Append, FileAccess.Write);
                    streamWriter = new StreamWriter(fs, System.Text.Encoding.UTF8, 512);
                }
            }
            catch(Exception e) 
            {
                throw new InstallerException("Failure occured in Logger.initFileStream", e);
            }
        }
        
        private void OpenFileStream() 
        {
            try 
            {
                //initialize the file stream.
                if(streamReader == null)
                {
                    // OpenOrCreate creates a missing file, so Entries then yields an empty table.
                    fs = new FileStream(FileName, FileMode.OpenOrCreate, FileAccess.Read);
                    streamReader = new StreamReader(fs, System.Text.Encoding.UTF8);
                }
            }
            catch(Exception e) 
            {
                throw new InstallerException("Failure occured in Logger.initFileStream", e);
            }
        }

        private void CloseFileStream() 
        {
            try 
            {
                if(streamWriter != null)
                {
                    streamWriter.Close();
                    streamWriter = null;
                }
                
                if(streamReader != null)
                {
                    streamReader.Close();
                    streamReader = null;
                }
            }
            catch(Exception e) 
            {
                throw new InstallerException("Failure occured in closeFileStream.closeFileStream", e);
            }
        }

        /// <summary>
        /// Any exception from Close is swallowed here.
        /// </summary>
        ~LockedFileUndoLog()
        {
            try{Close();}catch{;}
        }
    }
}
