using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MIBImport.Tests")]
