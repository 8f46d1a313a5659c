// Stand-in for AwsGeoStatistics, the app's client of a remote service that collects where
// connections come from: that service is a server on the internet, which this machine can't reach. The app
// only stops it when it closes; it sends nothing.
namespace GalroLio.Common
{
    public class AwsGeoStatistics
    {
        public static AwsGeoStatistics Instance { get; } = new AwsGeoStatistics();

        public void Stop()
        {
        }
    }
}
