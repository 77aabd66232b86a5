/*
 * Checks that RasterOutOfMemoryException takes its default message from the library's resource
 * text, leading space included, and uses a caller's message instead when one is given.
 */
using LANNOLOR.Solutions.GISManager.Common;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void RasterOutOfMemoryMessageComesFromResourcesUnlessTheCallerGivesOne()
        {
            Assert.Equal(" Cannot allocate a raster with the specified size. The requested area is too big. Choose a smaller area or a coarser resolution.",
                new RasterOutOfMemoryException().Message);
            Assert.Equal("Raster too large", new RasterOutOfMemoryException("Raster too large").Message);
        }
    }
}
