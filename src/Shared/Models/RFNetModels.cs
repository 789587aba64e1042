/*
 * Data classes that Newtonsoft.Json turns into request bodies and fills from API responses.
 * JsonProperty attributes give the wire names, and several differ from the property names. Request
 * types are built through their constructors. Response types are filled through settable
 * properties and default constructors. Besides data, AccessTokenRespone checks token expiry
 * against the local clock, and RFLocation builds a display subtitle from its list of location
 * types.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalneNex.Shared.Models
{
    #region "Appointment"

    public class RFClient
    {
        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// Serialized under "email", so the JSON key differs from the property name Mail.
        /// </summary>
        [JsonProperty("email")]
        public string Mail { get; set; }

        /// <summary>
        /// The email parameter defaults to an empty string, so a client built without one sends ""
        /// rather than null.
        /// </summary>
        public RFClient(string firstName, string lastName, string phone, string email = "")
        {
            FirstName = firstName;
            LastName = lastName;
            Phone = phone;
            Mail = email;
        }
    }

    public class RFArtisan
    {
        [JsonProperty("customer_number")]
        public string CustomerNumber { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Email and customer number default to empty strings, so omitted values go out as "" and
        /// not as null.
        /// </summary>
        public RFArtisan(string company, string email = "", string customerNumber = "")
        {
            Company = company;
            Email = email;
            CustomerNumber = customerNumber;
        }
    }

    public class RFAttachment
    {
        [JsonProperty("mime")]
        public string MimeType { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

        public RFAttachment(string mimeType, string data)
        {
            MimeType = mimeType;
            Data = data;
        }
    }

    public class AppointmentRequest
    {
        /// <summary>
        /// This is written under the key "locationType" even though the property holds an id;
        /// renaming the property does not change the wire key.
        /// </summary>
        [JsonProperty("locationType")]
        public int LocationId { get; set; }

        /// <summary>
        /// This is a plain string passed through as given, so the caller decides its date format.
        /// </summary>
        [JsonProperty("preferredDate")]
        public string PreferredDate { get; set; }

        [JsonProperty("client")]
        public RFClient Client { get; set; }

        [JsonProperty("artisan")]
        public RFArtisan Artisan { get; set; }

        [JsonProperty("interests")]
        public string Interests { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("sendCopy")]
        public bool SendCopy { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can Add without a null check, and a request with no
        /// attachments sends [] rather than null.
        /// </summary>
        [JsonProperty("attachments")]
        public List<RFAttachment> Attachments { get; set; } = new List<RFAttachment>();
    }

    #endregion "Appointment"

    #region "Articles"

    public class ArticleResponse
    {
        /// <summary>
        /// The article arrives wrapped under a "data" key and is unwrapped here.
        /// </summary>
        [JsonProperty("data")]
        public Article ArticleData { get; set; }
    }

    public class ArticleRequest
    {
        [JsonProperty("articleNumber")]
        public string ArticleNumber { get; set; }

        public ArticleRequest(string num)
        {
            ArticleNumber = num;
        }

        /// <summary>
        /// Converts the number to its decimal text, so new ArticleRequest(4711) and new
        /// ArticleRequest("4711") send the same JSON.
        /// </summary>
        public ArticleRequest(int num)
        {
            ArticleNumber = num.ToString();
        }
    }

    public class Article
    {
        [JsonProperty("article_number")]
        public string ArticleNumber { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Never read from or written to JSON, so it stays null unless code sets it after
        /// deserialization.
        /// </summary>
        [JsonIgnore]
        public string OriginalNumber { get; set; } = null;
    }

    #endregion "Articles"

    #region "Authentication"

    public class AccessTokenRequest
    {
        [JsonProperty("appToken")]
        public string AppToken { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// Username and password default to empty strings, so a request can carry only the app
        /// token.
        /// </summary>
        public AccessTokenRequest(string appToken, string username = "", string password = "")
        {
            AppToken = appToken;
            Username = username;
            Password = password;
        }
    }

    public class AccessTokenRefreshRequest
    {
        [JsonProperty("appToken")]
        public string AppToken { get; set; }

        [JsonProperty("refreshToken")]
        public string RefreshToken { get; set; }

        public AccessTokenRefreshRequest(string appToken, string refreshToken)
        {
            AppToken = appToken;
            RefreshToken = refreshToken;
        }
    }
    public class AccessTokenRespone
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("access_token_valid_until")]
        public DateTime AccessTokenValid { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("refresh_token_valid_until")]
        public DateTime RefreshTokenValid { get; set; }

        /// <summary>
        /// True only when the expiry is strictly later than the local DateTime.Now. An expiry equal
        /// to now counts as expired. A token whose expiry was missing in JSON keeps
        /// DateTime.MinValue and is always reported invalid.
        /// </summary>
        public bool IsAccessTokenValid()
        {
            return AccessTokenValid.CompareTo(DateTime.Now) > 0;
        }

        /// <summary>
        /// Uses the same rule as IsAccessTokenValid, applied to the refresh token's expiry.
        /// </summary>
        public bool IsRefreshTokenValid()
        {
            return RefreshTokenValid.CompareTo(DateTime.Now) > 0;
        }
    }

    #endregion "Authentication"

    #region General

    public class MetaObject
    {
        [JsonProperty("total")]
        public int Total { get; set; }
    }

    #endregion "General"

    #region "Links"

    /// <summary>
    /// Has no members, so it serializes as an empty JSON object.
    /// </summary>
    public class LinkRequest
    {
    }

    public class LinkResponse
    {
        [JsonProperty("meta")]
        public MetaObject Meta { get; set; }

        [JsonProperty("data")]
        public List<LinkObject> Links { get; set; }

        /// <summary>
        /// Gives an empty, non-null Links list with Meta left null, for callers that iterate Links
        /// without a null check.
        /// </summary>
        public static LinkResponse CreateDefault()
        {
            return new LinkResponse()
            {
                Links = new List<LinkObject>(),
            };
        }
    }

    public class LinkObject
    {
        // slugs for deals and appointments

        [JsonProperty("slug")]
        public string Slug { get; set; }

        // titles for category and shop

        [JsonProperty("title")]
        public string Title { get; set; }

        // url for all
        [JsonProperty("uri")]
        public string Uri { get; set; }

        /// <summary>
        /// A parameterless constructor, so Json.NET can create instances during deserialization
        /// even though a parameterized one exists.
        /// </summary>
        public LinkObject()
        {
        }

        public LinkObject(string title, string url, string slug = "")
        {
            this.Title = title;
            this.Uri = url;
            this.Slug = slug;
        }
    }
    #endregion "Links"

    #region "Locations"

    public class LocationRequest
    {
        /// <summary>
        /// A null value is still serialized as "since": null under Json.NET's default null
        /// handling.
        /// </summary>
        [JsonProperty("since")]
        public DateTime? Since { get; set; }

        public LocationRequest(DateTime? since)
        {
            this.Since = since;
        }
    }

    public class LocationResponse
    {
        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET matches it by the property name itself.
        /// </summary>
        public DateTime Date { get; set; }

        [JsonProperty("meta")]
        public MetaObject Meta { get; set; }

        [JsonProperty("data")]
        public List<RFLocation> Locations { get; set; }
    }

    public class RFLocation
    {
        [JsonProperty("uid")]
        public int UID { get; set; }

        [JsonProperty("starttime")]
        public string StartTime { get; set; }

        [JsonProperty("endtime")]
        public string EndTime { get; set; }

        // name of the store
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("zip")]
        public string Zip { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("fax")]
        public string Fax { get; set; }

        [JsonProperty("email")]
        public string EMail { get; set; }

        /// <summary>
        /// Excluded from JSON. It stays 0 until code sets it.
        /// </summary>
        [JsonIgnore]
        public double RelativeRadiusDistance {get;set; }

        [JsonProperty("types")]
        public List<LocationType> Types { get; set;}

        /// <summary>
        /// Joins display names for the four handled location types in the order of Types, separated
        /// by " / ", and skips all other types. BadCenter and RFHome share one name, so only the
        /// first of them appears. For example, [BadCenter, TechnikCenter, RFHome] gives
        /// "Bad-Center/Wohn-Center / Technik-Center". Repeated TechnikCenter or SanitaerOnline
        /// entries are added again.
        /// </summary>
        public string GetSubtitle()
        {
            var i = 0;
            var result = "";

            foreach(var type in this.Types)
            {
                if (type.Type != (int)LocationTypes.TechnikCenter
                    && type.Type != (int)LocationTypes.BadCenter
                    && type.Type != (int)LocationTypes.SanitaerOnline
                    && type.Type != (int)LocationTypes.RFHome)
                {
                    continue;
                }

                var title = this.LocationName(type.Type);
                // Both checks compare against the same shared name, so once either BadCenter or
                // RFHome has been added, any later entry of either type is skipped.
                if (type.Type == (int)LocationTypes.RFHome && result.Contains(this.LocationName((int)LocationTypes.BadCenter)))
                {
                    continue;
                }
                if (type.Type == (int)LocationTypes.BadCenter && result.Contains(this.LocationName((int)LocationTypes.RFHome)))
                {
                    continue;
                }

                // i counts the titles already appended, so only the first title goes in without
                // the " / " separator.
                if (i == 0)
                {
                    result += title;
                }
                else
                {
                    result += string.Format(" / {0}", title);
                }
                ++i;
            }

            return result;
        }

        /// <summary>
        /// Types not listed return an empty string, but GetSubtitle filters those out before
        /// calling here.
        /// </summary>
        private string LocationName(int type)
        {
            switch((LocationTypes)type)
            {
                case LocationTypes.TechnikCenter:
                    return "Technik-Center";
                case LocationTypes.BadCenter:
                case LocationTypes.RFHome:
                    return "Bad-Center/Wohn-Center";
                case LocationTypes.SanitaerOnline:
                    return "SE-Center";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Each access builds a new instance with an empty Types list, so GetSubtitle on it returns
        /// "" instead of failing on a null list.
        /// </summary>
        public static RFLocation Empty
        {
            get
            {
                return new RFLocation()
                {
                    Types = new List<LocationType>(),
                };
            }
        }
    }

    public class LocationType
    {
        [JsonProperty("uid")]
        public int UID { get; set; }

        [JsonProperty("starttime")]
        public string StartTime { get; set; }

        [JsonProperty("endtime")]
        public string EndTime { get; set; }

        // TC, BC, SE or other
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// Keys are kept exactly as the API sends them; each maps to that period's opening data.
        /// </summary>
        [JsonProperty("opening_times")]
        public Dictionary<string, OpeningTime> OpeningTimes { get; set; }
    }

    public class OpeningTime
    {
        /// <summary>
        /// Start, End and Closed are nullable, so values that are absent or null in the JSON stay
        /// null and can be told apart from 0 or false.
        /// </summary>
        [JsonProperty("start")]
        public int? Start { get; set; }

        [JsonProperty("end")]
        public int? End { get; set; }

        [JsonProperty("closed")]
        public bool? Closed { get; set; }
    }

    #endregion "Locations"

    #region "Map"

    public class GeocodeAddressRequest
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        public GeocodeAddressRequest(string address)
        {
            this.Address = address;
        }
    }

    public class GeocodeAddressResponse
    {
        [JsonProperty("meta")]
        public MetaObject Meta { get; set; }

        [JsonProperty("data")]
        public List<GeocodeLocation> Locations { get; set; }
    }

    public class GeocodeLocation
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }
    }

    public class GeocodeTimeDistanceRequest
    {
        [JsonProperty("origin")]
        public string Origin { get; set; }

        [JsonProperty("destination")]
        public string Destination { get; set; }

        [JsonProperty("mode")]
        public TravelMode TravelMode { get; set; }

        /// <summary>
        /// The two-argument form chains to the full constructor with TravelMode.driving as the
        /// default mode.
        /// </summary>
        public GeocodeTimeDistanceRequest(string origin, string destination) : this(origin, destination, TravelMode.driving)
        {
        }

        public GeocodeTimeDistanceRequest(string origin, string destination, TravelMode travelMode)
        {
            this.Origin = origin;
            this.Destination = destination;
            this.TravelMode = travelMode;
        }
    }

    public class GeocodeTimeDistanceResponse
    {
        [JsonProperty("data")]
        public TimeDistanceData Data { get; set; }
    }
    #endregion "Map"
}
