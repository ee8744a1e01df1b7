using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using VELVEREN.Win32.Utilities.CryptoHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Implementation;
using Xunit;

namespace Agent.Tests.Win32Utilities.PipeIpc
{
    /// <summary>
    /// Log upload splitting (<see cref="ZipFileManager"/>) and the BIOS attestation nonce (<see cref="NonceHelper"/>).
    /// </summary>
    public class UtilityHelpersTests
    {
        [Fact]
        public void SpanZipFile_WritesNumberedSegments_ThatReadBackAsTheArchive()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var content = new byte[300_000];
                new Random(1).NextBytes(content);
                var zipPath = Path.Combine(dir, "logs.zip");
                using (var zip = new ZipFile())
                {
                    zip.AddEntry("log.bin", content);
                    zip.Save(zipPath);
                }

                var spannedPath = Path.Combine(dir, "logs_spanned.zip");
                var segments = new ZipFileManager().SpanZipFile(zipPath, spannedPath, 100_000);

                Assert.True(segments >= 3, $"{segments} segments");
                Assert.All(Enumerable.Range(1, segments - 1), i => Assert.True(new FileInfo(Path.Combine(dir, $"logs_spanned.z{i:00}")).Length <= 100_000));
                using (var spanned = ZipFile.Read(spannedPath))
                using (var extracted = new MemoryStream())
                {
                    spanned["log.bin"].Extract(extracted);
                    Assert.Equal(content, extracted.ToArray());
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SplitFile_GivesFullChunks_AndTheRestLast()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4, 5 });

                var chunks = new ZipFileManager().SplitFile(path, 2);

                Assert.Equal(new[] { new byte[] { 1, 2 }, new byte[] { 3, 4 }, new byte[] { 5 } }, chunks);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Nonce_VerifiesOnlyTheCurrentOne_WhileItIsValid()
        {
            var helper = new NonceHelper();
            var first = helper.GenerateNonce();
            Assert.Matches("^[A-Za-z0-9]{24}$", first);
            Assert.True(helper.VerifyNonce(first));
            Assert.False(helper.VerifyNonce(null));

            var second = helper.GenerateNonce();
            Assert.NotEqual(first, second);
            Assert.False(helper.VerifyNonce(first));

            helper.Reset();
            Assert.False(helper.VerifyNonce(second));

            var shortLived = helper.GenerateNonce(1);
            Thread.Sleep(50);
            Assert.False(helper.VerifyNonce(shortLived));
        }
    }
}
