using AlteZo;
using AvDLL;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class EngineLicenceTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData(new byte[] { 1, 2, 3, 4 })]
        public void PlayerThrowsLicenseExceptionWhenTheEngineRefuses(byte[] licence)
        {
            // Both a null licence and a short one are refused, and the refusal surfaces as
            // LicenseException.
            Assert.Throws<LicenseException>(() => new Player(new Player.License(licence), (IVideoReceiver)null));
        }

        [Fact]
        public void LicenceFromAMissingFileThrowsLicenseException()
        {
            // A missing file also gives LicenseException, not FileNotFoundException.
            Assert.Throws<LicenseException>(() => new Player.License("/nonexistent/licence.bin"));
        }

        [Theory]
        [InlineData("", 0u)]
        [InlineData("licence", 7u)]
        public void AlteZoInitLibraryThrowsMediaExceptionWhenTheEngineRefuses(string licence, uint len)
        {
            // An empty licence is refused as much as a wrong one.
            Assert.Throws<MediaException>(() => MediaProcessor.AlteZoInitLibrary(licence, len));
        }
    }
}
