// Stand-in for the session host's audio tool (ctxaudioperf.exe): prints this session's audio settings
// in the lines VC.Audio parses, in the order it reads them (output and input bit rate, microphone
// capture, output and input codec). The settings are those the host records for the session
// (HDX_SESSION_ID) under HKLM\Software\Obrotro\Ica\Session\<id>\Audio: OutputBitRate, InputBitRate
// (bps), CaptureEnabled (0/1), OutputCodec, InputCodec. A setting not recorded prints no line.
using System;
using Microsoft.Win32;

static class Program
{
    static int Main()
    {
        RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\Ica\Session\" + Environment.GetEnvironmentVariable("HDX_SESSION_ID") + @"\Audio");
        if (key == null)
        {
            Console.Error.WriteLine("No audio settings recorded for this session.");
            return 1;
        }
        Print(key, "OutputBitRate", "Maximum audio bit rate (output): {0} bps");
        Print(key, "InputBitRate", "Maximum audio bit rate (input): {0} bps");
        object capture = key.GetValue("CaptureEnabled");
        if (capture != null)
            Console.WriteLine("Enables or disables client microphone to be used in the session: {0}", (int)capture != 0 ? "YES" : "NO");
        Print(key, "OutputCodec", "Microphone codec in use (output): {0}");
        Print(key, "InputCodec", "Microphone codec in use (input): {0}");
        return 0;
    }

    static void Print(RegistryKey key, string name, string line)
    {
        object value = key.GetValue(name);
        if (value != null)
            Console.WriteLine(line, value);
    }
}
