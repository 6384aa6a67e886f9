/*
 * Declares asynchronous query handler contracts. One completes with no value, and the other
 * returns TResponse, bound through the IQuery<TResponse> constraint.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.CQRS
{
    /// <summary>
    /// Handler for a <see cref="IQuery"/>.
    /// </summary>
    public interface IQueryHandler<in TQuery>
        where TQuery : IQuery
    {
        System.Threading.Tasks.Task Handle(
            TQuery query,
            System.Threading.CancellationToken cancellationToken = default);
    }

    /// <inheritdoc cref="IQueryHandler{TQuery}"/>
    public interface IQueryHandler<in TQuery, TResponse>
        where TQuery : IQuery<TResponse>
    {
        /// <summary>
        /// The token is optional and defaults to none.
        /// </summary>
        System.Threading.Tasks.Task<TResponse> Handle(
            TQuery query,
            System.Threading.CancellationToken cancellationToken = default);
    }
}
