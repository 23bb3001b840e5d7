// Compile-level stand-in for the Infragistics WPF controls (a commercial library that no package
// registry serves): the XAML namespaces the program's markup uses. It renders nothing.

using System.Windows.Markup;

// The XAML compiler only honours these in a referenced assembly, which is why the stand-in is its
// own project rather than a folder of the Vitesse project.
[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]
[assembly: XmlnsDefinition("http://infragistics.com/Editors", "Infragistics.Windows.Editors")]
