/*
 * Turns a KnownFolder value into a path for the current user through one switch. Nothing is
 * cached, so each call asks Environment again.
 */
using System;
using System.IO;

namespace MoneylenderInterface
{
    /// <summary>
    /// Where the user's known folders are: those .NET names directly, the others at their standard
    /// place in the user's profile folder.
    /// </summary>
    public static class KnownFolders
    {
        public static string GetPath(KnownFolder folder)
        {
            switch (folder)
            {
                case KnownFolder.Desktop: return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                case KnownFolder.Documents: return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                case KnownFolder.Favorites: return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                case KnownFolder.Music: return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                case KnownFolder.Pictures: return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                case KnownFolder.Videos: return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                // These two cases need fixed folder names because the enum text differs:
                // SavedGames would otherwise give "SavedGames" without the space, and
                // SavedSearches would not give "Searches".
                case KnownFolder.SavedGames: return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Saved Games");
                case KnownFolder.SavedSearches: return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Searches");
                // Any other member becomes a profile subfolder named exactly like its ToString
                // text. An undefined numeric value, such as (KnownFolder)99, yields a folder named
                // "99".
                default: return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), folder.ToString());
            }
        }
    }
}
