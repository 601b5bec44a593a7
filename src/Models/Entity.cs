/*
 * Plain data holder pairing a name with a password.
 */
using Microsoft.AspNetCore.SignalR;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr.Models
{
    public class Entity
    {
        public string Name { get; set; }
        public string Password { get; set; }
    }

}
