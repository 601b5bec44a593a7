/*
 * Builds the example director and hoster, links them both ways, and runs the host until it stops.
 */
using System.Threading.Tasks;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr.Example
{
    public static class Program
    {
        public static async Task Main()
        {
            var director = new DirectorSrv();

            using (var hoster = new WebHoster(director))
            {
                // Set before running, so replies can be answered through this hoster.
                director.Hoster = hoster;
                // Runs until Ctrl+C stops the host.
                await hoster.RunAsync();
            }
        }
    }
}
