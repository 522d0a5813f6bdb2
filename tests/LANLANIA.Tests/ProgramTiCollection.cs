using Xunit;

namespace LANLANIA.Tests
{
    // Tests that set the static Program.ti run one at a time in this collection.
    [CollectionDefinition("programti", DisableParallelization = true)]
    public class ProgramTiCollection
    {
    }
}
