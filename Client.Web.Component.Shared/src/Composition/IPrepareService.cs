/*
 * Contract for an asynchronous preparation step, plus a flag reporting whether it has started.
 */
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Composition;

public interface IPrepareService
{
	bool Started { get; }
	Task PrepareAsync();
}
