// Stand-in for Awesome.Iiko's view session, which hosts the plug-in's windows inside iikoFront.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
