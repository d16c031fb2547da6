/*
 * Static helpers that keep the left, right and merged photos as JPEG files in the application's
 * isolated storage. Each call opens the user store on its own and disposes it, so the only shared
 * state is the three fixed file names. Captured photo streams are copied in as raw bytes, bitmaps
 * are re-encoded as JPEG, and reading decodes a file back into a WriteableBitmap, with a missing
 * file giving null.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using Microsoft.Phone;
using ThreeDeeCam.Common;

namespace ThreeDeeCam.Data
{
    public class ImageRepository
    {
        public static bool HasLeftImage
        {
            get
            {
                using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    return isoStore.FileExists(LeftImageFileName);
                }
            }
        }

        public static bool HasRightImage
        {
            get
            {
                using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    return isoStore.FileExists(RightImageFileName);
                }
            }
        }

        /// <summary>
        /// Both files must exist; the second check runs only when the first one succeeds.
        /// </summary>
        public static bool HasLeftAndRightImage
        {
            get
            {
                using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    return isoStore.FileExists(LeftImageFileName) && isoStore.FileExists(RightImageFileName);
                }
            }
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file, and the JPEG keeps the bitmap's own size at
        /// quality 90.
        /// </summary>
        internal static void SaveImageToFile(WriteableBitmap image, string fileName)
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var fileStream = isoStore.OpenFile(fileName, FileMode.Create))
                {
                    image.SaveJpeg(fileStream, image.PixelWidth, image.PixelHeight, 0, 90);
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Returns null when the file is missing.
        /// </summary>
        public static WriteableBitmap GetImageFromFile(string fileName)
        {
            using IsolatedStorageFileStream imageStream = GetImageStreamFromFile(fileName);
            if (imageStream != null)
            {
                // The using declaration disposes the stream when the method returns, after the
                // decoding is done.
                return Microsoft.Phone.PictureDecoder.DecodeJpeg(imageStream);
            }
            return null;
        }

        /// <summary>
        /// Returns an open read stream that the caller must dispose, or null when the file does not
        /// exist.
        /// </summary>
        public static IsolatedStorageFileStream GetImageStreamFromFile(string fileName)
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isoStore.FileExists(fileName))
                {
                    return isoStore.OpenFile(fileName, FileMode.Open, FileAccess.Read);
                }
                return null;
            }
        }

        /// <summary>
        /// Copies from the source's current position to its end in 1 KB chunks without rewinding
        /// it; a 2500-byte stream takes reads of 1024, 1024 and 452 bytes, and an existing file is
        /// overwritten.
        /// </summary>
        public static void SavePhotoCaptureFile(Stream photoContents, string fileName)
        {
            var buffer = new byte[1024];
            int bytesRead;
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var targetStream = new IsolatedStorageFileStream(fileName, FileMode.Create, isoStore))
                {

                    while ((bytesRead = photoContents.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        targetStream.Write(buffer, 0, bytesRead);
                    }                    
                }
            }
        }

        /// <summary>
        /// Deletes only the left and right files, each only if it is present; the merged image is
        /// kept.
        /// </summary>
        internal static void RemoveLeftRightImages()
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isoStore.FileExists(LeftImageFileName))
                    isoStore.DeleteFile(LeftImageFileName);
                if (isoStore.FileExists(RightImageFileName))
                    isoStore.DeleteFile(RightImageFileName);
            }
        }

        public static readonly string LeftImageFileName = "leftimage.jpg";
        public static readonly string RightImageFileName = "rightimage.jpg";
        public static readonly string MergedImageFileName = "threedeeimage.jpg";
    }
}
