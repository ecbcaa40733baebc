// Stand-in for GMap.NET's map providers (namespace GMap.NET.MapProviders): each names an imagery
// source; none fetches tiles.
namespace GMap.NET.MapProviders
{
    public abstract class GMapProvider
    {
        /// <summary>
        /// Every provider here shares MercatorProjection.Instance; in GMap.NET, Projection is
        /// abstract and each provider supplies its own.
        /// </summary>
        public MercatorProjection Projection
        {
            get { return MercatorProjection.Instance; }
        }
    }

    public class GoogleHybridMapProvider : GMapProvider
    {
        public static readonly GoogleHybridMapProvider Instance = new GoogleHybridMapProvider();
    }

    public class BingHybridMapProvider : GMapProvider
    {
        public static readonly BingHybridMapProvider Instance = new BingHybridMapProvider();
    }

    public class YahooHybridMapProvider : GMapProvider
    {
        public static readonly YahooHybridMapProvider Instance = new YahooHybridMapProvider();
    }

    public class OpenStreetMapQuestHybridProvider : GMapProvider
    {
        public static readonly OpenStreetMapQuestHybridProvider Instance = new OpenStreetMapQuestHybridProvider();
    }

    public class NearHybridMapProvider : GMapProvider
    {
        public static readonly NearHybridMapProvider Instance = new NearHybridMapProvider();
    }

    public class OviHybridMapProvider : GMapProvider
    {
        public static readonly OviHybridMapProvider Instance = new OviHybridMapProvider();
    }

    public class WikiMapiaMapProvider : GMapProvider
    {
        public static readonly WikiMapiaMapProvider Instance = new WikiMapiaMapProvider();
    }
}
