/*
 * A UI request: an action name and its parameters string.
 */
namespace IXVEVO.Vision.Models.DNA
{
    public class JsonRequest
    {
        public string Action { get; set; }
        public string Parameters { get; set; }
    }
}
