/*
 * Holds one age-class rule: the highest racing age it covers and its class label.
 */
namespace Vitesse.Lib
{
    class AgeClassRule
    {
        public byte SeasonAge { get; private set; }
        public string AgeString { get; private set; }

        public AgeClassRule(byte seasonAge, string ageString)
        {
            SeasonAge = seasonAge;
            AgeString = ageString;
        }
    }
}
