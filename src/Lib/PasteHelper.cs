/*
 * Helpers for turning pasted clipboard text into rows and trimmed cells. A caller reads the
 * clipboard with GetText, splits it into rows with RowsSplit, splits each row into cells with
 * ColumnsSplit, and normalises single values with PasteCleanup.
 */
using Infragistics.Windows.Helpers;
using System;
using System.Collections.Generic;

namespace Vitesse.Lib {

    internal class PasteHelper {

        public static string PasteCleanup(string raw) {
            string data = raw.Trim();
            if (data != string.Empty) {
                data = data.Replace(",", " ").Replace(".", " ").Replace('\u00A0', ' ').Trim();
                int len;
                // Each pass halves runs of spaces, so the loop repeats until a pass no longer
                // shortens the text.
                do {
                    len = data.Length;
                    data = data.Replace("  ", " ");
                } while (data.Length != len);
                data = data.Trim();
            }
            return data;
        }

        /// <summary>
        /// "\r\n", "\r" and "\n" all count as row breaks. A "^" already in the text also splits a
        /// row. Empty rows inside the text are kept, and only trailing empty rows are dropped.
        /// </summary>
        public static List<string> RowsSplit(string text) {
            if (!string.IsNullOrWhiteSpace(text)) { 
                text = text.Replace("\r\n", "^");
                text = text.Replace("\r", "^").Replace("\n", "^");
                List<string> temp = new List<string>(text.Split('^'));
                while (temp.Count>0 && String.IsNullOrEmpty(temp[temp.Count-1])) {
                    temp.RemoveAt(temp.Count-1);
                }
                return temp;
            } else {
                return new List<string>(0);
            }
        }

        /// <summary>
        /// Splits on tab by default and trims every cell, so empty cells stay in place and column
        /// positions are kept.
        /// </summary>
        public static List<string> ColumnsSplit(string text, char separator='\t') {
            List<string> temp = new List<string>(text.Split(separator));
            for (int i=0; i<temp.Count; i++) {
                temp[i] = temp[i].Trim();
            }
            return temp;
        }

        public static string GetText() {
            // Any clipboard failure yields an empty string instead of an exception.
            try {
                return ClipboardHelper.GetText();
            } catch {
                return "";
            }
        }
    }
}
