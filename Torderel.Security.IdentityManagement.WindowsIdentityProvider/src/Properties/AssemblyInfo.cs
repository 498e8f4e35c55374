// Added with the tests: they check the internal filter, comparer and sort rules.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Torderel.Security.Tests")]
