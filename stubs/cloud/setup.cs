// Stand-in for the program's installer, served by the cloud stand-in as the newest version:
// it only records that it ran, in ValviNoSetup.ran in the temp folder.
using System;
using System.IO;

class Setup
{
    static void Main(string[] args)
    {
        File.WriteAllText(Path.Combine(Path.GetTempPath(), "ValviNoSetup.ran"), DateTime.Now + " " + string.Join(" ", args) + "\n");
    }
}
