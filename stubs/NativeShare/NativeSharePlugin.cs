// Stand-in for the native share plugin (NativeSharePlugin): the phone's share sheet. The content that would be
// shared is printed.
using System;

public static class NativeSharePlugin
{
    public static void ShareContent(string filePath, string subject, string message, string url)
    {
        Console.WriteLine("Share: " + message + " " + url + " (" + filePath + ")");
    }
}
