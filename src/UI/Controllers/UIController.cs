/*
 * Base for the UI controllers. It stores the control it drives, makes itself that control's
 * DataContext so XAML bindings resolve against the controller, and supplies property change
 * notification for subclasses.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Vitesse.UI.Controllers
{
  abstract class UIController<ControlT> : INotifyPropertyChanged where ControlT : Control
  {
    #region PUBLIC MEMBERS

    public ControlT Control { get; protected set; }

    #endregion

    #region CONSTRUCTOR

    public UIController(ControlT control)
    {
      Control = control;

      // In MVC pattern DataContext will generally be ViewModel instance.
      // In MVP it will usually be VM/M class.
      Control.DataContext = this;
    }

    #endregion

    #region OBSERVED PROPERTIES

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      // The event is null when nothing is listening.
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Assigns and notifies only when the default equality comparer sees a difference. The name
    /// defaults to the calling property, and the returned flag lets callers run follow-up work only
    /// on real changes.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
      if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
      {
        field = value;
        OnPropertyChanged(propertyName);
        return true;
      }

      return false;
    }

    #endregion
  }

}
