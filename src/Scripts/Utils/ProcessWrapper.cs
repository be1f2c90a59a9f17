using System.Diagnostics;

/// <summary>
/// Utility class to run command execution
/// </summary>
public abstract class ProcessWrapper
{
    /// <summary>
    /// Create process start info
    /// </summary>
    /// <param name="exePath">Exe path</param>
    protected ProcessStartInfo createDefaultStartInfo(string exePath)
    {
        return new ProcessStartInfo(exePath)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
    }

    /// <summary>
    /// Execute command and terminate process immediatly
    /// </summary>
    /// <param name="startInfo">Start process info</param>
    protected string runProcessAndReturnOutput(ProcessStartInfo startInfo)
    {
        Process process = new Process();

        process.StartInfo = startInfo;
        process.Start();

        // Reading to the end before waiting avoids a hang once the child fills the output pipe.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        process.Close();

        // A "\r\n" ending keeps its '\r'.
        return output.TrimEnd('\n');
    }

    /// <summary>
    /// Execute command and terminate process immediatly
    /// </summary>
    /// <param name="startInfo">Start process info</param>
    protected int startAndWaitForProcess(ProcessStartInfo startInfo)
    {
        Process process = new Process();

        process.StartInfo = startInfo;
        process.OutputDataReceived += new DataReceivedEventHandler((sender, args) =>
        {
        });

        process.Start();
        // Draining output asynchronously keeps a full pipe from blocking the child, and the lines
        // are discarded.
        process.BeginOutputReadLine();
        process.WaitForExit();

        // Read this before Close, which frees the process resources.
        int exitCode = process.ExitCode;

        process.Close();

        return exitCode;
    }
}
