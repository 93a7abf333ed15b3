// Stand-in for WPF's PresentationFramework, which Mono lacks, for the Mono test run only (never
// shipped with the program). It holds just the type that the service layer's signatures name, so
// that Mono can load the classes that carry those signatures.
using System.Reflection;
[assembly: AssemblyVersion("4.0.0.0")]
namespace System.Windows { public class FrameworkElement { } }
