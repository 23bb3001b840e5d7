/*
 * Options controller that owns a CountryNativeList, created together with the controller, and
 * forwards SaveChanges to that list.
 */
using Vitesse.UI.Controllers.BackingData;

namespace Vitesse.UI.Controllers
{
    class OptionsCountryController : UIController<OptionsCountry>
    {
        #region Data

        public CountryNativeList Countries { get; private set; } = new CountryNativeList();
        #endregion // Data

        public OptionsCountryController(OptionsCountry control) :
            base(control)
        {
        }

        public void SaveChanges()
        {
            Countries.SaveChanges();
        }
    }
}
