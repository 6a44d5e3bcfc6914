/*
 * Unknown is declared first, so it is this enum's default value, 0.
 */
namespace GoogleMobileAds.Api {
    /// <summary>
    ///  Specifies a gender for demographic targeting in ad requests.
    /// </summary>
    public enum Gender {
      Unknown,
      Male,
      Female
    }
}
