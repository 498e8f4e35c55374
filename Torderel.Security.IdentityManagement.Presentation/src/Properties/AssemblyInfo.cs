// Lets the tests read the messages a view shows beside its fields (the options' error provider).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Torderel.Security.Tests")]
