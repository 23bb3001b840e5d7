/*
 * Country editor for creating a country. It starts with an empty abbreviation and name. Only when
 * the base Save succeeds does it add a new ParticipatingCountry, built from those values, to the
 * competition's countries.
 */
using Vitesse.Competition.Countries;

namespace Vitesse.UI.Controllers
{
    class NewCountryController : CountryEditorController
    {
        public NewCountryController(CountryEditor window, Competition.Competition competition) :
            base(window, competition, "", "")
        {
        }

        protected override bool Save()
        {
            if (base.Save())
            {
                Competition.Countries.Add(new ParticipatingCountry(Abbrev, Name, null, true));
                return true;
            }
            return false;
        }
    }
}
