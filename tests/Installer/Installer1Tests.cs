namespace ESRI.ArcGIS.Video.Tests
{
    using System;
    using System.Collections;
    using System.Configuration.Install;
    using System.IO;
    using System.Runtime.InteropServices;
    using InvokeESRIRegAsm;
    using Xunit;

    public class Installer1Tests
    {
        [DllImport("libc")] private static extern int chmod(string path, int mode);
        [DllImport("libc")] private static extern int symlink(string target, string path);
        [DllImport("libc")] private static extern int creat(string path, int mode);
        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int fd2);
        [DllImport("libc")] private static extern int close(int fd);

        // Puts the registration tool stand-in where Installer1 builds its path. Mono gives an empty common
        // program files folder, so the quoted path is relative to the working folder: Mono checks the name
        // as given (made here by libc, as Mono's file calls turn '\' into '/'), then starts it with '/' for '\'.
        private static void ArrangeTool()
        {
            string tool = @"""" + Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\ArcGIS\bin\ESRIRegAsm.exe""";
            string standIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ESRIRegAsm.exe");
            string started = tool.Replace('\\', '/');
            Directory.CreateDirectory(Path.GetDirectoryName(started));
            File.Copy(standIn, started, true);
            chmod(started, 0x1ED);
            symlink(started, tool);
        }

        // Runs the action with the process's standard output (which the tool inherits) sent to a file.
        private static string Output(Action action)
        {
            string file = Path.GetFullPath("regasm-out.txt");
            int saved = dup(1), fd = creat(file, 0x1A4);
            dup2(fd, 1);
            close(fd);
            try { action(); }
            finally { dup2(saved, 1); close(saved); }
            return File.ReadAllText(file);
        }

        [Theory]
        [InlineData(false, "/tmp/Add In/Video.esriAddIn")]
        [InlineData(false, "\"/tmp/Add In/Video.esriAddIn\"")]
        [InlineData(true, "\"/tmp/Add In/Video.esriAddIn\"")]
        public void InstallAndUninstallHandTheAddInFileToTheTool(bool uninstall, string arg1)
        {
            ArrangeTool();
            var installer = new Installer1 { Context = new InstallContext() };
            installer.Context.Parameters["arg1"] = arg1;
            string output = Output(() =>
            {
                if (uninstall) installer.Uninstall(new Hashtable());
                else installer.Install(new Hashtable());
            });
            Assert.Contains((uninstall ? "4" : "3") + " argument(s)\n[/tmp/Add In/Video.esriAddIn]\n[/p:Desktop]\n"
                + (uninstall ? "[/u]\n" : "") + "[/s]\n", output);
        }

        [Fact]
        public void ExecuteCommandReturnsTheToolsExitCode()
        {
            Assert.Equal(3, Installer1.ExecuteCommand("/bin/sh", "-c \"exit 3\"", 30000));
            Assert.Throws<InstallException>(() => Installer1.ExecuteCommand("/bin/sh", "-c \"sleep 2\"", 100));
        }
    }
}
