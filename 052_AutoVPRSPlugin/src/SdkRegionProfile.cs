/*
 * Defines the fixed set of SDK region profiles and decides whether a recognition feature belongs
 * to a given profile. Each profile stores its countries as codes split from a space-separated
 * list, where "*" means every country. A feature matches when the profile is the wildcard.
 * Otherwise it must pass FeatureFilter._K4G1MsFE1GkGrDYQttsk4Hxo6Vf, and the string resolved from
 * its first app feature must equal one of the profile's codes, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AutoVPRSPlugin.Core.Settings;

using CommonTools;

using PlateRecognition.Common;
using PlateRecognition.Server.Calvara.Features.FeatureXml;

internal class SdkRegionProfile
{
    /// <summary>
    /// Holds the app being tested, so its instance method can be passed to Any as a predicate over
    /// the country codes.
    /// </summary>
    private sealed class AppNameMatcher
    {
        public CalvaraXmlFeatureApp App;

        internal bool MatchesAppName(string appName)
            => appName.Equals(AppNameResolver._yjbVpETcXXGllxPFOIlzRmknfLD(App),
                StringComparison.CurrentCultureIgnoreCase);
    }

    private readonly string _id;
    private readonly string _name;
    private readonly List<string> _countries;

    public string Id
        => _id;

    private string Name
        => _name;

    private List<string> Countries
        => _countries;

    private bool IsAllCountries
        => Countries.Contains("*");

    private SdkRegionProfile(string id, string name, string countries)
    {
        _id = id;
        _name = name;
        // Splits on single spaces only, so "kz tj uz" gives three codes, while doubled spaces
        // would add empty entries. Codes repeated within a list have no effect, because matching
        // uses Any.
        _countries = countries.Split(' ').ToList();
    }

    /// <summary>
    /// The wildcard check comes first, so a "*" profile such as 3998 accepts a feature without
    /// running the filter or looking at its apps.
    /// </summary>
    public bool MatchesFeature(CalvaraXmlFeature feature)
        => IsAllCountries || MatchesCountry(feature);

    private bool MatchesCountry(CalvaraXmlFeature feature)
    {
        var matcher = new AppNameMatcher();
        if (!FeatureFilter._K4G1MsFE1GkGrDYQttsk4Hxo6Vf(feature))
            return false;

        // Only the first app feature is examined, so a feature with no app features never matches.
        matcher.App = feature.AppFeatures.FirstOrDefault();
        if (matcher.App == null)
            return false;

        // Example: for profile 8009, an app that resolves to "CN" matches the code "cn" because
        // case is ignored under the current culture.
        return Countries.Any(matcher.MatchesAppName);
    }

    public static readonly List<SdkRegionProfile> KnownProfiles =
        new List<SdkRegionProfile>
        {
            new SdkRegionProfile("3998", "SDK 2.5 World(all countries)", "*"),
            new SdkRegionProfile("8002", "SDK 2.5 Europe (all)",
                "os pmr ab by bg hu md pl ro ru sk ua cz ge tr at al ad be va gb de gr dk ie is es it lv lt li lu mk mt md mc nl no sm rs si fi fr hr me ch se ee rk"),
            new SdkRegionProfile("8003", "SDK 2.5 Europe (east)",
                "os pmr ab by bg hu md pl ro ru sk ua cz ge tr"),
            new SdkRegionProfile("8004", "SDK 2.5 Asia (all)",
                "tr af az am bh ge il jo iq ir ye qa cy kw lb ae om sa sy eg kz tj uz ir ru mn kg tm af bd bt in mv np pk lk vn kh la mm th my bn tl id sg ph tw cn tw jp kp kr mn"),
            new SdkRegionProfile("8005", "SDK 2.5 Asia (central)",
                "kz tj uz ir ru mn kg tm"),
            new SdkRegionProfile("8006", "SDK 2.5 Asia (arabic)",
                "tr af az am bh ge il jo iq ir ye qa cy kw lb ae om sa sy eg"),
            new SdkRegionProfile("8007", "SDK 2.5 Asia (India)", "af bd bt in mv np pk lk"),
            new SdkRegionProfile("8008", "SDK 2.5 Asia (Indo-China)",
                "vn kh la mm th my bn tl id sg ph tw"),
            new SdkRegionProfile("8009", "SDK 2.5 Asia (China)", "cn tw jp kp kr mn"),
            new SdkRegionProfile("8010", "SDK 2.5 Africa (north)", "dz eg eh ly ma sd tn ss"),
            new SdkRegionProfile("8011", "SDK 2.5 Africa (all) ",
                "dz eg eh ly ma sd tn ss ao bj bw bf bi ga gm gh gn gw dj zm eh zw cv cm ke km cg cd ci ls lr mu mr mg mw ml mz na ne ng rw st sz sc sn so sd sl tz tg ug cf td gq er et za ss"),
            new SdkRegionProfile("8012", "SDK 2.5 America (north)", "us ca cr"),
            new SdkRegionProfile("8013", "SDK 2.5 America (latin)",
                "ag bs bb bz ht gt hn gd dm do cu mx ni pa sv vc kn lc tt jm ar bo br ve gy co py pe sr uy cl ec"),
            new SdkRegionProfile("8014", "SDK 2.5 Australia Oceania",
                "au vu ki mh fm nr nz pw pg ws sb to tv fj"),
            new SdkRegionProfile("8015", "SDK 2.5 CIS",
                "os pmr ab az am by ge kz kg lv lt md ru tj tm uz ua ee mn")
        };
}
