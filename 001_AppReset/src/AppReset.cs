/*
 * Waits for the process whose id is the first argument to close, copies the second argument's file
 * over the third, then restarts that process's executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace AppReset
{
    public static class AppReset
    {
        public static void Main(string[] args)
        {
            // Anything other than exactly three arguments exits silently.
            if (args.Count() != 3)
            {
                return;
            }
            var proc = Process.GetProcessById(int.Parse(args[0]));
            var file = proc.MainModule.FileName;

            if (proc != null && proc.HasExited == false)
            {
                proc.CloseMainWindow();
                proc.WaitForExit();
            }

            try
            {
                File.Copy(args[1], args[2], true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("ファイルを復元できませんでした。\n\n" + ex.Message);
            }

            // Runs even when the copy failed.
            Process.Start(file);
        }
    }
}
