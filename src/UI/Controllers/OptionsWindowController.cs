/*
 * Backs the options dialog: the constructor copies paper size, colour printing and club display
 * from the shared Preferences instance into local fields and creates child controllers for
 * countries and the track filter. Edits stay in those fields until Save writes them back, asks the
 * child controllers to save, then switches the current language and warns about a restart if the
 * language or its translations changed. Language editing opens a modal translation dialog and
 * records whether it changed or deleted a translation. Cancel closes the window without writing
 * anything back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Vitesse.Lib;
using Vitesse.Options;
using Vitesse.Reports;

namespace Vitesse.UI.Controllers
{
    /// <summary>
    /// Options Window Controller
    /// </summary>
    internal class OptionsWindowController : UIController<OptionsWindow>
    {

        public OptionsWindowController(OptionsWindow window)
            : base(window)
        {
            CountryController = new OptionsCountryController(Control.Countries);

            // Values are copied rather than bound to Preferences, so Cancel can discard edits just
            // by closing the window.
            var prefs = Preferences.GetInstance();

            paperSize = prefs.PaperSize;
            printColor = prefs.PrintColor;
            showClubs = prefs.ShowClubs;

            // The track filter editor is given the stored filter and is asked to save only from
            // Save_Executed.
            TrackFilterController = new TrackFilterEditorController(Control.TrackFilter, prefs.TrackFilter);

            CommandsBind();
        }

        #region properties

        public EnumDescriptions<PaperSize> PaperSizeDescriptions { get; } = new EnumDescriptions<PaperSize>();

        public PaperSize PaperSize
        {
            get { return paperSize; }
            set { SetField(ref paperSize, value); }
        }
        private PaperSize paperSize;

        public Boolean PrintColor
        {
            get { return printColor; }
            set { SetField(ref printColor, value); }
        }
        private Boolean printColor;

        public bool ShowClubs
        {
            get { return showClubs; }
            set { SetField(ref showClubs, value); }
        }
        private bool showClubs;

        private TrackFilterEditorController TrackFilterController
        {
            get;
            set;
        }

        public IEnumerable<string> Languages
        {
            get { return Options.Language.GetInstance().Languages; }
        }

        /// <summary>
        /// Starts from the language in force when the controller is created; Save compares it with
        /// the live value to decide whether anything changed.
        /// </summary>
        private string currentLanguage = Options.Language.GetInstance().Current;
        public string CurrentLanguage
        {
            get { return currentLanguage; }
            set { SetField(ref currentLanguage, value); }
        }

        /// <summary>
        /// Set by EditTranslations after an edit or a deletion, so Save shows the restart warning
        /// even when the selected language name is unchanged.
        /// </summary>
        private bool TranslationsModified
        {
            get;
            set;
        }

        private OptionsCountryController CountryController
        {
            get;
            set;
        }


        #region events

        public delegate void CacheClearedHandler();
        public event CacheClearedHandler CacheCleared;
        /// <summary>
        /// Raises CacheCleared; with no subscribers it does nothing.
        /// </summary>
        private void OnCacheCleared()
        {
            if (CacheCleared != null)
            {
                CacheCleared();
            }
        }
        #endregion

        #region language editing
        /// <summary>
        /// Shows the translation dialog modally over the options window and acts only on an OK
        /// result: a deletion resets the selection to what Language reports as current, and a
        /// modification selects the edited translation by its name. AddLang calls this without a
        /// language.
        /// </summary>
        private void EditTranslations(string language = "")
        {
            var window = new OptionsTranslationWindow();
            var controller = new OptionsTranslationWindowController(window, language);

            window.Owner = Control;

            if (window.ShowDialog() == true)
            {
                if (controller.Deleted)
                {
                    CurrentLanguage = Options.Language.GetInstance().Current;
                    TranslationsModified = true;
                }
                else if (controller.Modified)
                {
                    TranslationsModified = true;

                    CurrentLanguage = controller.Translations.Name;
                }
            }
        }
        #endregion

        private void RestartWarning()
        {
            MessageBox.Show(Control, "Vitesse restart required for all language changes to take effect.", "Language Changed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        #endregion

        #region commands

        public RelayCommand SaveCommand
        {
            get;
            private set;
        }

        public RelayCommand CancelCommand
        {
            get;
            private set;
        }

        public RelayCommand ClearCacheCommand
        {
            get;
            private set;
        }

        public RelayCommand EditLangCommand
        {
            get;
            private set;
        }

        public RelayCommand AddLangCommand
        {
            get;
            private set;
        }

        private void CommandsBind()
        {
            SaveCommand = new RelayCommand(Save_Executed, null);
            CancelCommand = new RelayCommand(Cancel_Executed, null);
            ClearCacheCommand = new RelayCommand(ClearCache_Executed, null);
            EditLangCommand = new RelayCommand(EditLang_Executed, null);
            AddLangCommand = new RelayCommand(AddLang_Executed, null);
        }

        private void Save_Executed(object p)
        {
            var prefs = Preferences.GetInstance();
            prefs.PaperSize = this.PaperSize;
            prefs.PrintColor = this.PrintColor;
            prefs.ShowClubs = this.ShowClubs;

            TrackFilterController.Save();

            prefs.Save();

            CountryController.SaveChanges();

            var lang = Options.Language.GetInstance();

            // Example: the language is unchanged but a translation was edited, so
            // TranslationsModified is true, Current is reassigned the same name and the warning
            // still appears.
            if (lang.Current.Equals(currentLanguage) == false || TranslationsModified == true)
            {
                lang.Current = currentLanguage;

                RestartWarning();
            }

            Control.Close();
        }

        private void Cancel_Executed(object p)
        {
            Control.Close();
        }

        private void ClearCache_Executed(object p)
        {
            // Cancel is the default button, so dismissing the prompt leaves the cache intact;
            // subscribers are notified only after the cache has been cleared.
            if (MessageBox.Show(Control, "Clear cached skater, country and track data?\n(On next restart Vitesse will take longer to load.)", "Clear Cache", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
            {
                GlobalListsManager.ClearCache();

                OnCacheCleared();
            }
        }


        private void EditLang_Executed(object p)
        {
            EditTranslations(this.CurrentLanguage);
        }


        private void AddLang_Executed(object p)
        {
            EditTranslations();
        }

        #endregion
    }
}
