using System;
using System.IO;
using UnityEngine;

namespace BRIREVAN
{
    /// <summary>
    /// Writes the log to a file while enabled (ApplicationManager.LogToFile, --logtofile). The
    /// file is log.txt in the settings folder; each run appends to it.
    /// </summary>
    public class Logger : MonoBehaviour
    {
        private string Filename
        {
            get { return Path.Combine(Settings.DataPath, "log.txt"); }
        }

        private void OnEnable()
        {
            Log.Written += Write;
        }

        private void OnDisable()
        {
            Log.Written -= Write;
        }

        private void Write(LogLevels level, string text)
        {
            Directory.CreateDirectory(Settings.DataPath);
            File.AppendAllText(Filename, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, level, text, Environment.NewLine));
        }
    }
}
