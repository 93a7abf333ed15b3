namespace FenmeVex.ViewModel
{
    /// <summary>
    /// The main window tab that is shown; IndexPage before any tab was chosen.
    /// </summary>
    public enum MainWindowRoute
    {
        IndexPage,
        ConferencesPage,
        ContactsPage,
        FoldersPage,
        SettingsPage,
    }
}
