/*
 * Runs an external program with no window and with redirected input, output and error, optionally
 * collecting its output.
 */
using System;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class Shell : MonoBehaviour
{
    
    public static Process shellp(string filename, string arguments)
    {
        Process p = new Process();
        p.StartInfo.Arguments = arguments;
        p.StartInfo.CreateNoWindow = true;
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.RedirectStandardInput = true;
        p.StartInfo.RedirectStandardError = true;
        p.StartInfo.FileName = filename;
        p.Start();
        return p;
    }
    
    public static string shell(string filename, string arguments)
    {
        Process p = Shell.shellp(filename, arguments);
        // Error output is drained asynchronously, so a full error pipe cannot stall the child
        // while standard output is read to the end before waiting for exit.
        p.BeginErrorReadLine();
        string spitback = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return spitback;
    }
}
