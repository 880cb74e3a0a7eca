/*
 * Contract that checks asynchronously for an update and applies one, returning a DatabaseVersion.
 */
using System.Threading.Tasks;
namespace PridaRio
{
    public interface ICheckForUpdate
    {
        Task<bool> CheckForUpdate();
        Task<DatabaseVersion> Update(UpdateViewModel viewModel);
    }
}
