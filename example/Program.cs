// The start: plays the phone's part for ThreeDeeCam. Usage: dotnet run --project example -- PICTURES_FOLDER
// Reads lines (tap NAME, back, ok, wait SECONDS) and prints the screen after each; the end of
// input closes the app.
using System;
using System.IO;
using ThreeDeeCam;
using WindowsPhone.Stubs;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- PICTURES_FOLDER");
    return 2;
}

Handset.PicturesFolder = args[0];
Handset.MediaLibraryFolder = Path.Combine(args[0], "Saved Pictures");
try
{
    new App();
    Handset.Frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
    Console.Write(Handset.Screen());
    string line;
    while (!Handset.IsClosed && (line = Console.ReadLine()) != null)
    {
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length == 0 ? string.Empty : words[0])
        {
            case "tap" when words.Length == 2:
                if (!Handset.Tap(words[1]))
                {
                    Console.WriteLine("nothing named " + words[1] + " on this page");
                }
                break;
            case "back":
                Handset.Back();
                break;
            case "ok":
                Handset.Ok();
                break;
            case "wait" when words.Length == 2 && double.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds):
                Handset.Pump(seconds);
                break;
            default:
                Console.WriteLine("tap NAME, back, ok or wait SECONDS");
                continue;
        }
        Console.Write(Handset.Screen());
    }
    Handset.Close();
    return 0;
}
catch (Exception ex)
{
    Console.WriteLine("The app stopped on an unhandled exception: " + ex);
    return 1;
}
