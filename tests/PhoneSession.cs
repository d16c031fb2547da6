using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using StbImageWriteSharp;
using WindowsPhone.Stubs;
using Xunit;

// The stand-in keeps static state (the app, the dispatcher, the settings, the isolated store).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThreeDeeCam.Tests
{
    /// <summary>
    /// The app started on the phone stand-in as the README's start does, with an empty isolated
    /// store and a pictures folder of its own.
    /// </summary>
    internal sealed class PhoneSession : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "threedeecam-" + Guid.NewGuid().ToString("N"));

        public PhoneSession()
        {
            Directory.CreateDirectory(Path.Combine(folder, "pictures"));
            Handset.PicturesFolder = Path.Combine(folder, "pictures");
            Handset.MediaLibraryFolder = Path.Combine(folder, "media");
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var file in store.GetFileNames())
                {
                    store.DeleteFile(file);
                }
            }
            Start();
        }

        public string MediaLibraryFolder
        {
            get { return Handset.MediaLibraryFolder; }
        }

        public static void Start()
        {
            new App();
            Handset.Frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            Handset.Pump(0);
        }

        /// <summary>Writes a JPEG of one colour into the pictures folder.</summary>
        public void AddPicture(string name, int width, int height, byte red, byte green, byte blue)
        {
            var rgb = new byte[width * height * 3];
            for (var i = 0; i < rgb.Length; i += 3)
            {
                rgb[i] = red;
                rgb[i + 1] = green;
                rgb[i + 2] = blue;
            }
            using (var file = File.Create(Path.Combine(Handset.PicturesFolder, name)))
            {
                new ImageWriter().WriteJpg(rgb, width, height, ColorComponents.RedGreenBlue, file, 95);
            }
        }

        /// <summary>What the screen shows for the named element, or null when it shows nothing of that name.</summary>
        public static string Shown(string name)
        {
            var prefix = "  " + name + ": ";
            return Handset.Screen().Split(Environment.NewLine).Where(l => l.StartsWith(prefix, StringComparison.Ordinal)).Select(l => l.Substring(prefix.Length)).FirstOrDefault();
        }

        public static string Page
        {
            get { return Handset.Screen().Split(Environment.NewLine)[0]; }
        }

        public void Dispose()
        {
            if (!Handset.IsClosed)
            {
                Handset.Close();
            }
            Directory.Delete(folder, true);
        }
    }
}
