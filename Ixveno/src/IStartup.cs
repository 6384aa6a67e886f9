/*
 * Contract for an asynchronous initialization step that callers await through its task.
 */
namespace Ixveno;

public interface IStartup
{
    Task InitializeAsync();
}
