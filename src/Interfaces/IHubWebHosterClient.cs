/*
 * Typed SignalR client contract with one ReceiveMessage callback taking a reference-type payload.
 */
using System.Threading.Tasks;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces
{
    public interface IHubWebHosterClient<in TPayload>
        where TPayload : class
    {
        Task ReceiveMessage(TPayload payload);
    }
}
