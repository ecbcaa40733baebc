/*
 * Checks ApplicationData through its public members. Recent files must survive an XML save and
 * load, a missing file must load as empty data, and the serial checks must refuse bad input.
 */
using System;
using System.IO;
using belteFen.Models;
using Xunit;

namespace belteFen.Tests
{
    public class ApplicationDataTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder, which
        /// Dispose deletes with its contents.
        /// </summary>
        private readonly string m_folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void RecentFilesSurviveSaveAndLoad()
        {
            var filename = Path.Combine(m_folder, "ApplicationData.xml");
            var appData = new ApplicationData();
            appData.RecentFiles.Add(@"C:\Maps\Site1.xml");
            appData.RecentFiles.Add(@"C:\Maps\Site2.xml");

            appData.SaveToXml(filename);

            // The loaded list must hold both paths in the order they were added.
            Assert.Equal(new[] { @"C:\Maps\Site1.xml", @"C:\Maps\Site2.xml" }, ApplicationData.LoadFromXml(filename).RecentFiles);
        }

        [Fact]
        public void LoadingAMissingFileGivesEmptyData()
        {
            var appData = ApplicationData.LoadFromXml(Path.Combine(m_folder, "missing.xml"));

            Assert.Empty(appData.RecentFiles);
            Assert.Null(appData.SerialNumber);
        }

        /// <summary>
        /// Each of the four cases must be refused: no holder, no serial, a serial one character
        /// short of forty, and a forty-character serial that still does not pass for this holder.
        /// </summary>
        [Theory]
        [InlineData(null, "0123456789ABCDEF0123456789ABCDEF20991231")]
        [InlineData("Holder", null)]
        [InlineData("Holder", "0123456789ABCDEF0123456789ABCDEF2099123")]
        [InlineData("Holder", "0123456789ABCDEF0123456789ABCDEF20991231")]
        public void IsSerialValidRefusesAMissingHolderAWrongLengthOrAWrongHash(string holder, string serial)
        {
            var appData = new ApplicationData { LicenceHolder = holder, SerialNumber = serial };

            Assert.False(appData.IsSerialValid());
        }

        /// <summary>
        /// The last eight characters are expected to be read as a yyyyMMdd expiry. A past date
        /// (20000101), a non-digit month (AB), month 13, or a 39-character serial all count as
        /// expired; only 20991231 does not.
        /// </summary>
        [Theory]
        [InlineData("0123456789ABCDEF0123456789ABCDEF20000101", true)]
        [InlineData("0123456789ABCDEF0123456789ABCDEF2099AB31", true)]
        [InlineData("0123456789ABCDEF0123456789ABCDEF20991331", true)]
        [InlineData("0123456789ABCDEF0123456789ABCDEF2099123", true)]
        [InlineData("0123456789ABCDEF0123456789ABCDEF20991231", false)]
        public void IsSerialExpiredForAPastOrMalformedDate(string serial, bool expired)
        {
            var appData = new ApplicationData { LicenceHolder = "Holder", SerialNumber = serial };

            Assert.Equal(expired, appData.IsSerialExpired());
        }
    }
}
