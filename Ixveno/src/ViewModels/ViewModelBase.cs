/*
 * Base for the view models here, supplying property change notification and a logger shared by all
 * subclasses.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reflection;
using log4net;

namespace Ixveno.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Evaluated once for the class, so the declaring type is always ViewModelBase and every
        /// subclass logs under that one name.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger($"Ixveno.{MethodBase.GetCurrentMethod().DeclaringType.Name}");

        public ILog Logger
        {
            get { return _logger; }
        }

        

        #region Constructors

        public ViewModelBase()
        {

        }

        #endregion //Constructors

        #region Public Methods
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name when no argument is given; the
        /// null-conditional call skips raising when nothing is subscribed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // Public Methods
        #endregion

        #region IDispose Members
        /// <summary>
        /// Does nothing here; the import list overrides it to detach its item handlers.
        /// </summary>
        public virtual void Dispose()
        {

        } 
        #endregion
    }
}
