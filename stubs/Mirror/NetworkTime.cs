// Stand-in for Mirror's NetworkTime (server and client share one process, so the round trip takes no time), not Mirror's code.
namespace Mirror
{
    public static class NetworkTime
    {
        public static double rtt => 0;
    }
}
