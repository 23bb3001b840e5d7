/*
 * A lazily created single instance that tracks one open setup window per race. It keeps two
 * dictionaries as mirror images, so either side can be found from the other. Add registers a pair
 * and subscribes to the window's Closed event. When a window closes, its handler removes the pair
 * from both maps and unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Vitesse.Competition.Races;

namespace Vitesse.UI {
	class RaceSetupWindows : IEnumerable<Window> {
		static private RaceSetupWindows instance = null;
		/// <summary>
		/// This map and Races must always hold the same pairs in opposite directions, because
		/// Remove looks up one map to clean the other.
		/// </summary>
		private Dictionary<Race, Window> Windows { get; set; }
		private Dictionary<Window,Race> Races { get; set; }

		private RaceSetupWindows() {
			this.Windows = new Dictionary<Race, Window>();
			this.Races = new Dictionary<Window, Race>();
		}

		public int Count { get { return this.Windows.Count; } }
		public bool  Contains(Race race) { return this.Windows.ContainsKey(race); }

		public void Add(Race race, Window window) {
			this.Windows[race] = window;
			this.Races[window] = race;
			window.Closed += new EventHandler(Window_Closed);
		}
		private void Remove(Race race) {
			Window window = this.Windows[race];
			window.Closed -= new EventHandler(Window_Closed);
			this.Races.Remove(window);
			this.Windows.Remove(race);
		}
		/// <summary>
		/// Returns null for a race without a registered window, rather than throwing as the
		/// dictionary indexer would.
		/// </summary>
		public Window this[Race race] {
		  get { 
			 if(this.Contains(race))
				 return this.Windows[race];
			 return null;
		 }
		}
		/// <summary>
		/// Loops over a copy because each Close raises Closed, which removes entries from Windows
		/// mid-loop. Each window is restored and activated before closing. The result is false if
		/// any window cancelled its close and so stayed registered.
		/// </summary>
		public bool CloseAll() {
			foreach(Window window in new List<Window>(this.Windows.Values)) {
				window.WindowState = WindowState.Normal;
				window.Activate();
				window.Close();
			}
			return (this.Windows.Count == 0);
		}
		private void Window_Closed(object sender, EventArgs e) {
			Window window = sender as Window;
			if(window != null && this.Races.ContainsKey(window)) {
				Remove(this.Races[window]);
			}
		}

		public IEnumerator<Window> GetEnumerator() {
			return this.Windows.Values.GetEnumerator();
		}
		private IEnumerator GetEnumeratorT() {
			return GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumeratorT();
		}

		/// <summary>
		/// Creates the instance on the first call and returns that same instance on every later
		/// call.
		/// </summary>
		static public RaceSetupWindows GetInstance() {
			if(instance == null)
				instance = new RaceSetupWindows();
			return instance;
		}
	}
}
