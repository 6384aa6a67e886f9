/*
 * Declares asynchronous command handler contracts. One completes with no value, and the other
 * returns TResponse, tied to the command through the ICommand<TResponse> constraint.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.CQRS
{
    /// <summary>
    /// Handler for a <see cref="ICommand"/>.
    /// </summary>
    public interface ICommandHandler<in TCommand>
        where TCommand : ICommand
    {
        /// <summary>
        /// The token defaults to none, so callers may omit it.
        /// </summary>
        System.Threading.Tasks.Task Handle(
            TCommand command,
            System.Threading.CancellationToken cancellationToken = default);
    }

    /// <inheritdoc cref="ICommandHandler{TCommand}"/>
    public interface ICommandHandler<in TCommand, TResponse>
        where TCommand : ICommand<TResponse>
    {
        System.Threading.Tasks.Task<TResponse> Handle(
            TCommand command,
            System.Threading.CancellationToken cancellationToken = default);
    }
}
