/*
 * Names eleven folder kinds, numbered from zero in declaration order.
 */
namespace MoneylenderInterface
{
    public enum KnownFolder
    {
        Contacts, Desktop, Documents, Downloads, Favorites, Links, Music, Pictures, SavedGames, SavedSearches, Videos
    }
}
