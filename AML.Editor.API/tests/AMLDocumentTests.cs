/*
 * Checks that an upper-case .AMLX path counts as an AML container and a plain .aml path does not.
 */
using Xunit;

namespace AML.Editor.API.Tests
{
    public class AMLDocumentTests
    {
        [Fact]
        public void ContainerIsToldByExtension()
        {
            Assert.True(new AMLDocument("/data/plant.AMLX").IsAMLContainer);
            Assert.False(new AMLDocument("/data/plant.aml").IsAMLContainer);
        }
    }
}
