/*
 * Lists the names of saved .txt files for command autocompletion, using the directory where the
 * settings for a key are stored.
 */
using System.Collections.Generic;
using System.IO;
using Rewired;
using BRIREVAN.Events;

namespace BRIREVAN.Commands
{
    // CommandHelper provides autocomplete helpers for commands
    public class CommandHelper
    {

        // Returns the names of all .txt files in the local directory for @key's parent directory
        public static IEnumerable<string> AutocompleteFileName(SettingsKey key)
        {
            Log.Debug ($"CommandHelper.AutocompleteFileName(key: {key})");
            // The key plus "tmp" is only a name used to get the directory that FilenameFromKey
            // places files in; no such file needs to exist.
            string filename = Settings.FilenameFromKey (key.ToString () + "tmp", ".txt");
            string directory = Path.GetDirectoryName (filename);
            // Stays empty, and is returned as is, when the directory does not exist.
            string[] files = new string[]{};
            Log.Debug ($"CommandHelper.AutocompleteFileName() looking for folder {directory}");
            if (Directory.Exists (directory)) {
                Log.Verbose ($"CommandHelper.AutocompleteFileName() folder {directory} exists");
                files = Directory.GetFiles (directory, "*.txt");
                for (int i = 0; i < files.Length; i++) {
                    Log.Verbose ($"CommandHelper.AutocompleteFileName() found files[i] {files [i]}");
                    // Drops folder and extension, so a path ending in save1.txt becomes save1.
                    files [i] = Path.GetFileNameWithoutExtension (files [i]);
                    Log.Verbose ($"CommandHelper.AutocompleteFileName() formatted files[i] {files [i]}");
                }
            }
            return files;
        }
    }
}
