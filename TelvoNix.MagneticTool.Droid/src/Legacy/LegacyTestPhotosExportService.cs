/*
 * Exports legacy test recordings, kept as a JSON list in Android's default shared preferences, as
 * JPEG entries in a zip under the app's Legacy folder, and reports whether such photos exist.
 * GetLegacyPhotosFilePath returns an existing zip at once; otherwise it deserializes the
 * recordings, writes one entry per recording and then removes the preferences key. Later calls
 * then find the zip and return it directly. IsLegacyPhotosAvailable checks for either the zip or
 * the key.
 */
using Android.Content;
using Android.Preferences;
using TelvoNix.MagneticTool.Legacy;
using DCSInstaller.Mobile.Core.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;

namespace TelvoNix.MagneticTool.Droid.Legacy
{
    public class LegacyTestPhotosExportService : ILegacyTestPhotosExportService
    {
        static readonly string legacyPhotosFolderPath = Path.Combine(DCSInstaller.Mobile.Core.App.GetFileRoot(), "Legacy");

        static readonly string legacyPhotosZipFilePath = Path.Combine(legacyPhotosFolderPath, "TestPhotos.zip");

        static readonly string recordingsKey = "RecordingsKey";

        public string GetLegacyPhotosFilePath()
        {
            IOHelper.CreateDirectoryIfNotExists(legacyPhotosFolderPath);
            // This early return is the only path once the key has been removed, since the
            // preferences no longer hold the recordings.
            if (File.Exists(legacyPhotosZipFilePath))
            {
                return legacyPhotosZipFilePath;
            }

            var recordings = new List<Recording>();
            var sharedPrefs = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);

            try
            {
                // Read the old database
                var recordingsString = sharedPrefs.GetString(recordingsKey, "[]");
                // A missing key yields "[]" and a blank value yields an empty list; both give a
                // zip with no entries.
                recordings = string.IsNullOrWhiteSpace(recordingsString)
                    ? new List<Recording>()
                    : JsonConvert.DeserializeObject<List<Recording>>(recordingsString);
                recordingsString = null;
            }
            catch (Exception ex)
            {
                DCSInstaller.Mobile.Core.App.LogError("Error in reading and deserializing legacy tests from preferences. " + ex.Message + " " + ex.StackTrace);
                // On a parse failure no zip is written and the key is kept, so a later call reads
                // the preferences again.
                return null;
            }

            // CreateNew throws if the file already exists; the existence check above normally
            // returns before this point.
            using (var fileStream = new FileStream(legacyPhotosZipFilePath, FileMode.CreateNew))
            using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Create, true))
            {
                foreach (var recording in recordings)
                {
                    try
                    {
                        IOHelper.CreateDirectoryIfNotExists(legacyPhotosFolderPath);

                        // Names have minute resolution, so two recordings in the same minute with
                        // the same status get the same entry name.
                        string fileName = string.Format("{0:dd-MM-yyyy-HH-mm}-{1}.jpg", recording.DateTime, recording.Faulty ? "faulty" : "functioning");
                        using (var entryStream = archive.CreateEntry(fileName, CompressionLevel.Optimal).Open())
                        using (var ms = new MemoryStream(recording.Image))
                        {
                            ms.CopyTo(entryStream);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing recording, such as one with a null Image that makes
                        // MemoryStream throw, is logged and skipped while the rest are still
                        // exported.
                        DCSInstaller.Mobile.Core.App.LogError("Error in exporting legacy tests. " + ex.Message + " " + ex.StackTrace);
                    }
                }
            }

            // The key is removed after the archive is closed, even if some entries failed, so
            // failed recordings are not read again.
            sharedPrefs.Edit().Remove(recordingsKey).Commit();

            return legacyPhotosZipFilePath;
        }

        public bool IsLegacyPhotosAvailable()
        {
            var sharedPrefs = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
            var oldRecordings = sharedPrefs.GetString(recordingsKey, string.Empty);
            // Any non-empty stored string counts, including "[]", which exports to an empty zip.
            return File.Exists(legacyPhotosZipFilePath) || !string.IsNullOrEmpty(oldRecordings);
        }
    }
}
