// Stand-in for the FiveM client: loads the resource that the manifest names and plays the local player
// from the lines of standard input. See Host.cs.
using FiveM;

var host = new Host(args.Length > 0 ? args[0] : "fxmanifest.lua", Console.WriteLine);
string line;
while ((line = Console.ReadLine()) != null) host.Run(line);
