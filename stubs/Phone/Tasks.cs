// Stand-in for Windows Phone 7.1's choosers and store (Microsoft.Phone.Tasks,
// Microsoft.Phone.Marketplace), XNA's media library (Microsoft.Xna.Framework.Media) and
// IsolatedStorageSettings. The choosers take the next picture of the phone's pictures folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows.Threading;
using WindowsPhone.Stubs;

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        None,
        OK,
        Cancel
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; set; }

        /// <summary>The next picture of the pictures folder, or Cancel when it has none.</summary>
        internal static PhotoResult Next()
        {
            var picture = Handset.NextPicture();
            if (picture == null)
            {
                return new PhotoResult { TaskResult = TaskResult.Cancel };
            }
            return new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = new MemoryStream(File.ReadAllBytes(picture)) };
        }
    }

    /// <summary>The chooser completes once the app runs again, through the UI dispatcher.</summary>
    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs
    {
        public event EventHandler<TTaskEventArgs> Completed;

        internal void OnCompleted(TTaskEventArgs e)
        {
            Dispatcher.UI.BeginInvoke(() => Completed?.Invoke(this, e));
        }
    }

    public sealed class CameraCaptureTask : ChooserBase<PhotoResult>
    {
        public void Show()
        {
            OnCompleted(PhotoResult.Next());
        }
    }

    public sealed class PhotoChooserTask : ChooserBase<PhotoResult>
    {
        public void Show()
        {
            OnCompleted(PhotoResult.Next());
        }
    }

    public sealed class MarketplaceDetailTask
    {
        public void Show()
        {
            Handset.Notice("the store page was opened");
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public sealed class LicenseInformation
    {
        /// <summary>The app is unpaid; only a test's own call sets it otherwise.</summary>
        internal static bool Trial = true;

        public bool IsTrial()
        {
            return Trial;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaLibrary
    {
        /// <summary>Writes the picture into the phone's media library folder.</summary>
        public void SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(Handset.MediaLibraryFolder);
            using (var file = File.Create(Path.Combine(Handset.MediaLibraryFolder, name)))
            {
                source.CopyTo(file);
            }
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The app's settings, kept in its isolated store so that a later start reads them back.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>), new[] { typeof(Color) });
        private static IsolatedStorageSettings applicationSettings;
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (store.FileExists(FileName))
                        {
                            using (var file = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                            {
                                applicationSettings.values = (Dictionary<string, object>)Serializer.ReadObject(file);
                            }
                        }
                    }
                }
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set
            {
                values[key] = value;
                Save();
            }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        private void Save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.OpenFile(FileName, FileMode.Create))
            {
                Serializer.WriteObject(file, values);
            }
        }

        /// <summary>A new start of the app reads the settings from the store again.</summary>
        internal static void Reset()
        {
            applicationSettings = null;
        }
    }
}
