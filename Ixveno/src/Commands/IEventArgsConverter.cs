/*
 * Converts one object, with a parameter, into another value for event handling.
 */
namespace Ixveno.Commands;

public interface IEventArgsConverter
{
    object Convert(object value, object parameter);
}
