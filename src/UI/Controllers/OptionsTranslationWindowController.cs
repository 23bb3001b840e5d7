/*
 * Dialog controller for editing one language's translations. The constructor loads the named
 * language from the Language singleton. If that lookup throws, it starts an empty, unnamed set and
 * marks it as new. Save either adds the new set or copies the modified entries into the stored
 * one, writes translations only when something changed, and closes the dialog with a true result.
 * Delete removes an existing, non-built-in language after confirmation. Modified, Deleted and
 * IsNew stay readable for the caller after the dialog closes.
 */
using System;
using System.Windows;

using Vitesse.UI.Controllers.BackingData;

using Vitesse.Options;

namespace Vitesse.UI.Controllers
{
    class OptionsTranslationWindowController : UIController<OptionsTranslationWindow>
    {
        #region Data

        public TranslationList Translations { get; private set; }
        public bool Modified { get; private set; }
        public bool Deleted { get; private set; }
        public bool IsNew { get; private set; }
        /// <summary>
        /// Stays true for an existing language and becomes false only when the constructor starts a
        /// new set.
        /// </summary>
        public bool NoRename { get; private set; } = true;

        public OptionsTranslationWindowController(OptionsTranslationWindow window, string language = "") :
            base(window)
        {
            Translations translations;
            // Any exception from the lookup is treated as the language not existing.
            try
            {
                translations = Language.GetInstance().Translations(language);
            }
            catch
            {
                translations = new Translations("");
                IsNew = true;
                NoRename = false;
            }
            Translations = new TranslationList(translations);
            CommandsBind();
        }
        #endregion // Data

        #region Restart

        private void RestartWarning()
        {
            MessageBox.Show(Control, "Vitesse restart required for all language changes to take effect.", "Language Changed", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion // Restart

        #region Commands
        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ResetDefaultsCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }

        private void CommandsBind()
        {
            SaveCommand = new RelayCommand(Save_Executed, Save_CanExecute);
            CancelCommand = new RelayCommand(Cancel_Executed, null);
            ResetDefaultsCommand = new RelayCommand(ResetDefaults_Executed, null);
            DeleteCommand = new RelayCommand(DeleteCommand_Execute, DeleteCommand_CanExecute);
        }

        #region SaveCommand
        private void Save_Executed(object p)
        {
            Language language = Language.GetInstance();
            Translations translations;
            if (IsNew)
            {
                // For a new set, a successful lookup of the chosen name means the name is already
                // taken. The user is told, and the dialog stays open with nothing saved.
                try
                {
                    translations = language.Translations(Translations.Name);
                    MessageBox.Show($"{Translations.Name} already defined", "Language Exists", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                catch
                {
                    // Lookup failure means the name is free, so every entry is copied whether
                    // edited or not.
                    translations = new Translations(Translations.Name);
                }
                foreach (TranslationList.Group group in Translations.Groups)
                {
                    foreach (TranslationList.Group.Entry entry in group.Translations)
                    {
                        translations[entry.Key] = entry.Translation;
                    }
                }
                language.AddTranslations(translations);
                // A new set always counts as modified, so it is always written out.
                Modified = true;
            }
            else
            {
                translations = language.Translations(Translations.Name);

                foreach (TranslationList.Group group in Translations.Groups)
                {
                    foreach (TranslationList.Group.Entry entry in group.Translations)
                    {
                        // Only edited entries are copied, and Modified is set only if at least one
                        // was. With no edits, nothing is saved and no restart warning is shown.
                        if (entry.Modified)
                        {
                            translations[entry.Key] = entry.Translation;
                            Modified = true;
                        }
                    }
                }
            }
            if (Modified)
            {
                language.SaveTranslations();
                // Only changes to an existing language trigger the restart warning; a newly added
                // language does not.
                if (!IsNew)
                {
                    RestartWarning();
                }
            }
            // The dialog closes with a true result even when nothing was changed.
            Control.DialogResult = true;
            Control.Close();
        }

        private bool Save_CanExecute(object p)
        {
            // For example, a new set with a blank or whitespace-only name cannot be saved, while
            // an existing language always can.
            return !IsNew || !String.IsNullOrWhiteSpace(Translations.Name);
        }
        #endregion // SaveCommand

        #region CancelCommand
        private void Cancel_Executed(object p)
        {
            Control.DialogResult = false;
            Control.Close();
        }
        #endregion // CancelCommand

        #region ResetDefaultsCommand
        private void ResetDefaults_Executed(object p)
        {
            // Any exception from loading the defaults or indexing a key is swallowed. Entries
            // already reset stay reset, and the rest keep their current text.
            try
            {
                Translations translations = Language.GetInstance().DefaultTranslations(Translations.Name);
                foreach (TranslationList.Group group in Translations.Groups)
                {
                    foreach (TranslationList.Group.Entry entry in group.Translations)
                    {
                        entry.Translation = translations[entry.Key];
                    }
                }
            }
            catch
            {
            }
        }
        #endregion // ResetDefaultsCommand

        #region DeleteCommand
        private void DeleteCommand_Execute(object p)
        {
            // Cancel is the default button. On Cancel nothing is deleted, but the dialog still
            // closes with a true result.
            if (MessageBox.Show($"Delete {Translations.Name}?", "Delete Language", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
            {
                Language language = Language.GetInstance();
                language.DeleteTranslations(Translations.Name);
                Deleted = true;
                // The deletion is written out immediately rather than waiting for Save.
                language.SaveTranslations();
            }
            Control.DialogResult = true;
            Control.Close();
        }

        private bool DeleteCommand_CanExecute(object p)
        {
            // Built-in languages and new, unsaved sets cannot be deleted.
            return !Translations.BuiltIn && !IsNew;
        }
        #endregion // DeleteCommand
        #endregion // Commands
    }
}
