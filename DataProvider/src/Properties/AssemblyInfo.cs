using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MIBImport")]
[assembly: InternalsVisibleTo("MIBImport.Tests")]
