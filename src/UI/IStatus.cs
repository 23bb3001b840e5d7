/*
 * Contract for a status display holding a message and a progress flag; Update sets both with an
 * optional timeout, and Clear resets them.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Vitesse.UI
{
    interface IStatus
    {
        string Message { get; }
        bool ShowProgress { get; }
        void Update(string message, bool showProgress = false, uint? timeout = null);
        void Clear();
    }
}
