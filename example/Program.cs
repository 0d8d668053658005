// Starts the game and reads commands, one a line, until the input ends, "quit" or the game quits.
using System;

Host host = new Host();
host.Start();
Console.WriteLine("Ready: type help for the commands.");
string line;
while ((line = Console.ReadLine()) != null && host.Run(line))
{
}
