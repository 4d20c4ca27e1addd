using System.Text;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("TALDAREN.Tests.TestFramework", "TALDAREN.Tests")]

namespace TALDAREN.Tests
{
    /// <summary>
    /// xunit's test framework, which first registers an encoding provider answering code page 0 (the system's default)
    /// with the runtime's default encoding. Under Mono, MetadataExtractor (in the ExifLib replacement) registers the
    /// code-page encoding provider, which asks a Windows API for that code page and fails; SharpZipLib asks for it each
    /// time PdfSharpCore compresses (the FastReport stand-in's PDFs). Providers are asked in the order they were
    /// registered, so this one answers first. On Windows nothing changes.
    /// </summary>
    public class TestFramework : XunitTestFramework
    {
        public TestFramework(IMessageSink messageSink) : base(messageSink)
        {
            Encoding.RegisterProvider(new DefaultCodePage());
        }

        private class DefaultCodePage : EncodingProvider
        {
            public override Encoding GetEncoding(int codepage) => codepage == 0 ? Encoding.Default : null;

            public override Encoding GetEncoding(string name) => null;
        }
    }
}
