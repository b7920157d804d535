namespace InvokeESRIRegAsm
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Configuration.Install;
    using System.Diagnostics;


    /// <summary>
    /// Wrapper for ESRIRegAsm.exe to be invoked by the installer utility
    /// </summary>
    /// <remarks>
    /// Note that there are limatations in exception handling with this type of solution.
    /// If an exception is thrown as part of registration or unregistration then
    /// the overall registering/unnregistering operation stops.
    /// </remarks>
	[RunInstaller(true)]
	public class Installer1 : System.Configuration.Install.Installer
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		public Installer1()
		{
            // Required for designer support
			InitializeComponent();
		}

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            //Construct executable name
            string arg1 = @"""" + System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
            // The surrounding quotes keep the path as one token, since the common program files
            // folder usually contains a space.
            arg1 = arg1 + @"\ArcGIS\bin\ESRIRegAsm.exe""";

            //Construct executable param list - assumes path to registration fil is only param
            string param2 = Context.Parameters["arg1"];
            if (param2 != null)
                param2 = param2.Replace("\"", "");
            string arg2 = " /p:Desktop /s";
            // For example, an input of "C:\Add In\foo.dll" becomes "C:\Add In\foo.dll" /p:Desktop
            // /s.
            arg2 = @"""" + param2 + @""""+ arg2;

            //Execute ESRIRegAsm.exe
            int exitCode = ExecuteCommand(arg1, arg2, 30000);
            if (exitCode != 0)
                throw new InstallException("ESRIRegAsm.exe exited with code " + exitCode + ".");
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            //Construct executable name
            string arg1 = @"""" + System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
            arg1 = arg1 + @"\ArcGIS\bin\ESRIRegAsm.exe""";

            //Construct executable param list
            string param2 = Context.Parameters["arg1"];
            if (param2 != null)
                param2 = param2.Replace("\"", "");
            // The /u switch is the only difference from Install, so the tool unregisters the same
            // file.
            string arg2 = " /p:Desktop /u /s";
            arg2 = @"""" + param2 + @"""" + arg2;

            //Execute ESRIRegAsm.exe
            ExecuteCommand(arg1, arg2, 30000);
        }

        /// <summary>
        /// A wrapper method for use when calling ExecuteCommand
        /// </summary>
        /// <param name="Command1">The path and file name of the command to run</param>
        /// <param name="Command2">The command line arguments as you would type them in the command line</param>
        /// <param name="Timeout">The amount of time in milliseconds to wait for the command to execute</param>
        public static int ExecuteCommand(string Command1, string Command2, int Timeout)
        {
            ProcessStartInfo ProcessInfo;
            Process Process;

            ProcessInfo = new ProcessStartInfo(Command1, Command2);
            ProcessInfo.CreateNoWindow = true;
            // CreateNoWindow only takes effect when the shell is not used.
            ProcessInfo.UseShellExecute = false;

            Process = Process.Start(ProcessInfo);
            // This blocks the installer for at most Timeout milliseconds.
            if (!Process.WaitForExit(Timeout))
            {
                Process.Close();
                throw new InstallException("ESRIRegAsm.exe did not finish within " + Timeout + " milliseconds.");
            }
            int retValue= Process.ExitCode;
            //Cleanup
            Process.Close();
            return retValue;
        }
    }
}
