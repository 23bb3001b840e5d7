/*
 * Keeps a most-recent-first list of file paths and raises collection-changed events with the
 * position of each change, so a bound view can follow along. Adding a path moves it to the front,
 * but only when the file still exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace Vitesse.Lib
{
    class RecentFiles : IEnumerable<String>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null) CollectionChanged(this, e);
        }

        public const int MaxFiles = 5;

        private List<String> files;

        public RecentFiles()
        {
            files = new List<String>();
        }

        /// <summary>
        /// Remove runs first, so a path is never listed twice. If the file no longer exists, the
        /// call only drops it: adding a deleted path that sat at index 2 raises just a Remove at 2.
        /// </summary>
        public void Add(String filepath)
        {
            Remove(filepath);
            if (File.Exists(filepath))
            {
                files.Insert(0, filepath);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, filepath, 0));
            }
        }

        public void Remove(String filepath)
        {
            // List.IndexOf compares strings exactly, so paths differing only in case count as
            // different. An absent path raises no event.
            int index = files.IndexOf(filepath);
            if (index >= 0)
            {
                files.RemoveAt(index);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, filepath, index));
            }
        }

        public void Clear()
        {
            files.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<string> GetEnumerator()
        {
            return files.GetEnumerator();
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
}
