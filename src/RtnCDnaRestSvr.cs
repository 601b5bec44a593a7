/*
 * Base code 4000, added to level offsets to form logger event ids.
 */
namespace IXVEVO.Vision.Dirctr.DNA.RestSvr
{
    public static class RtnCDnaRestSvr
    {
        public static int Code { get { return 4000; } }
    }
}
