/*
 * Gives race types their display text from the current Language instance. RaceTypeString pairs one
 * type with its text. RaceTypeStrings enumerates those pairs for Ladies, Men and Mixed, in that
 * order, and has an indexer that looks up the text for any type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vitesse.Options;

namespace Vitesse.Competition.Races
{
    class RaceTypeString
    {
        private Race.RaceType key;

        public RaceTypeString(Race.RaceType raceType)
        {
            key = raceType;
        }

        public Race.RaceType Key
        {
            get { return key;  }
        }

        /// <summary>
        /// Looked up on every read rather than stored, so the text follows whatever the Language
        /// instance returns at that moment.
        /// </summary>
        public string Value
        {
            get { return Language.GetInstance()[key]; }
        }
    }

    class RaceTypeStrings : IEnumerable<RaceTypeString>
    {
        List<RaceTypeString> strings = new List<RaceTypeString>()
        {
            new RaceTypeString(Race.RaceType.Ladies),
            new RaceTypeString(Race.RaceType.Men),
            new RaceTypeString(Race.RaceType.Mixed)
        };

        /// <summary>
        /// Works for any race type, including types that are not in the enumerated list.
        /// </summary>
        public string this[Race.RaceType rt]
        {
            get
            {
                return Language.GetInstance()[rt];
            }
        }

        #region IEnumerable<RaceTypeString>

        public IEnumerator<RaceTypeString> GetEnumerator()
        {
            return strings.GetEnumerator();
        }

        private IEnumerator GetEnumeratorT()
        {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorT();
        }

        #endregion

        private int IndexOf(RaceTypeString t)
        {
            return strings.TakeWhile(x => { return x != t; }).Count();
        }
    }
}
