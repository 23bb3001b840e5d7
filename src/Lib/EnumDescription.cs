/*
 * Reads display names for enum values from their Description attributes, falling back to the
 * value's name. EnumDescriptions offers these names as a sorted table for one enum type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vitesse.Lib
{
    public class EnumDescriptions<T> : IEnumerable<KeyValuePair<T, string>>
    {
        private SortedList<T, string> descriptions;

        public EnumDescriptions()
        {
            descriptions = new SortedList<T, string>();
            // Enum.GetValues requires T to be an enum type. Entries are kept in ascending order of
            // the underlying values, and enumeration follows that order.
            foreach (var v in Enum.GetValues(typeof(T)))
            {
                descriptions.Add((T)v, EnumDescription.GetDescription((Enum)v));
            }
        }

        public string this[T key]
        {
            // An unknown key throws KeyNotFoundException from the SortedList.
            get { return descriptions[key]; }
        }

        public IEnumerator<KeyValuePair<T, string>> GetEnumerator()
        {
            return descriptions.GetEnumerator();
        }

        private System.Collections.IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }
    }

    public static class EnumDescription
    {
        /// <summary>
        /// Extension method that returns the Description text when the value's field carries one,
        /// and the value's name otherwise.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var attribute = value
                .GetType()
                .GetField(value.ToString())
                .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)
                .FirstOrDefault() as System.ComponentModel.DescriptionAttribute;

            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
