// Stand-in for the host's registration tool (ESRIRegAsm.exe, started by InvokeESRIRegAsm's Installer1):
// it prints the arguments it was given and exits 0. It registers nothing.
namespace RegAsm
{
    using System;

    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("ESRIRegAsm stand-in: " + args.Length + " argument(s)");
            foreach (string arg in args)
                Console.WriteLine("[" + arg + "]");
            return 0;
        }
    }
}
