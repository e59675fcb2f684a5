// The start: a short console launcher standing in for the phone's home screen. It hands the app's assembly
// to the Android stand-in's Device, which starts the MainLauncher activity, and feeds it one typed command a
// line from standard input (--data DIR picks the phone's data folder).
using System;
using System.IO;

int at = Array.IndexOf(args, "--data");
string data = at >= 0 && at + 1 < args.Length ? args[at + 1] : Path.Combine(Environment.CurrentDirectory, ".phone-data");
var phone = new Android.Device(typeof(ObteBex.Resource).Assembly, data);
Console.Write(phone.Start());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0)
        continue;
    Console.WriteLine("> " + line);
    try
    {
        Console.Write(phone.Run(line));
    }
    catch (Android.DeviceException e)
    {
        Console.WriteLine("error: " + e.Message);
    }
}
phone.Dispose();
Environment.Exit(0);
