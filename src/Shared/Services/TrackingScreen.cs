/*
 * Enum of screen identifiers for tracking, in upper case with underscores; several share a prefix
 * with a base screen, such as NEWS and NEWS_DETAIL.
 */
#region


#endregion

namespace ZalneNex.Shared.Services
{
    public enum TrackingScreen
    {
        /// <summary>
        /// Values are implicit and follow declaration order from 0 to 28, so inserting a member
        /// shifts every later number; ToString yields the exact names.
        /// </summary>
        NEWS,
        NEWS_DETAIL,
        SCANNEN,
        SCANNEN_NEUE_KOMMISSION,
        SCANNEN_SCANNERBUTTON,
        SCANNEN_MAIL_VERSENDET,
        SCANNEN_RUFONLINE,
        STANDORTE,
        STANDORTE_KATEGORIE_SE,
        STANDORTE_KATEGORIE_BAD,
        STANDORTE_KATEGORIE_TECHNIK,
        STANDORTE_ORTUNGSDIENSTE,
        TERMINANFRAGE,
        TERMINANFRAGE_ANHANG_DATEI,
        TERMINANFRAGE_GESENDET,
        LIEFERANTEN,
        LIEFERANTEN_DETAIL,
        VIDEOS,
        VIDEOS_DETAIL,
        LINK_ONLINESHOP,
        LINK_FILTERFINDER,
        LINK_PREISLISTENAPP,
        LINK_ONLINEDEALS,
        LINK_HEIZUNGSFINDER,
        LINK_FORUM_HANDWERK,
        EINSTELLUNGEN,
        EINSTELLUNGEN_ANMELDUNG,
        EINSTELLUNGEN_ANMELDUNG_ERFOLGT,
        EINSTELLUNGEN_ANSPRECHPARTNER
    }
}
