/*
 * Describes an item by drive letter, label and path, and raises property-change notifications.
 */
using System.ComponentModel;


namespace DriveLocking.Interfaces
{
    public interface IItem : INotifyPropertyChanged
    {
        string DriveLetter {  get; }
        string Label {  get; }
        string Path {  get; }
    }
}
